using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds a reference to the imgOff image for other scripts to use.
/// </summary>
public class BtnMain : MonoBehaviour
{
    public Image imgOff;
    // Use this for initialization
    void Start ()
    {
		
    }
}
