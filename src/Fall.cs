/*
 * Scans one column of the item grid at a time, counting empty cells and finding the lowest
 * playable row and the nearest row above it that still holds an item. The grid is indexed [row,
 * column], with row maxRow - 1 as the starting end of each scan.
 */
using UnityEngine;

/// <summary>
/// After items are removed, we need scan colum for fall items
/// </summary>

public class Fall : MonoBehaviour {
   /// <summary>
   /// Returns -1 for a column outside 0..maxCol-1. Only CELL_EMPTY cells count, so holes do not.
   /// For example, a column of {3, -1, -10, -1} gives 2.
   /// </summary>
   public static int CountColHole (ITEM_INFO[, ] _itemInfo, int _colIndex, int maxRow, int maxCol) {
      int count = 0;

      if (_colIndex >= 0 && _colIndex < maxCol) {
        
         for (int i = maxRow - 1; i >= 0; i--) {
            if (_itemInfo[i, _colIndex].itemVal == Common.CELL_EMPTY) {
               count ++;
            }
         }
      } else {
         count = -1;
      }

      return count;
   }

   /// <summary>
   /// Walks from row maxRow - 1 toward 0 past hole cells and returns the first non-hole row, or -1
   /// if the whole column is holes.
   /// </summary>
   static int BottomColIndex (ITEM_INFO[, ] _itemInfo, int _colIndex, int maxRow, int maxCol) {
      int _index = maxRow - 1;

      while (_index >= 0) {
         if (_itemInfo[_index, _colIndex].itemVal == Common.CELL_DEFAULT_HOLE) {
            _index --;
         } else {
            break;
         }
      }

      return _index;
   }

   /// <summary>
   /// Returns the first row at or before _indexStart whose value is 0 or more, skipping empty and
   /// hole cells. It returns -1 if there is none or if _indexStart is negative.
   /// </summary>
   static int FindPossibleFallItem (ITEM_INFO[, ] _itemInfo, int _indexStart, int _colIndex, int maxRow, int maxCol) {
      int _index = -1;

      if (_indexStart >= 0) {
         for (int i = _indexStart; i >= 0; i--) {
            if (_itemInfo[i, _colIndex].itemVal >= 0) {
               _index = i;

               break;
            }
         }
      } else {
         _index = -1;
      }

      return _index;
   }
}
