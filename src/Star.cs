/*
 * Shows a star rating by putting yellowStarSprite on each star's child Image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Star : MonoBehaviour
{
    public Sprite yellowStarSprite;

    public List<GameObject> starLst;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetStarLevel(int level)
    {
        for(int i=0; i<level; i++)
        {
            starLst[i].GetComponentInChildren<Image>().sprite = yellowStarSprite;
        }

        // Index level is also colored, so level 0 yields one yellow star and level must stay below
        // starLst.Count.
        starLst[level].GetComponentInChildren<Image>().sprite = yellowStarSprite;
    }
}
