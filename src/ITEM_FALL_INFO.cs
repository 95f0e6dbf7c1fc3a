using UnityEngine;


/// <summary>
/// Start and end cell of one item's fall.
/// </summary>
class ITEM_FALL_INFO {//use when a item is idle and need to fall.
   public INDEXES startPos, endPos;
   public ITEM_INFO _itemInfo;
}
