// Stand-in for the GameAnalytics SDK, an analytics service: it only logs the call.
using System;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => Console.WriteLine("[analytics] GameAnalytics initialized");
    }
}
