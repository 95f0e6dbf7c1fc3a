/*
 * Holds the small data carriers for matches, collect goals and swap searches. GetLevelInfo builds
 * ITEM_COLLECT_INPUT from each goal line with a count above zero.
 */
using System.Collections.Generic;
using UnityEngine;


class MATCH_INFO {//infor swap matched or not
  public bool checkDone;
  public List<INDEXES> matchLst = new List<INDEXES>();

  /// <summary>
  /// The passed list replaces the one from the field initializer, so the caller and this object
  /// share the same list.
  /// </summary>
  public MATCH_INFO (List<INDEXES> _lst, bool _checkDone) {
     matchLst = _lst;
     checkDone = _checkDone;
  }
}

public class ITEM_COLLECT_INPUT {
   public int itemIndex;
   public int max;

   /// <summary>
   /// GetLevelInfo passes the goal's item value as _itemIndex and its count as _max.
   /// </summary>
   public ITEM_COLLECT_INPUT (int _itemIndex, int _max) {
      itemIndex = _itemIndex;
      max = _max;
   }        
}

public class ITEM_SET {
   public Sprite sprite;
   public int max;
   public int itemIndex;

   public ITEM_SET (Sprite _spr, int _itemIndex, int _max) {
      sprite = _spr;
      max = _max; itemIndex = _itemIndex;
   }
}

/// <summary>
/// Info about swith calculation (didUserMoveCorrect())
/// </summary>

class POSSIBLE_SWAP {
   public List<INDEXES> pwLst = new List<INDEXES>();
}
