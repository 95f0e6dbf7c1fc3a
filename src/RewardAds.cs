using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Persistent singleton for rewarded video. It survives scene loads, and any later duplicate is
/// destroyed.
/// </summary>
public class RewardAds : MonoBehaviour
{
    bool testMode;

    private string androidRewardGameId = "YOUR_ANDROID_GAME_ID";
    private string iOSRewardGameId = string.Empty;

    private string rewardGameId;
    public static RewardAds instance;
    // Initialize the Ads listener and service:
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The Android ID is used on every platform.
        rewardGameId = androidRewardGameId;

        InitUnityRewardAds();
    }

    void InitUnityRewardAds()
    {
        // Check target platform.
        if (string.IsNullOrEmpty(rewardGameId))
        {
            Debug.LogError("Failed to initialize Unity Reward Ads. Game ID is null or empty.");
        }
        // Check device support.
        else if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unable to initialize Unity Reward Ads. Platform not supported.");
        }
        // Check if already initialized.
        else if (Advertisement.isInitialized)
        {
            Debug.Log("Unity Reward Ads is already initialized.");
        }
        else
        {
            Debug.Log($"Initialize Unity Reward Ads using Game ID {rewardGameId} with Test Mode {(testMode ? "enabled" : "disabled")}.");
            Advertisement.Initialize(rewardGameId, testMode);
        }
    }

    /// <summary>
    /// If the placement is not ready, only a log is written. Neither popup then gets
    /// RewardSuccess nor RewardFail.
    /// </summary>
    public void CallRewarded()
    {
        string placementId = "rewardedVideo";
        ShowOptions options = new ShowOptions();

        options.resultCallback = HandleShowResult;

        if (Advertisement.IsReady(placementId))
        {
            Advertisement.Show(placementId, options);
        }
        else
        {
            Debug.Log("Unity Ads not ready !");
        }
    }

    /// <summary>
    /// An open OutOfMove popup takes the result, else FrameOutOfMove.Inst, which must then exist.
    /// A destroyed popup compares equal to null. Skipped and Failed are treated the same way, as a
    /// refused reward.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed. User rewarded.");
                if (OutOfMove.Inst != null) OutOfMove.Inst.RewardSuccess(); else FrameOutOfMove.Inst.RewardSuccess();
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                if (OutOfMove.Inst != null) OutOfMove.Inst.RewardFail(); else FrameOutOfMove.Inst.RewardFail();
                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                if (OutOfMove.Inst != null) OutOfMove.Inst.RewardFail(); else FrameOutOfMove.Inst.RewardFail();
                break;
        }
    }    
}
