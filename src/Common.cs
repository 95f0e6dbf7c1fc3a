/*
 * Holds the game's shared numeric codes for cell shapes, item types, swipe directions, z-orders
 * and tween timings, and static helpers used across scenes. Save data goes through PlayerPrefs
 * wrappers that return a default when a key is missing. Level files are loaded from Resources as
 * text and parsed into move counts, collect goals, star scores and a grid. Sound and ad calls are
 * forwarded to the AudioPlay and Ads singletons, with sound gated by the KEY_AUDIO_ON preference.
 * The class derives from MonoBehaviour, but every member is static and works without an instance.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Common : MonoBehaviour {
   public static int ITEM_BG_ZORDER = 5;
   public static int ITEM_ZORDER = 20;
   public static float TOP_BOTTOM_SPACE = 164f;
   /// <summary>
   /// Has no initializer, so it is 0, which starts the run of cell shape codes that ends at
   /// CELL_DIAMOND_DOWN = 18.
   /// </summary>
   public static int CELL_NORMAL;
   public static int CELL_GAP_TOP = 1;
   public static int CELL_GAP_RIGHT = 2;
   public static int CELL_GAP_BOTTOM = 3;
   public static int CELL_GAP_LEFT = 4;
   public static int CELL_GAP_TOP_LEFT = 5;
   public static int CELL_GAP_TOP_RIGHT = 6;
   public static int CELL_GAP_BOTTOM_RIGHT = 7;
   public static int CELL_GAP_BOTTOM_LEFT = 8;
   public static int CELL_GAP_FULL_TOP = 9;
   public static int CELL_GAP_FULL_RIGHT = 10;
   public static int CELL_GAP_FULL_BOTTOM = 11;
   public static int CELL_GAP_FULL_LEFT = 12;
   public static int CELL_GAP_FULL_TOP_LEFT = 13;
   public static int CELL_GAP_FULL_TOP_RIGHT = 14;
   public static int CELL_GAP_FULL_BOTTOM_RIGHT = 15;
   public static int CELL_GAP_FULL_BOTTOM_LEFT = 16;
   public static int CELL_DIAMOND_UP = 17;
   public static int CELL_DIAMOND_DOWN = 18;

   /// <summary>
   /// Also has no initializer, so it is 0, which starts the patch codes 0 to 8.
   /// </summary>
   public static int CELL_PATCH_FULL;
   public static int CELL_PATCH_FULL_TOP = 1;
   public static int CELL_PATCH_FULL_RIGHT = 2;
   public static int CELL_PATCH_FULL_BOTTOM = 3;
   public static int CELL_PATCH_FULL_LEFT = 4;
   public static int CELL_PATCH_TOP_LEFT = 5;
   public static int CELL_PATCH_TOP_RIGHT = 6;
   public static int CELL_PATCH_BOTTOM_RIGHT = 7;
   public static int CELL_PATCH_BOTTOM_LEFT = 8;

   /// <summary>
   /// Defaults to 0, so the four swipe directions are 0 to 3, clockwise from up.
   /// </summary>
   public static int SWIPE_UP;
   public static int ITEM_SPECIAL_5 = 5;
   public static int ITEM_STRIPE = 4;
   public static int ITEM_SPECIAL_VAL = 100;


   public static int SWIPE_RIGHT = 1;
   public static int SWIPE_DOWN = 2;
   public static int SWIPE_LEFT = 3;
   
   /// <summary>
   /// Defaults to 0, which starts the item type codes 0 to 4.
   /// </summary>
   public static int TYPE_ITEM_NORMAL;
   public static int TYPE_ITEM_X_STRIPE = 1;
   public static int TYPE_ITEM_Y_STRIPE = 2;
   public static int TYPE_ITEM_WRAPPED = 3;
   public static int TYPE_ITEM_SPECIAL5 = 4;

   public static int START_SCORE = 20;

   /// <summary>
   /// Both markers are negative, so FindPossibleFallItem's itemVal &gt;= 0 test skips holes (-10)
   /// and empty cells (-1) alike. CountColHole counts only -1, and BottomColIndex skips only -10.
   /// </summary>
   public static int CELL_DEFAULT_HOLE = -10;
   public static int CELL_EMPTY = -1;

    public static float TIME_FALL = 0.08f;
    public static float TIME_LONG_DELAY = 0.15f;
    public static float TIME_DELAY = 0.1f;
    public static float TIME_TINY_DELAY = 0.02f;
    public static float TIME_MED_DELAY = 0.05f;
    public static float TIME_MOVE_TO_CENTER = 0.02f;
    public static float TIME_SWAP_MOVE = 0.09f;
    public static float TIME_SWAP_DELAY = 0.02f;
    public static float TIME_BLINK = 0.1f;
    public static float TIME_CIRCLE_SCALE = 0.25f;
    public static float TIME_ITEM_SCALE_UP = 0.3f;
    public static float TIME_SCORE_UP = 0.5f;
    public static float TIME_STRIPE_MOVE = 0.55f;
    public static float TIME_SUGGESTING_WAIT = 4f;
    public static float ITEM_ON_TOP_SCALE = 0.7f;
    public static int TOP_ZORDER = 200;
    public static float PPU = 100f;

   public static float SCR_DESIGN_WIDTH = 750f;
   public static float SCR_DESIGN_HEIGHT = 1334f;

   //Z-order define
   public static int ITEM_BG_BLUR = 30;
   public static int ITEM_STATIC = 40;
   public static int ITEM_UP_FIX_COVER = 50;
   /// <summary>
   /// Uses the same z-order, 50, as ITEM_UP_FIX_COVER.
   /// </summary>
   public static int ITEM_LOCK = 50;
   public static int ITEM_TILE_UNDER = 60;
   public static int ITEM_TILE_ON_TOP = 70;
   public static int ITEM_TILE_COLLECT = 80;

   public static int ITEM_RANGE = 10;//from 0 -> 9 for sprite item
   public static int ITEM_COLLECT_RND = 801;

   //Item bg behind z-order
   public static int ITEM_COMBINE_BG_STATIC = 230;
   public static int ITEM_COMBINE_BG_UP_FIX = 250;

   //Key for saving level info
   public static string KEY_LATEST_LEVEL = "LATEST_LEVEL";
   public static string KEY_CURR_LEVEL = "CURR_LEVEL";
   public static string KEY_STAR_LEVEL = "Key_Star_Level_";
   public static int MAX_LEVEL = 120;

   public static string KEY_MUSIC_ON = "MUSIC_ON";
   public static string KEY_AUDIO_ON = "AUDIO_ON";

   /// <summary>
   /// Save runs after every write, so each setter flushes preferences to storage at once.
   /// </summary>
   public static void SetIntVal (string key_str, int val) {
      PlayerPrefs.SetInt (key_str, val);
      PlayerPrefs.Save ();
   }

   /// <summary>
   /// A key that was never set returns 0, the same as a stored 0, so callers cannot tell the two
   /// apart.
   /// </summary>
   public static int GetIntVal (string key_str) {
      int val = 0;

      if (PlayerPrefs.HasKey (key_str) == true) {
         val = PlayerPrefs.GetInt (key_str);
      }

      return val;
   }

   /// <summary>
   /// Stores false as 0 and true as 1, so GetIntVal on the same key reads the flag back as 0 or 1.
   /// </summary>
   public static void SetBoolVal (string key_str, bool bVal) {
      if (bVal == false) {
         PlayerPrefs.SetInt (key_str, 0);
         PlayerPrefs.Save ();
      } else {
         PlayerPrefs.SetInt (key_str, 1);
         PlayerPrefs.Save ();
      }
   }

   /// <summary>
   /// Any nonzero stored int reads as true, so a key written with SetIntVal(key, 5) also gives
   /// true. A missing key gives false.
   /// </summary>
   public static bool GetBoolVal (string key_str) {
      bool bVal = false;

      if (PlayerPrefs.HasKey (key_str) == true) {
         int val = PlayerPrefs.GetInt (key_str);
         if (val == 0) {
            bVal = false;
         } else {
            bVal = true;
         }
      }

      return bVal;
   }

   public static void SetStringVal (string key_str, string str_val) {
      PlayerPrefs.SetString (key_str, str_val);
      PlayerPrefs.Save ();
   }

   /// <summary>
   /// A missing key gives string.Empty, not null.
   /// </summary>
   public static string GetStringVal (string key_str) {
      string str_val = string.Empty;

      if (PlayerPrefs.HasKey (key_str) == true) {
         str_val = PlayerPrefs.GetString (key_str);
      }

      return str_val;
   }

   public static void GetLevelInfo (string fileName, ref int numMove, List<ITEM_COLLECT_INPUT> itemCollectLst, List<int> starScores, ref int itemLimit, ref int fallOption) {
      List<string> itemInfoLst = new List<string> ();

      // The resource must exist as a TextAsset. Otherwise _text is null and the Split call that
      // follows throws.
      TextAsset _text = Resources.Load (fileName) as TextAsset;

      string[] text = _text.text.Split ('\n');

      for (int i = 0; i < text.Length; i++) {
         text[i] = text[i].Replace ("\n", string.Empty);
         // Stripping "\r" lets files saved with Windows line endings parse, since int.Parse would
         // reject the trailing carriage return.
         text[i] = text[i].Replace ("\r", string.Empty);

         itemInfoLst.Add (text[i]);
      }

      numMove = int.Parse (itemInfoLst[0]); //first line is num move

      for (int i = 1; i < 5; i++) {//lines 1 - 4: item collect value and count
         string[] ic = itemInfoLst[i].Split (':');
         int itemVal = int.Parse (ic[0]);
         int itemCount = int.Parse (ic[1]);
         
         // A goal line such as "2:0" has a zero count and is dropped, so itemCollectLst can hold
         // fewer than four entries.
         if (itemCount > 0) {
            ITEM_COLLECT_INPUT itemInput = new ITEM_COLLECT_INPUT (itemVal, itemCount);
            itemCollectLst.Add (itemInput);
         }
      }

      //line 5 - star produced score to win star
      string[] starInfo = itemInfoLst[5].Split (':');

      for (int i = 0; i < 3; i++) {
         starScores.Add (int.Parse (starInfo[i]));
      }

      //line 6 - item limit
      string[] item_lim_info = itemInfoLst[6].Split (':');
      // Only the part after the colon is used, so "x:6" sets itemLimit to 6.
      itemLimit = int.Parse (item_lim_info[1]);

      //line 7 - fall option
      string[] fall_info = itemInfoLst[7].Split (':');
      fallOption = int.Parse (fall_info[1]);
   }

   /// <summary>
   /// The column count comes from the comma count on the first line, and the row count comes from
   /// the number of lines. Matrix row i is file line i. Cells hold raw codes such as
   /// CELL_DEFAULT_HOLE (-10).
   /// </summary>
   public static int[,] GetLevelMatrix (string fileName, ref int numRow, ref int numCol) {
      List<string> itemInfoLst = new List<string> ();

      TextAsset _text = Resources.Load (fileName) as TextAsset;

      string[] text = _text.text.Split ('\n');

      for (int i = 0; i < text.Length; i++) {
         text[i] = text[i].Replace ("\n", string.Empty);
         text[i] = text[i].Replace ("\r", string.Empty);

         itemInfoLst.Add (text[i]);
      }

      string[] rowText = itemInfoLst[0].Split (',');
      numCol = rowText.Length;
      // Every line counts as a row. A file that ends with a newline gives an empty last line, and
      // int.Parse on it throws. Rows shorter than the first line also throw when indexed.
      numRow = itemInfoLst.Count;

      int[,] levelMatrix = new int[numRow, numCol];

      //recall that level starting from bottom
      for (int i = 0; i < numRow; i++) {
         string[] levelInfo = itemInfoLst[i].Split (',');//level start from bottom.

         for (int j = 0; j < numCol; j++) {
            int val = int.Parse (levelInfo[j]);
            levelMatrix[i, j] = val;
         }
      }

      return levelMatrix;
   }

   /// <summary>
   /// The upper bound is excluded, so RndInt(1, 4) returns 1, 2 or 3.
   /// </summary>
   public static int RndInt (int start, int end) {//[start, end)
      return UnityEngine.Random.Range (start, end);
   }


   //Audio
   public static void PlayClick () {
      // Sound plays only when the stored value is 0. GetIntVal also returns 0 for a key never
      // saved, so sound is on by default. Each Play method repeats this check and reads
      // preferences on every call.
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayClick ();
      }
   }

   public static void PlayWrongSwap () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayWrongSwap ();
      }
   }

   public static void PlayRightSwap () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayRightSwap ();
      }
   }

   public static void PlayItemCollect () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayItemCollect ();
      }
   }

   public static void PlayItemTurn () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayItemTurn ();
      }
   }

   public static void PlayItemBreak () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayItemBreak ();
      }
   }

   public static void PlayGameSuccess () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayGameSuccess ();
      }
   }

   public static void PlayGameFail () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayGameFail ();
      }
   }

   public static void PlayAlert () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayAlert ();
      }
   }

   public static void PlayCheer () {
      if (GetIntVal (KEY_AUDIO_ON) == 0) {
         AudioPlay.instance.PlayCheer ();
      }
   }

   /// <summary>
   /// Both ad helpers forward to the Ads singleton, so Ads.instance must exist before they are
   /// called.
   /// </summary>
   public static void ShowAds () {
      Ads.instance.ShowInterstitial ();
   }

   public static void CreateAds () {
      Ads.instance.RequestInterstitial ();
   }
}
