/*
 * Drives the start scene's buttons. Start shows each off-icon to match the saved music and sound
 * flags. The toggle handlers flip those stored flags, update the icons and, for music, stop or
 * start the background music. The play button loads LevelScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour
{
    public Image imgMusicOff;
    public Image imgAudioOff;

    // Start is called before the first frame update
    void Start()
    {        
        // A stored 0 means on, so the off-icon is hidden.
        if(Common.GetIntVal(Common.KEY_MUSIC_ON) == 0)
        {            
            imgMusicOff.gameObject.SetActive(false);
        }
        else
        {
            imgMusicOff.gameObject.SetActive(true);
        }

        if(Common.GetIntVal(Common.KEY_AUDIO_ON) == 0)
        {            
            imgAudioOff.gameObject.SetActive(false);
        }
        else
        {            
            imgAudioOff.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Loads GameScene by name after waitTime seconds; the scene must be in the build settings to
    /// load.
    /// </summary>
    IEnumerator NextScene(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        SceneManager.LoadScene("GameScene");
    }


    public void PlayBtnOnClick()
    {        
        //play click sound
        Common.PlayClick();
        SceneManager.LoadScene("LevelScene");        
    }

    public void MusicBtnOnClick()
    {        
        int val = Common.GetIntVal(Common.KEY_MUSIC_ON);

        //music on when val is 0; off when val is 1
        if(val == 0)
        {            
            Common.SetIntVal(Common.KEY_MUSIC_ON, 1);            
            imgMusicOff.gameObject.SetActive(true);
            AudioPlay.instance.StopBgMusic();
        }
        else
        {            
            // The click sound plays only when switching back on, and it is called before the flag
            // is written.
            Common.PlayClick();
            Common.SetIntVal(Common.KEY_MUSIC_ON, 0);
            imgMusicOff.gameObject.SetActive(false);
            AudioPlay.instance.PlayBgMusic();
        }        
    }

    /// <summary>
    /// Uses the same 0-means-on convention as music, but only the flag and the icon change;
    /// background music is not touched here.
    /// </summary>
    public void AudioBtnOnClick()
    {        
        int val = Common.GetIntVal(Common.KEY_AUDIO_ON);

        if(val == 0)
        {            
            Common.SetIntVal(Common.KEY_AUDIO_ON, 1);            
            imgAudioOff.gameObject.SetActive(true);
        }
        else
        {            
            Common.PlayClick();
            Common.SetIntVal(Common.KEY_AUDIO_ON, 0);
            imgAudioOff.gameObject.SetActive(false);
        }        
    }
}
