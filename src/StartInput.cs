/*
 * Sets up the start panel. Start lifts the sorting orders of the labels, frame, items and play
 * button above Common.TOP_ZORDER. SetItemInputInfo places one to three items across the screen and
 * fills each one's sprite and count text. Update watches for the first click on the start button.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StartInput : MonoBehaviour
{
    public GameObject lblStartGO;
    public GameObject lblLevelGO;

    public GameObject textFrameGO;
    public GameObject btnPlayGO;

    public List<GameObject> itemLst;

    /// <summary>
    /// Cleared after the first hit on the start button, so later clicks are ignored.
    /// </summary>
    bool pressOnce = true;
    // Start is called before the first frame update
    void Start()
    {
        SetZOrderTextMesh(lblStartGO, Common.TOP_ZORDER + 1);
        SetZOrderTextMesh(lblLevelGO, Common.TOP_ZORDER + 1);

        SetZOrder(textFrameGO, Common.TOP_ZORDER + 1);        

        // Adding 10 keeps the button above the items (+2) and their counts (+3).
        SetZOrder(btnPlayGO, Common.TOP_ZORDER + 10);
        btnPlayGO.name = "btn_start_play";

        for(int i=0; i<itemLst.Count; i++)
        {
            SetZOrder(itemLst[i], Common.TOP_ZORDER + 2);    
            // The count text is each item's first child and is drawn one order above its sprite.
            SetZOrderTextMesh(itemLst[i].transform.GetChild(0).gameObject, Common.TOP_ZORDER + 3);        
        }
    }

    void SetLevel(int level)
    {
        lblLevelGO.GetComponentInChildren<TextMeshPro>().text = "LEVEL " + level.ToString();
    }

    void SetPos(int i, float x, float y)
    {
        Vector2 pos2 = Camera.main.ScreenToWorldPoint(new Vector2(x, y));
        itemLst[i].transform.position = pos2;
    }

    /// <summary>
    /// Keeps item 0's current screen y and spreads the items by fractions of the screen width,
    /// converted back to world space; on a 1000-pixel screen, three items land at x 350, 500 and
    /// 650. With four or more, positions stay as they are. iLst and itemLst need at least
    /// sprLst.Count entries.
    /// </summary>
    public void SetItemInputInfo(List<Sprite> sprLst, List<int> iLst)
    {        
        float y = Camera.main.WorldToScreenPoint(itemLst[0].transform.position).y;

        if(sprLst.Count == 1)
        {
            SetPos(0, (Screen.width / 2f), y);
        }
        else if(sprLst.Count == 2)
        {            
            SetPos(0, Screen.width * 0.4f, y);
            SetPos(1, Screen.width * 0.6f, y);
        }
        else if(sprLst.Count == 3)
        {            
            SetPos(0, Screen.width * 0.35f, y);
            SetPos(1, Screen.width * 0.5f, y);
            SetPos(2, Screen.width * 0.65f, y);
        }

        for (int i = 0; i < sprLst.Count; i++)
        {
            itemLst[i].GetComponent<SpriteRenderer>().sprite = sprLst[i];
            Transform t = itemLst[i].transform.GetChild(0);            

            t.GetComponentInChildren<TextMeshPro>().text = iLst[i].ToString();
        }

        for (int i = 0; i < sprLst.Count; i++)
        {
            itemLst[i].SetActive(true);
        }
    }

    void SetZOrderTextMesh(GameObject _go, int zorder)
    {
        _go.GetComponentInChildren<TextMeshPro>().sortingOrder = zorder;
    }

    void SetZOrder(GameObject _go, int zorder)
    {
        _go.GetComponent<SpriteRenderer>().sortingOrder = zorder;
    }

    // Update is called once per frame
    void Update()
    {
        if (pressOnce)
        {
            // start button
            if (Input.GetMouseButtonDown(0))
            {
                // A ray with zero direction only tests the collider under the pointer's world
                // position.
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                if (hit && hit.transform.gameObject.tag == "BTN_START_PLAY")
                {
                    Debug.Log("Start Play");
                    pressOnce = false;
                }
            }
        }
    }
}
