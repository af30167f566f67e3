// Stand-in for the Heyzap ad SDK, an ad service: each call logs what would show. Interstitials are
// available once started; a rewarded ad is available after Fetch, and Show uses it up and reports
// it as fully watched.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool started;

        public static void Start(string publisherId, int options)
        {
            started = true;
            Console.WriteLine("[ads] started");
        }

        public static void SetGdprConsent(bool consent) => Console.WriteLine("[ads] GDPR consent: " + consent);
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        public static void SetDisplayListener(AdDisplayListener displayListener) { }
        public static bool IsAvailable() => HeyzapAds.started;
        public static void Show() => Console.WriteLine("[ads] interstitial shown");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static AdDisplayListener listener;
        internal static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static bool IsAvailable() => available;

        public static void Fetch()
        {
            available = true;
            Console.WriteLine("[ads] rewarded ad fetched");
        }

        public static void Show()
        {
            available = false;
            Console.WriteLine("[ads] rewarded ad shown and watched");
            listener?.Invoke("incentivized_result_complete", "");
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Console.WriteLine("[ads] banner at " + options.Position);
    }
}
