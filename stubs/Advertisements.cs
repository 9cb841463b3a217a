// Stand-in for the Unity Ads service (UnityEngine.Advertisements). No network: ready once
// initialised, every video plays to the end, and shown ads are counted for a caller to read.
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
        static bool initialized;
        public static int Shown;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady() => initialized;

        public static void Show() => Shown++;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Shown++;
            showOptions.resultCallback?.Invoke(ShowResult.Finished);
        }

        internal static void Reset()
        {
            initialized = false;
            Shown = 0;
        }
    }
}
