/*
 * Serializable group of prefab references for each item variant, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ITEMS {
    public GameObject normalItem;
    public GameObject brightItem;
    public GameObject xItem;
    public GameObject yItem;
    public GameObject bombItem;
    public GameObject wrappedItem;
}
