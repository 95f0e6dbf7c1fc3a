/*
 * Lays out one page of level buttons, 30 levels per page, in a grid. It centres the grid by
 * computing the padding and spacing from the canvas size. Each child button i stands for level
 * index i + currPage × 30. Levels below the latest unlocked one show their number, a star sprite
 * and a click handler. The latest one shows its number with no star, and later ones show a lock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PanelArrange : MonoBehaviour
{
    public GameObject canvas;
    public List<GameObject> starLst;
    public int currPage;

    private int numLevelPerPage = 30;

    // Use this for initialization
    void Start()
    {
        //--set  in the middle--
        int row = 6;
        float width = canvas.transform.GetComponent<RectTransform>().rect.width;
        float height = canvas.transform.GetComponent<RectTransform>().rect.height;

        GridLayoutGroup glg = gameObject.GetComponentInChildren<GridLayoutGroup>();
        float cellSize = glg.cellSize.x;
        int col = glg.constraintCount;
        float margin = 0.04f * width;
        // Splits the leftover width into col + 1 equal gaps after the cells and the margin. For
        // example, a width of 1000, 5 columns and 150-unit cells give a margin of 40, spacing
        // (1000 − 750 − 40)/6 = 35 and left padding 35 + 20 = 55.
        float spacingX = (width - col * cellSize - margin) / (col + 1);
        glg.padding.left = (int)spacingX + (int)(margin / 2f);
        glg.spacing = new Vector2(spacingX, spacingX);

        // Uses six fixed rows. For a height of 1600 with the numbers above, this gives (1600 − 900
        // − 175)/2 = 262.5, and the top padding becomes 262 − 32 = 230.
        float spacingY = (height - row * cellSize - (row - 1) * spacingX) / 2f;
        glg.padding.top = (int)spacingY - 32;

        int maxLevelNum = gameObject.transform.childCount;
        for (int i = 0; i < maxLevelNum; i++)
        {
            int _levelCount = i + currPage * numLevelPerPage;
            Transform tBtn = gameObject.transform.GetChild(i);

            Btn scrBtn = tBtn.GetComponentInChildren<Btn>();

            int latestCount = Common.GetIntVal(Common.KEY_LATEST_LEVEL);
            // Levels are 0-based internally and shown as the index plus one.
            if (_levelCount < latestCount)
            {
                scrBtn.SetLevel(_levelCount + 1);

                int starLevel = Common.GetIntVal(Common.KEY_STAR_LEVEL + _levelCount.ToString());
                // The stored star value indexes starLst directly, so it must lie between 0 and
                // starLst.Count − 1.
                scrBtn.SetStarSprite(starLst[starLevel].GetComponent<SpriteRenderer>().sprite);

                SetOnClick(tBtn, _levelCount);
            }
            else if (_levelCount == latestCount)
            {
                scrBtn.SetLevel(_levelCount + 1);
                scrBtn.ImgStarActive(false); //-> for star

                SetOnClick(tBtn, _levelCount);
            }
            else
            {
                //currrent lock image
                scrBtn.ImgLockActive(true);
            }
        }
    }

    private void SetOnClick(Transform tBtn, int _levelCount)
    {
        // Each listener captures its own _levelCount parameter and saves that 0-based index as the
        // current level before loading MedScene.
        tBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            Common.PlayClick();
            Common.SetIntVal(Common.KEY_CURR_LEVEL, _levelCount);
            SceneManager.LoadScene("MedScene");
        });
    }

}
