/*
 * Runs the paged level-select screen. Levels are grouped 30 per page. On Awake the scroll snap
 * opens on the page holding the latest unlocked level; for example, latest level 45 gives 45/30 =
 * page 1. Page-indicator dots are indexed by page number, so dotLst needs one entry per page.
 * PageChange swaps the focus sprite from the last page's dot to the current one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;

public class LevelController : MonoBehaviour
{
    public GameObject hss, dotBgGO, dotFocusGO;

    private HorizontalScrollSnap hssScr;
    public List<GameObject> dotLst; //3 items
    /// <summary>
    /// The page whose dot currently shows the focus sprite. PageChange needs it to reset that dot.
    /// </summary>
    private int lastPage;
    private List<string> keyStarLevelLst = new List<string>();
    private int maxLevelPerPage = 30;

    // Use this for initialization
    void Awake()
    {
        hssScr = hss.GetComponentInChildren<HorizontalScrollSnap>();
        lastPage = Common.GetIntVal(Common.KEY_LATEST_LEVEL) / maxLevelPerPage;
        hssScr.StartingScreen = lastPage;

        dotLst[lastPage].GetComponentInChildren<UnityEngine.UI.Image>().sprite = dotFocusGO.GetComponent<SpriteRenderer>().sprite;
    }

    void Start()
    {
        int latestLevel = Common.GetIntVal(Common.KEY_LATEST_LEVEL);
        // Builds one star key per level below the latest unlocked one, numbered from 0.
        for (int i = 0; i < latestLevel; i++)
        {
            keyStarLevelLst.Add(Common.KEY_STAR_LEVEL + i.ToString());
        }
    }

    public void StartPage(int _pageNum)
    {
        hssScr.CurrentPage = _pageNum;
    }

    public void PageChange()
    {
        // Resets the old dot before highlighting the new one. When the page has not changed, the
        // same dot ends focused.
        dotLst[lastPage].GetComponentInChildren<UnityEngine.UI.Image>().sprite = dotBgGO.GetComponent<SpriteRenderer>().sprite;
        dotLst[hssScr.CurrentPage].GetComponentInChildren<UnityEngine.UI.Image>().sprite = dotFocusGO.GetComponent<SpriteRenderer>().sprite;

        lastPage = hssScr.CurrentPage;
    }

    public void HomeBtnClick()
    {
        Common.PlayClick();
        SceneManager.LoadScene("StartScene");
    }

}
