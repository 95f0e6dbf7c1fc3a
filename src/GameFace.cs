/*
 * Drives the in-game HUD and the popup frames as a single scene-wide instance. It shows score,
 * level and moves as plain numbers. It lays out and tracks up to three goal slots, matched by item
 * index, each with a progress count, a target and a done flag. The out-of-moves, win and
 * start-input frames spawn above the screen over a full-screen cover and slide to the middle. Only
 * the out-of-moves frame is parented to the cover, so destroying the cover removes that frame too.
 * ItemTask must run before any lookup by item index, because it writes the indices and targets the
 * lookups depend on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameFace : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. If a second GameFace wakes while the first still exists, the second destroys
    /// its own GameObject, so the first one stays the instance.
    /// </summary>
    public static GameFace Inst;
    public GameObject frameScoreGO, frameMoveGO, frameLevelGO, frameTaskGO;
    public GameObject frameOutOfMoveGO, frameGameWinGO, frameStartInputGO;
    public Text txtScore, txtLevel, txtMove;
    public GameObject coverGO;
    public GameObject sliderGO;

    /// <summary>
    /// The slots are filled from index 0 upward. The list passed to ItemTask must therefore not be
    /// longer than this list, and it must hold at least one slot, because ItemTask reads slot 0's
    /// height.
    /// </summary>
    public List<ITEM_TASK> itemTaskLst; //max 3

    //_GO instance
    private GameObject coverInst;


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

    }

    #region -----all top UI-----
    public void UpdTxtScore(int val)
    {
        UpdText(txtScore, val);
    }

    public void UpdTxtLevel(int level)
    {
        UpdText(txtLevel, level);
    }

    public void UpdTxtMove(int moveVal)
    {
        UpdText(txtMove, moveVal);
    }

    /// <summary>
    /// The three top-bar updaters share this helper, which writes the integer's decimal text with
    /// no formatting.
    /// </summary>
    private void UpdText(Text txt, int val)
    {
        txt.text = val.ToString();
    }

    //----item task----
    public void ItemTask(List<ITEM_SET> lst)
    {
        RectTransform scrTaskRectTF = frameTaskGO.GetComponent<RectTransform>();
        // The height of the first slot sets one vertical offset, -h/4, which every fixed layout
        // below uses.
        float h = itemTaskLst[0].itemGO.GetComponent<RectTransform>().rect.height;
        // With one goal it is centred. Two goals sit at ±width/5 of the task frame, and three sit
        // at -width/4, 0 and +width/4. For a 500-wide frame that gives -100/100 for two goals, or
        // -125/0/125 for three.
        if (lst.Count == 1)
        {
            int i = 0;
            SetItem(i, new Vector2(0f, -h / 4), lst[i].sprite, lst[i].itemIndex, lst[i].max);
        }
        else if (lst.Count == 2)
        {
            int i = 0;
            SetItem(i, new Vector2(-scrTaskRectTF.rect.width / 5f, -h / 4), lst[i].sprite, lst[i].itemIndex, lst[i].max);
            i = 1;
            SetItem(i, new Vector2(scrTaskRectTF.rect.width / 5f, -h / 4), lst[i].sprite, lst[i].itemIndex, lst[i].max);
        }
        else if (lst.Count == 3)
        {
            int i = 0;
            SetItem(i, new Vector2(-scrTaskRectTF.rect.width / 4f, -h / 4), lst[i].sprite, lst[i].itemIndex, lst[i].max);
            i = 1;
            SetItem(i, new Vector2(0f, -h / 4), lst[i].sprite, lst[i].itemIndex, lst[i].max);
            i = 2;
            SetItem(i, new Vector2(scrTaskRectTF.rect.width / 4f, -h / 4), lst[i].sprite, lst[i].itemIndex, lst[i].max);
        }
        else
        { //> 3 just put by ref
            // With more than three goals, only the sprite, text, index and target are written, and
            // the slots keep their existing positions.
            for (int i = 0; i < lst.Count; i++)
            {
                itemTaskLst[i].itemGO.GetComponent<Image>().sprite = lst[i].sprite;
                itemTaskLst[i].txtCount.text = lst[i].max.ToString();
                itemTaskLst[i].itemIndex = lst[i].itemIndex;
                itemTaskLst[i].max = lst[i].max;
            }
        }

        //-active item-
        for (int i = 0; i < lst.Count; i++)
        {
            itemTaskLst[i].itemGO.SetActive(true);
        }
    }

    /// <summary>
    /// The count and done flag are left as they are, so values from an earlier call to ItemTask
    /// carry over.
    /// </summary>
    private void SetItem(int i, Vector2 pos, Sprite _spr, int itemIndex, int val)
    {
        itemTaskLst[i].itemGO.GetComponent<Image>().sprite = _spr;
        itemTaskLst[i].itemGO.GetComponent<RectTransform>().localPosition = pos;
        itemTaskLst[i].txtCount.text = val.ToString();
        itemTaskLst[i].itemIndex = itemIndex;
        itemTaskLst[i].max = val;
    }

    /// <summary>
    /// Returns the first slot whose item index matches, or -1 when none does. With duplicate
    /// indices, the later slots are never reached.
    /// </summary>
    private int FindIndex(int val)
    {
        int _index = -1;
        for (int i = 0; i < itemTaskLst.Count; i++)
        {
            if (itemTaskLst[i].itemIndex == val)
            {
                _index = i;
                break;
            }
        }

        return _index;
    }

    /// <summary>
    /// Returns false both for an unfinished goal and for an item index that no slot holds.
    /// </summary>
    public bool GetItemTaskState(int val)
    {
        int _index = FindIndex(val);
        if (_index > -1)
        {
            return itemTaskLst[_index].done;
        }

        return false;
    }

    /// <summary>
    /// Unlike the lookups by item index, this method and GetItemTaskCount take a slot position.
    /// </summary>
    public void SetItemTaskState(int i, bool _b)
    {
        itemTaskLst[i].done = _b;
    }

    public int GetItemTaskCount(int i)
    {
        return itemTaskLst[i].count;
    }

    /// <summary>
    /// Counts one collected item toward the matching goal and marks it done once the count reaches
    /// its target. For example, with max 3 the third call sets done. Further calls keep raising the
    /// count past max. Unknown indices are ignored.
    /// </summary>
    public void SetItemTaskCount(int val)
    {
        int _index = FindIndex(val);
        if (_index > -1)
        {
            itemTaskLst[_index].count++;
            if (itemTaskLst[_index].count >= itemTaskLst[_index].max)
            {
                itemTaskLst[_index].done = true;
            }
        }

    }

    /// <summary>
    /// Updates the display separately from the count, by parsing the shown number and lowering it.
    /// If calls alternate with SetItemTaskCount for a target of 3, the text goes 3→2→1, and on the
    /// third hit the check image replaces the text, so 0 is never shown.
    /// </summary>
    public void CheckItemTaskDone(int val)
    {
        int _index = FindIndex(val);
        if (_index > -1)
        {
            if (itemTaskLst[_index].done)
            {
                itemTaskLst[_index].imgCheck.gameObject.SetActive(true);
                itemTaskLst[_index].txtCount.gameObject.SetActive(false);
            }
            else
            {
                int num = int.Parse(itemTaskLst[_index].txtCount.text);
                itemTaskLst[_index].txtCount.text = (num - 1).ToString();
            }
        }
        else
        {
            Debug.Log("something wrong !");
        }
    }

    /// <summary>
    /// Gives the slot's world position rather than its local UI position.
    /// </summary>
    public Vector2 GetItemTaskPos(int i)
    {
        return itemTaskLst[i].itemGO.transform.position;
    }


    /// <summary>
    /// Checks only the first max slots. When max is 0 it returns true.
    /// </summary>
    public bool AllDone(int max)
    {
        bool _bDone = true;
        for (int i = 0; i < max; i++)
        {
            if (!itemTaskLst[i].done)
            {
                _bDone = false;
                break;
            }
        }

        return _bDone;
    }
    #endregion

    //----Frames----
    /// <summary>
    /// for coverGO
    /// </summary>
    private GameObject InstCover(Vector2 pos)
    {
        // This local hides the field. The caller stores the returned cover.
        GameObject coverInst;
        coverInst = Instantiate(coverGO, pos, Quaternion.identity);
        // Scales the cover by screen pixels over sprite pixels. For example, a 1080-pixel-wide
        // screen and a 540-pixel sprite give an x scale of 2.
        float imgToScrRatioW = Screen.width / coverInst.GetComponent<SpriteRenderer>().sprite.rect.width;
        float imgToScrRatioH = Screen.height / coverInst.GetComponent<SpriteRenderer>().sprite.rect.height;
        coverInst.transform.localScale = new Vector2(imgToScrRatioW, imgToScrRatioH);
        // One below TOP_ZORDER, so every popup frame placed at TOP_ZORDER or higher draws above
        // the cover.
        coverInst.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER - 1;

        return coverInst;
    }



    public void OutOfMove(List<Sprite> sprLst)
    {
        Vector2 scrMiddlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
        // Starts just above the top edge, at 1.1 screen heights, then slides to the centre over 4
        // × TIME_DELAY.
        Vector2 scrOutMiddlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height * 1.1f));
        coverInst = InstCover(scrMiddlePos);

        GameObject frameInst = Instantiate(frameOutOfMoveGO, scrOutMiddlePos, Quaternion.identity);
        float imgToScrRatioW = Screen.width / frameInst.GetComponent<SpriteRenderer>().sprite.rect.width;
        // Uses one uniform scale so the frame spans 75% of the screen width without distortion.
        float scl = (0.75f) * imgToScrRatioW;
        frameInst.transform.localScale = new Vector2(scl, scl);
        frameInst.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER;

        frameInst.transform.
            DOMove(scrMiddlePos, 4 * Common.TIME_DELAY)
            .OnComplete(() =>
                {
                }
            );


        //-------------
        List<bool> _bResult = new List<bool>();
        // Records one done flag per slot, in slot order, for every slot. SetResult reads only as
        // many flags as there are sprites.
        for (int i = 0; i < itemTaskLst.Count; i++)
        {
            if (itemTaskLst[i].done)
            {
                _bResult.Add(true);
            }
            else
            {
                _bResult.Add(false);
            }
        }

        var scrMove = frameInst.GetComponent<OutOfMove>();
        scrMove.SetResult(sprLst, _bResult);

        // Makes the frame a child of the cover, so destroying the cover also removes this popup.
        frameInst.transform.SetParent(coverInst.transform);

    }

    /// <summary>
    /// The null check guards against a cover that was never created.
    /// </summary>
    public void RelCoverInst()
    {
        if (coverInst != null)
        {
            Destroy(coverInst);
        }
    }

    public void OutOfMoveClose()
    {
        Destroy(coverInst);
    }


    //GameWin Score, StarLevel : 1~3 as show star
    public void GameWinOpen(int totalScore, int starLevel)
    {
        //out to middle position object speed
        Vector2 scrMiddlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
        // Starts higher than the out-of-moves frame, at 1.5 screen heights, and slides more
        // slowly, over 7 × TIME_DELAY. It is not parented to the cover, so destroying the cover
        // leaves this frame in place.
        Vector2 scrOutMiddlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height * 1.5f));
        coverInst = InstCover(scrMiddlePos);

        GameObject frameInst = Instantiate(frameGameWinGO, scrOutMiddlePos, Quaternion.identity);
        frameInst.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER;
        float imgToScrRatioW = Screen.width / frameInst.GetComponent<SpriteRenderer>().sprite.rect.width;
        float scl = (0.7f) * imgToScrRatioW;
        frameInst.transform.localScale = new Vector2(scl, scl);

        frameInst.transform.
            DOMove(scrMiddlePos, 7 * Common.TIME_DELAY);

        //total score
        GameWin gameWin = frameInst.GetComponent<GameWin>();
        gameWin.SetScore(totalScore);
        // Negative star levels are raised to 0. No upper limit is applied here.
        if (starLevel < 0)
            starLevel = 0;
        gameWin.SetStarLevel(starLevel);

    }

    public void StartInputOpen(List<Sprite> sprLst, List<int> iLst)
    {
        //out to middle position object speed
        Vector2 scrMiddlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Vector2 scrOutMiddlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height * 1.5f));
        // Same cover, start position, scale and slide as the win frame. Only the prefab and its
        // payload differ.
        coverInst = InstCover(scrMiddlePos);

        GameObject frameInst = Instantiate(frameStartInputGO, scrOutMiddlePos, Quaternion.identity);
        frameInst.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER;
        float imgToScrRatioW = Screen.width / frameInst.GetComponent<SpriteRenderer>().sprite.rect.width;
        float scl = (0.7f) * imgToScrRatioW;
        frameInst.transform.localScale = new Vector2(scl, scl);
        frameInst.transform.
            DOMove(scrMiddlePos, 7 * Common.TIME_DELAY);

        //------------
        StartInput startInput = frameInst.GetComponent<StartInput>();
        startInput.SetItemInputInfo(sprLst, iLst);
    }



    //0~2
    public void StarLevel(int level)
    {
        // Maps 0→0.5, 1→0.75 and 2→1.0 of the slider's maximum, and any other level keeps 0.5. For
        // example, with a maxValue of 100, level 1 sets the slider to 75.
        float v = 0.5f;

        if (level == 0)
            v = 0.5f;
        else if (level == 1)
            v = 0.75f;
        else if (level == 2)
            v = 1.0f;

        var slider = sliderGO.GetComponent<Slider>();
        slider.value = (v * slider.maxValue);

        var starScr = slider.GetComponent<Star>();
        starScr.SetStarLevel(level);
    }

    /// <summary>
    /// test for game over
    /// </summary>
    public void ResetPlay()
    {
        // Reloads MedScene, which moves on to GameScene after its delay.
        SceneManager.LoadScene("MedScene");
    }


}
