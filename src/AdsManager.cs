/*
 * Shows a rewarded video ad and runs the caller's reward action only when the ad finishes. Awake
 * registers the scene instance and starts the ads SDK with the inspector's game id and test flag,
 * skipping that when the SDK already reports itself initialised. ShowRewardAd either shows a 'try
 * again later' popup when the placement has no ad ready, or plays the ad with a callback that
 * checks the result.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads; the reward callback runs only when the ad was watched to the end.
/// </summary>
public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Falls back to a scene search before Awake has set the field; gives null when no AdsManager
    /// is in the scene.
    /// </summary>
    public static AdsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AdsManager)) as AdsManager;
            }

            return instance;
        }
    }
    static AdsManager instance = null;

    [SerializeField]
    private string gameId;
    [SerializeField]
    private bool testMode;
    [SerializeField]
    private string placementId = "rewardedVideo";

    private void Awake()
    {
        instance = this;

        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId, testMode);
        }
    }

    public void ShowRewardAd(Action onRewarded)
    {
        SoundManager.Instance.ButtonTouchSound();

        // No ad ready: only the popup appears and onRewarded is not called.
        if (!Advertisement.IsReady(placementId))
        {
            PopupMenu popupMenu = PopupManager.popupMenu;
            popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["try_agine_later"],
                Local_UGUI_Text.language_ui_text["popup_ok"], null);
            popupMenu.PopupObject.SetActive(true);
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            // A skipped or failed ad earns nothing.
            if (result == ShowResult.Finished)
            {
                onRewarded();
            }
            else
            {
                Debug.Log("Reward ad: " + result);
            }
        };
        Advertisement.Show(placementId, options);
    }
}
