/*
 * Shows the level-complete panel: FrameSetup fills in the score, swaps unearned stars to disabled
 * sprites and slides the frame to screen center after a short delay. Close, Next and Replay play a
 * click, slide the frame off to the right and load a scene when the tween completes. Next also
 * advances the saved current level before sliding.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FrameGameWin : MonoBehaviour {
   public GameObject myCanvas, frameGWGO;
   public Text txtScore;
   public static FrameGameWin Inst;
   float canvasWidth = Common.SCR_DESIGN_WIDTH;
   [SerializeField]public List<GameObject> starDisableLst;
   [SerializeField]public List<Image> starLst;

   /// <summary>
   /// Keeps the first instance in Inst and destroys any later duplicate GameObject.
   /// </summary>
   void Awake () {
      if (Inst == null) {
         Inst = this;
      } else if (Inst != this) {
         Destroy (gameObject);
      }
   }

   // Use this for initialization
   void Start () {
   }

   public void FrameSetup (int totalScore, int starLevel) {//0: 1 star, 1: 2 star, 2: 3 star
      myCanvas.SetActive (true);
      float waitTime = 0.2f;
      float timeTravel = 0.3f;
      Vector2 pos = new Vector2 (Screen.width / 2f, Screen.height / 2f);
      Vector2 pos2 = new Vector2 (Screen.width / 2f, Screen.height / 2f);

      txtScore.text = totalScore.ToString ();

      // Stars are indexed 0 to 2. With starLevel 0, stars 1 and 2 take disabled sprites from
      // starDisableLst[0] and [1]. With starLevel 1, only star 2 takes starDisableLst[1]. With
      // starLevel 2, all stars stay lit.
      if (starLevel == 0) {
         for(int i = 1; i < 3; i ++) {
            starLst[i].sprite = starDisableLst[i-1].GetComponent<SpriteRenderer>().sprite;
         }
      } else if (starLevel == 1) {
         starLst[starLevel + 1].sprite = starDisableLst[starLevel].GetComponent<SpriteRenderer>().sprite;
      } else if (starLevel == 2) {

      }

      StartCoroutine (Move (waitTime, timeTravel, pos, pos2));
   }

   IEnumerator Move (float waitTime, float time, Vector2 pos1, Vector2 pos2) {//pos1: travel to, pos2: center place
      yield return new WaitForSeconds (waitTime);
      
      frameGWGO.transform.DOMove (pos1, time).OnComplete (
         () => {
         }
      ).SetEase (Ease.InOutBack);
   }

   public void Close () {
      Common.PlayClick ();

      SlideOff (0.2f, 0);
   }

   public void Next () {
      Common.PlayClick ();

      int level = Common.GetIntVal (Common.KEY_CURR_LEVEL);
      level++;

      Common.SetIntVal (Common.KEY_CURR_LEVEL, level);

      SlideOff (0.2f, 2);
   }

   public void Replay () {
      Common.PlayClick ();

      SlideOff (0.2f, 1);
   }

   /// <summary>
   /// The frame moves to 1.5 screen widths, past the right edge, before the scene loads. Codes 1
   /// and 2 both load MedScene, and Next has already saved the incremented level.
   /// </summary>
   void SlideOff (float timeTravel, int i) {//i: 0 - go to level, 1: replay, 2: next level
      Vector2 pos1 = new Vector2 (1.5f * Screen.width, Screen.height / 2f);

      frameGWGO.transform.DOMove(pos1, timeTravel).OnComplete(
        () => {
         if( i == 0) {
            SceneManager.LoadScene ("LevelScene");
         } else if (i == 1) {
            SceneManager.LoadScene ("MedScene");
         } else {
            SceneManager.LoadScene ("MedScene");
         }
        });
   }
}
