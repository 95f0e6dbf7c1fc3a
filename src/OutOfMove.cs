/*
 * Runs the out-of-moves popup, which GameFace parents under the cover. Start assigns sorting
 * orders above the cover. SetResult places up to three goal icons in a row and marks unfinished
 * ones with the X sprite. Update reads a single tap: close loads LevelScene, and the five-moves
 * button requests a rewarded ad. bTouch then blocks further taps until RewardFail reopens input
 * after a short delay. RewardSuccess destroys the cover, and this popup with it, then grants five
 * moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class OutOfMove : MonoBehaviour
{
    public GameObject textFrameGO;
    public GameObject textOutOfMoveGO, closeBtnGO, moreMoveGO;
    public List<GameObject> itemLst; //max 3, goal items
    public GameObject checkGO, xGO;
    public GameObject frameMoreMoveGO;

    /// <summary>
    /// Set by the first handled tap. Only RewardFail's delayed coroutine clears it again.
    /// </summary>
    private bool bTouch;
    /// <summary>
    /// Unity objects compare equal to null once destroyed, so a later popup can claim Inst after
    /// the previous one is removed along with its cover.
    /// </summary>
    public static OutOfMove Inst;

    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
        }
        else if (Inst != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        textOutOfMoveGO.GetComponentInChildren<TextMeshPro>().sortingOrder = Common.TOP_ZORDER + 1;
        textFrameGO.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER + 1;
        // Set far above the other layers, at +50, so the close and more-moves buttons stay on top
        // for the raycast-tap visuals.
        closeBtnGO.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER + 50;
        moreMoveGO.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER + 50;

        for (int i = 0; i < itemLst.Count; i++)
        {
            itemLst[i].GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER + 2;
            // Child 0 of each icon is its result mark, drawn one layer above the icon.
            itemLst[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER + 3;
        }

        frameMoreMoveGO.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER + 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (!bTouch && Input.GetMouseButtonDown(0))
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);//return point is in world
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit)
            {
                if (hit.transform.gameObject.tag == "OUTOFMOVE_CLOSE")
                {
                    bTouch = true;
                    SceneManager.LoadScene("LevelScene");
                }
                else if (hit.transform.gameObject.tag == "BTN_5MOVES")
                {
                    bTouch = true;
                    PlayRewardAds();
                }
            }
        }

    }

    private void PlayRewardAds()
    {
        Debug.Log("Play reward ads.");
        RewardAds.instance.CallRewarded(); // -> success called -> rewardsuccess -> more move
    }

    private IEnumerator MoreChance(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        bTouch = false;
    }

    public void RewardFail()
    {
        // Reopens tap input after 0.15 seconds rather than at once.
        StartCoroutine(MoreChance(0.15f));
    }

    public void RewardSuccess()
    {
        // The cover is this popup's parent, so this call also removes this popup.
        GameFace.Inst.RelCoverInst();
        GameController.inst.MoreMove(5);
    }

    private void SetPos(int i, float x, float y)
    {
        Vector2 pos2 = Camera.main.ScreenToWorldPoint(new Vector2(x, y));
        itemLst[i].transform.position = pos2;
    }

    public void SetResult(List<Sprite> sprLst, List<bool> bResult)
    {
        // Reuses the first icon's screen-space y for every icon, so only x changes. One icon is
        // placed at 50% of the width, two at 40%/60%, and three at 35%/50%/65%. On a 1080-pixel
        // screen, three icons sit at 378, 540 and 702.
        float iconYpos = Camera.main.WorldToScreenPoint(itemLst[0].transform.position).y;

        if (sprLst.Count == 1)
        {
            SetPos(0, Screen.width / 2f, iconYpos);
        }
        else if (sprLst.Count == 2)
        {
            SetPos(0, Screen.width * 0.4f, iconYpos);
            SetPos(1, Screen.width * 0.6f, iconYpos);
        }
        else if (sprLst.Count == 3)
        {
            SetPos(0, Screen.width * 0.35f, iconYpos);
            SetPos(1, Screen.width * 0.5f, iconYpos);
            SetPos(2, Screen.width * 0.65f, iconYpos);
        }

        for (int i = 0; i < sprLst.Count; i++)
        {
            itemLst[i].GetComponent<SpriteRenderer>().sprite = sprLst[i];

            // Finished goals keep the mark sprite from the prefab. bResult needs at least as many
            // entries as sprLst.
            if (!bResult[i])
            {
                //set x or v image for result
                itemLst[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = xGO.GetComponent<SpriteRenderer>().sprite;
            }
        }

        //SetActive
        for (int i = 0; i < sprLst.Count; i++)
        {
            itemLst[i].SetActive(true);
        }
    }
}
