// Stand-in for the ad service: rewarded videos and interstitials, shown as a line of text and finished a frame later.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Setting ADS_FILL=0 leaves the ad network without ads.</summary>
        public static bool IsReady(string placementId = null) => Environment.GetEnvironmentVariable("ADS_FILL") != "0";

        public static void Show(string placementId, ShowOptions options = null)
        {
            bool ready = IsReady(placementId);
            Console.WriteLine(ready ? "[ads] showing " + placementId : "[ads] no fill for " + placementId);
            EngineHost.Later(() => options?.resultCallback?.Invoke(ready ? ShowResult.Finished : ShowResult.Failed));
        }
    }
}
