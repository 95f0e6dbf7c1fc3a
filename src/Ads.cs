/*
 * Keeps one Ads object alive across scenes and drives a Google Mobile Ads interstitial. Start sets
 * the unit id, RequestInterstitial builds and loads an ad with it, and ShowInterstitial shows that
 * ad only once it reports loaded. RequestInterstitial relies on Start having run first.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;


public class Ads : MonoBehaviour
{
    bool testMode = false;
    string androidAdmobId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    string iosAdmobId = string.Empty;

    string admobAdsId;

    InterstitialAd interstial;

    public static Ads instance;

    void Awake ()
    {
        // The first instance becomes the shared one and survives scene loads; any later copy, such
        // as one in a reloaded scene, destroys its own GameObject.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad (gameObject);
        } else if (instance != this) {
            Destroy (gameObject);

        }
    }

    void Start ()
    {
        admobAdsId = androidAdmobId;
    }

    /// <summary>
    /// Each call destroys any earlier InterstitialAd and builds a new one, which must be loaded
    /// again.
    /// </summary>
    public void RequestInterstitial ()
    {
        //定位插屏视频
        if (interstial != null) {
            interstial.Destroy ();
        }
        interstial = new InterstitialAd (admobAdsId);



        //创建请求
        AdRequest request = new AdRequest.Builder ().Build ();
        //开始加载广告
        interstial.LoadAd (request);
    }

    public void ShowInterstitial ()
    {
        if (interstial.IsLoaded ()) {
            interstial.Show ();
        }
    }

    void reloadAdmob ()
    {
    }
}
