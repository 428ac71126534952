// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): no ad service is reached. Initialize
// makes it ready, and Show reports Finished unless a test's own call sets another result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isShowing => false;

        /// <summary>What the next shown video reports; only a test sets it.</summary>
        public static ShowResult NextResult { get; set; } = ShowResult.Finished;

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady() => isInitialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[unity ads] " + placementId + ": " + NextResult);
            showOptions.resultCallback?.Invoke(NextResult);
        }

        internal static void ResetStandIn()
        {
            isInitialized = false;
            NextResult = ShowResult.Finished;
        }
    }
}
