// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): an ad is shown and finishes at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        /// <summary>
        /// The ad "plays" at once: the callback gets Finished on the next loop step.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ads: showing " + placementId);
            EngineLoop.Post(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
