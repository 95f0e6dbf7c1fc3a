// Plain stand-ins of the ad services, no network and nothing drawn: Google Mobile Ads'
// InterstitialAd and AdRequest, and Unity Ads' Advertisement. An ad loads at once and stays live
// until destroyed; a shown video reports Finished unless a test set another result.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        public static int showCount, liveCount;
        bool loaded;

        public InterstitialAd(string adUnitId) => liveCount++;

        public void Destroy()
        {
            loaded = false;
            liveCount--;
        }

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            showCount++;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult nextResult = ShowResult.Finished;
        public static int showCount;

        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) => isInitialized = true;

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions options)
        {
            showCount++;
            options?.resultCallback?.Invoke(nextResult);
        }

        internal static void Reset()
        {
            nextResult = ShowResult.Finished;
            showCount = 0;
            isInitialized = false;
        }
    }
}
