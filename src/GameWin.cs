/*
 * Runs the level-complete popup that GameFace instantiates. GameFace calls SetScore and
 * SetStarLevel straight after Instantiate. Start then assigns sorting orders so that lights,
 * glows, stars, text and buttons stack above the cover and the frame. Update raycasts each click
 * at the point under the pointer and dispatches by tag to close, replay or next, and each of these
 * plays a click sound before loading a scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Events;

public class GameWin : MonoBehaviour
{
    public GameObject light0;
    public GameObject light1, light2;
    public GameObject textFrameGO, lblLCGO; //level+congratuation, starLevelGO
    public GameObject scoreLblGO, scoreGO;
    public GameObject starGO0, starGO1, starGO2;
    public GameObject replayBtnGO, nextBtnGO, closeBtnGO;

    /// <summary>
    /// Cleared by the first recognised button press and never set again, so at most one scene load
    /// starts from this popup.
    /// </summary>
    private bool pressOnce = true;

    // Use this for initialization
    void Start()
    {
        // Layering: lights at +1, their first child glow at +2, stars at +2/+3, text and buttons
        // at +1, and the close button at +5 so it stays on top.
        SetZOrder(light0, Common.TOP_ZORDER + 1);
        SetZOrder(starGO0, Common.TOP_ZORDER + 2);

        SetZOrder(light1, Common.TOP_ZORDER + 1);
        SetZOrder(light1.transform.GetChild(0).gameObject, Common.TOP_ZORDER + 2);
        SetZOrder(starGO1, Common.TOP_ZORDER + 3);
        SetZOrder(light2, Common.TOP_ZORDER + 1);
        SetZOrder(light2.transform.GetChild(0).gameObject, Common.TOP_ZORDER + 2);
        SetZOrder(starGO2, Common.TOP_ZORDER + 3);

        SetZOrder(lblLCGO, Common.TOP_ZORDER + 1);
        SetZOrder(textFrameGO, Common.TOP_ZORDER + 1);
        SetZOrder(replayBtnGO, Common.TOP_ZORDER + 1);
        SetZOrder(nextBtnGO, Common.TOP_ZORDER + 1);
        SetZOrder(closeBtnGO, Common.TOP_ZORDER + 5);

        SetZOrderTextMesh(scoreLblGO, Common.TOP_ZORDER + 2);
        SetZOrderTextMesh(scoreGO, Common.TOP_ZORDER + 2);
    }

    /// <summary>
    /// Searches children, because the TextMeshPro sits below the given object rather than on it.
    /// </summary>
    private void SetZOrderTextMesh(GameObject _go, int zorder)
    {
        _go.GetComponentInChildren<TextMeshPro>().sortingOrder = zorder;
    }

    private void SetZOrder(GameObject _go, int zorder)
    {
        _go.GetComponent<SpriteRenderer>().sortingOrder = zorder;
    }

    public void SetScore(int score)
    {
        scoreGO.GetComponentInChildren<TextMeshPro>().text = score.ToString();
    }

    /// <summary>
    /// starGO0 is never switched here. Level 0 adds no star, level 1 adds starGO1, and any other
    /// value, 3 included, adds both starGO1 and starGO2.
    /// </summary>
    public void SetStarLevel(int level)
    {
        if (level == 0)
        {

        }
        else if (level == 1)
        {
            starGO1.SetActive(true);
        }
        else
        {
            starGO1.SetActive(true);
            starGO2.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && pressOnce)
        {
            // pos is world position
            var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction 2D raycast hits the collider lying under the world point, which
            // serves as a tap test.
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit)
            {
                //close
                if (hit.transform.gameObject.tag == "GAME_WIN_CLOSE")
                {
                    Debug.Log("Close.");
                    pressOnce = false;
                    Close();
                }
                else if (hit.transform.gameObject.tag == "BTN_REPLAY")
                {
                    Debug.Log("Replay.");
                    pressOnce = false;
                    Replay();
                }
                else if (hit.transform.gameObject.tag == "BTN_NEXT")
                {
                    Debug.Log("Next.");
                    pressOnce = false;
                    Next();
                }
            }
        }
    }

    private void Close()
    {
        Common.PlayClick();
        SceneManager.LoadScene("LevelScene");
    }

    private void Next()
    {
        Common.PlayClick();
        // Advances the stored current level by one and then loads MedScene. For example, a stored
        // value of 4 becomes 5 before the reload.
        int _levelCount = Common.GetIntVal(Common.KEY_CURR_LEVEL) + 1;
        Common.SetIntVal(Common.KEY_CURR_LEVEL, _levelCount);
        SceneManager.LoadScene("MedScene");
    }

    private void Replay()
    {
        Common.PlayClick();
        SceneManager.LoadScene("MedScene");
    }
}
