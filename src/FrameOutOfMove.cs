/*
 * Shows the out-of-moves panel by sliding it to screen center after a 0.2 second wait, and offers
 * either leaving to the level scene or watching a rewarded ad. PlayVieoOn starts the ad through
 * RewardAds. RewardSuccess slides the panel away upward, grants five moves through GameController
 * and hides the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FrameOutOfMove : MonoBehaviour {
   public GameObject myCanvas, frameOOfMGO;
   public static FrameOutOfMove Inst;
   float canvasWidth = Common.SCR_DESIGN_WIDTH;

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

   public void SetCanvasWidth (float _width) {
      canvasWidth = _width;
   }

   public void SetInput () {
      myCanvas.SetActive (true);
      float waitTime = 0.2f;
      float timeTravel = 0.3f;
      Vector2 pos = new Vector2 (Screen.width / 2f, Screen.height / 2f);
      Vector2 pos2 = new Vector2 (Screen.width / 2f, Screen.height / 2f);

      StartCoroutine (Move (waitTime, timeTravel, pos, pos2));
   }

   IEnumerator Move (float waitTime, float time, Vector2 pos1, Vector2 pos2) {//pos1: travel to, pos2: center place
      yield return new WaitForSeconds (waitTime);
      
      frameOOfMGO.transform.DOMove (pos1, time).OnComplete (
         () => {
         }
      ).SetEase (Ease.InOutBack);
   }

   public void Close () {
      Common.PlayClick ();

      SlideOff (0.2f, 0);
   }

   public void PlayVieoOn () {
      Debug.Log ("Play reward ads.");
      RewardAds.instance.CallRewarded ();
   }

   public void RewardFail () {
   }

   /// <summary>
   /// Code 0 loads LevelScene. Code 1 only hides the canvas. Close passes 0.
   /// </summary>
   void SlideOff (float timeTravel, int i) {//i: 0 - go to level
      Vector2 pos1 = new Vector2 (1.5f * Screen.width, Screen.height / 2f);

      frameOOfMGO.transform.DOMove(pos1, timeTravel).OnComplete(
        () => {
         if( i == 0) {
            SceneManager.LoadScene ("LevelScene");
         } else if (i == 1) {
            myCanvas.SetActive (false);
         }
        });
   }

   public void RewardSuccess () {
      // The target y is screen height plus the frame's own height, so the frame ends fully above
      // the top edge. Moves are added only in the completion callback, after the tween finishes.
      Vector2 pos1 = new Vector2 (Screen.width / 2f, Screen.height + frameOOfMGO.GetComponent<RectTransform>().rect.height);
      float timeTravel = 0.3f;
      frameOOfMGO.transform.DOMove (pos1, timeTravel).OnComplete(
         () => {
            GameController.inst.MoreMove (5);

            myCanvas.SetActive (false);
         }
      );
    }
}
