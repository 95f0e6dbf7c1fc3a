/*
 * Holds the grid bookkeeping types: INDEXES is a row/column pair, and ITEM_INFO is the per-cell
 * record of item, value, position and special-item flags.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class INDEXES {
    public int i, j;
    public INDEXES(int _i, int _j) {
        i = _i;
        j = _j;
    }
}

public class ITEM_INFO {
  public GameObject itemInst;
  public int itemVal;
  public bool pro_x, pro_x_ready;
  public bool pro_y, pro_y_ready;
  public bool pro_bomb;
  public bool pro_wrapped, pro_wrapped_ready;
  public bool pro_unWrapped;
  public bool pro_special5_ready, pro_special5;

  public int byWeapon;
  public int i, j;
  
  public ITEM_INFO (GameObject _inst, int _i, int _j, int _itemVal) {
     itemInst = _inst;
     i = _i;
     j = _j;
     itemVal = _itemVal;
  }

  /// <summary>
  /// Joins value, row and column with underscores, so itemVal 3 at i 2, j 5 gives "3_2_5".
  /// </summary>
  public string GetName () {
     return (itemVal.ToString () + "_" + i.ToString () + "_" + j.ToString ());
  }
}

/// <summary>
/// Pairs a GameObject with an int. EXTRA_ITEM keeps two lists of these pairs, one for layers behind
/// an item and one for layers on top of it.
/// </summary>
class GPair {
   public GameObject _go;
   public int val;
   public GPair (GameObject _inst, int _val) {
      _go = _inst;
      val = _val;
   }
}

class EXTRA_ITEM {
    public List<GPair> itemBgLst = new List<GPair>();
    public List<GPair> itemOnTopLst = new List<GPair>();
}
