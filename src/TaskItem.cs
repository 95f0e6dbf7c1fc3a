/*
 * Pairs a count text with an image for one goal.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TaskItem
{
    public Text txtCount;
    public Image img;
}
