/*
 * Keeps one AudioPlay object alive across scenes and plays sound through its required AudioSource.
 * Background music runs as the source's own clip, and each effect method layers a serialized clip
 * over it with PlayOneShot. Start fetches the AudioSource and then tries to start the music, so
 * other calls rely on Start having run or on audio being set in the inspector.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class AudioPlay : MonoBehaviour
{

    public AudioSource audio;

    public static AudioPlay instance;

    [SerializeField]
    private AudioClip clickClip;    //按钮点击音效

    [SerializeField]
    private AudioClip swapRightClip;   //交换正确音效

    [SerializeField]
    private AudioClip swapWrongClip; //交换错误音效

    [SerializeField]
    private AudioClip collectedClip; //积分收集音效

    [SerializeField]
    private AudioClip turnClip; //格子翻转音效

    [SerializeField]
    private AudioClip breakClip; //格子破碎音效

    [SerializeField]
    private AudioClip successClip; //游戏胜利音效

    [SerializeField]
    private AudioClip failClip; //游戏失败音效

    [SerializeField]
    private AudioClip alertClip; //提示音效

    [SerializeField]
    private AudioClip cheerClip; //欢呼音效

    void Awake ()
    {
        // Same singleton pattern as Ads: the first copy is kept across scene loads and later
        // copies destroy themselves, so the music is not restarted by a second source.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad (gameObject);
        } else if (instance != this) {
            Destroy (gameObject);
        }
    }

    // Use this for initialization
    void Start ()
    {
        audio = GetComponent<AudioSource> ();
        this.PlayBgMusic ();
    }

    /**
     * public methond
     */
    public void PlayBgMusic ()
    {
        // Music starts only when the stored music setting reads 0; any other value leaves it
        // silent. Callers can use this method to resume music after StopBgMusic.
        if (Common.GetIntVal (Common.KEY_MUSIC_ON) == 0) {
            audio.Play ();
        }
    }

    public void StopBgMusic ()
    {
        audio.Stop ();
    }

    public void PlayClick ()
    {
        // PlayOneShot leaves the source's assigned clip untouched, so effects overlap each other
        // and the background music instead of replacing it.
        audio.PlayOneShot (clickClip);
    }

    public void PlayRightSwap ()
    {
        audio.PlayOneShot (swapRightClip);
    }

    public void PlayWrongSwap ()
    {
        audio.PlayOneShot (swapWrongClip);
    }

    public void PlayItemCollect ()
    {
        audio.PlayOneShot (collectedClip);
    }

    public void PlayItemTurn ()
    {
        audio.PlayOneShot (turnClip);
    }

    public void PlayItemBreak ()
    {
        audio.PlayOneShot (breakClip);
    }

    public void PlayGameSuccess ()
    {
        audio.PlayOneShot (successClip);
    }

    public void PlayGameFail ()
    {
        audio.PlayOneShot (failClip);
    }

    public void PlayAlert ()
    {
        audio.PlayOneShot (alertClip);
    }

    public void PlayCheer ()
    {
        audio.PlayOneShot (cheerClip);
    }
}
