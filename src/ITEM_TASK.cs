/*
 * Holds the serializable state of one goal slot: its UI objects, target, progress count, matched
 * item index and done flag.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ITEM_TASK
{
    public GameObject itemGO;
    public int max;
    public int count;
    public int itemIndex;
    public Image imgCheck;
    public Text txtCount;

    public bool done;
}
