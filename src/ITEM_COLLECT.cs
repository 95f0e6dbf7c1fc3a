/*
 * Collection goal: item value, target total, collected count and done flag, with count and isDone
 * starting at 0 and false.
 */
using DG.Tweening;
using UnityEngine;

public class ITEM_COLLECT {
   public int itemVal, itemCount, count;//what number, total, collect number;
   public bool isDone;

   public ITEM_COLLECT (int _itemVal, int _itemCount) {
      itemVal = _itemVal;
      itemCount = _itemCount;
   }
}
