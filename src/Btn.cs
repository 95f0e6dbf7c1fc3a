/*
 * Sets a button's label to a level number, and shows, hides or changes the sprite of its star
 * image and shows or hides its lock image, each through a separate call.
 */
using UnityEngine;
using UnityEngine.UI;

public class Btn : MonoBehaviour
{
    public Text textLevel;
    public Image imgStar;
    public Image imgLock;

    // Use this for initialization
    void Start ()
    {
		
    }

    public void SetLevel (int level)
    {
        textLevel.text = level.ToString ();
    }

    public void ImgStarActive (bool b)
    {
        imgStar.gameObject.SetActive (b);
    }

    public void ImgLockActive (bool b)
    {
        imgLock.gameObject.SetActive (b);
    }

    public void SetStarSprite (Sprite spr)
    {
        imgStar.sprite = spr;
    }

}
