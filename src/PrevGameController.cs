/*
 * Shows an intro panel of task items. SetInput fills each TaskItem's count text and sprite from
 * the ITEM_SET list and centers up to three of them across a width scaled from the canvas. It then
 * starts two coroutines: one tweens frameIntroGO to the screen center, and the other later slides
 * it off to the right and hides myCanvas at the end. TotalTimeWait returns the timing that
 * SetInput stores, so it is meaningful only after SetInput has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PrevGameController : MonoBehaviour
{
    public GameObject frameIntroGO;
    public GameObject myCanvas;
    public List<TaskItem> taskItemLst;
    /// <summary>
    /// Set in Awake; a second copy destroys its own GameObject.
    /// </summary>
    public static PrevGameController Inst;
    /// <summary>
    /// 1 second until SetInput sets it to 0.2 + 3 + 0.3 + 0.3 = 3.8 seconds.
    /// </summary>
    float totalTimeWait = 1f;

    void Awake()
    {
        if(Inst == null) 
            Inst = this; 
        else if (Inst != this) 
            Destroy(gameObject);
    }

    public void SetInput(List<ITEM_SET> itemSetLst)
    {
        float appearTime = 0.2f;
        float disappearTime = 0.3f;

        float show_wait = 3f;
        float disappear_wait = 0.3f;

        totalTimeWait = appearTime + show_wait + disappearTime + disappear_wait;

        Vector2 pos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2 showPos = new Vector2(Screen.width / 2f, Screen.height / 2f);

        float frame_width = frameIntroGO.GetComponent<RectTransform>().rect.width;

        // The width passed below reduces to canvasWidth * frameWidth / SCR_DESIGN_WIDTH; for
        // example, a 600-wide frame, a design width of 720 and a 1080-wide canvas give 900.
        float not_scale_width = frame_width / Common.SCR_DESIGN_WIDTH;
        float actual_scale_width = myCanvas.GetComponent<RectTransform>().rect.width * not_scale_width;

        float scale_width = actual_scale_width / frame_width;

        SetTaskItemPos(scale_width * frame_width, itemSetLst);

        // Both coroutines wait in parallel from this call, so the entrance tween runs from 0.2 to
        // 0.5 s and the exit tween from 3.0 to 3.3 s.
        StartCoroutine(Move(appearTime, disappearTime, pos, showPos));

        Vector2 slide_out_pos = new Vector2(1.5f * Screen.width, Screen.height / 2f);        
        StartCoroutine(SlideOff(show_wait, disappear_wait, slide_out_pos));
    }

    public float GetCanvasWidth()
    {
        return (myCanvas.GetComponent<RectTransform>().rect.width);
    }

    public float TotalTimeWait()
    {        
        return (totalTimeWait);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Only fewer than four items are repositioned; with four or more, the editor positions stay.
    /// taskItemLst needs at least num entries, and index 0 is read even when num is 0.
    /// </summary>
    void SetTaskItemPos(float width, List<ITEM_SET> itemSetLst)
    {
        int num = itemSetLst.Count;

        if(num < 4)
        {
            List<Vector2> posLst = GetPosLst(num, width, taskItemLst[0].img.GetComponent<RectTransform>().anchoredPosition.y);
            List<Vector2> posTextLst = new List<Vector2>();
            // Each count keeps the first text's y and takes its image's x, so it lines up with its
            // image.
            float y = taskItemLst[0].txtCount.GetComponent<RectTransform>().anchoredPosition.y;
            for(int i=0; i<num; i++)
            {
                posTextLst.Add(new Vector2(posLst[i].x, y));
            }

            for (int i = 0; i < num; i++)
            {
                taskItemLst[i].txtCount.GetComponent<RectTransform>().anchoredPosition = posTextLst[i];
                taskItemLst[i].img.GetComponent<RectTransform>().anchoredPosition = posLst[i];
            }
        }
        for (int i = 0; i < num; i++)
        {
            taskItemLst[i].txtCount.text = itemSetLst[i].max.ToString();
            taskItemLst[i].img.sprite = itemSetLst[i].sprite;
        }

        for (int i = 0; i < num; i++)
        {
            taskItemLst[i].txtCount.gameObject.SetActive(true);
            taskItemLst[i].img.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// X offsets are centered on 0: a width of 900 gives -135 and 135 for two items, and -225, 0
    /// and 225 for three; any other count gives an empty list.
    /// </summary>
    List<Vector2> GetPosLst(int num, float width, float y)
    {
        List<Vector2> posLst = new List<Vector2>();

        Vector2 pos1 = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Vector2 pos2 = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width * 0.4f, Screen.height / 2f));
        Vector2 pos3 = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width * 0.6f, Screen.height / 2f));        

        if(num == 1)
        {            
            posLst.Add(new Vector2(0, y));
        }
        else if(num == 2)
        {
            posLst.Add(new Vector2(-0.15f * width, y));
            posLst.Add(new Vector2(0.15f * width, y));
        }
        else if(num == 3)
        {
            posLst.Add(new Vector2(-0.25f * width, y));
            posLst.Add(new Vector2(0, y));
            posLst.Add(new Vector2(0.25f * width, y));
        }

        return (posLst);
    }

    IEnumerator Move(float waitTime, float time, Vector2 pos1, Vector2 pos2)
    {
        yield return new WaitForSeconds(waitTime);

        frameIntroGO.transform.DOMove(pos1, time).SetEase(Ease.InOutBack).OnComplete(() =>
        {
        });
    }

    IEnumerator SlideOff(float waitTime, float timeOff, Vector2 pos)
    {
        yield return new WaitForSeconds(waitTime);
        frameIntroGO.transform.DOMove(pos, timeOff).OnComplete(() =>
        {
            // Deactivating myCanvas when the tween completes hides the whole intro.
            myCanvas.SetActive(false);
        });
    }
}
