using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby root UI: the currency, map, magnet point and level counters, the page scroll of the
/// lobby, and the level-up signal the story tab listens to.
/// </summary>
public class LobbyUI_Manager : MonoBehaviour
{
    public static LobbyUI_Manager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(LobbyUI_Manager)) as LobbyUI_Manager;
            }

            return instance;
        }
    }
    static LobbyUI_Manager instance = null;

    /// <summary>
    /// Raised with the new level when the player's level is higher than the last level the story
    /// tab has shown (PlayerPrefs "AttainLevel", saved by UI_Lobby_Story once its unlock
    /// animation has run).
    /// </summary>
    public static event Action<int> LevelUp;

    [SerializeField]
    private Text coinText;
    [SerializeField]
    private Text gemText;
    [SerializeField]
    private Text mapText;
    [SerializeField]
    private Text magnetPointText;
    [SerializeField]
    private Text levelText;

    [SerializeField]
    private ScrollRect lobbyScroll;     // 로비 페이지 스크롤

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        RenewalText();
        CheckLevelUp();
        // Asked once, when the lobby opens after the third match (MatchingManager counts them).
        if (PlayerPrefs.GetInt("play count") == 3)
        {
            PopupManager.reviewPopup.GetComponent<ReviewPopup>().ShowReview();
        }
    }

    public void RenewalText()
    {
        UserInfo userInfo = UserData.userInfo;

        coinText.text = userInfo.CoinCount.ToString();
        gemText.text = userInfo.GemCount.ToString();
        // Same "n/20" form as the story tab's map counter.
        mapText.text = new StringBuilder(userInfo.MapCount.ToString()).Append("/20").ToString();
        magnetPointText.text = userInfo.MagnetPoint.ToString();
        levelText.text = userInfo.UserLevel.ToString();
    }

    /// <summary>
    /// Turns the lobby page scroll off while matching or while the story unlock animation runs.
    /// </summary>
    public void SetScrollSnap(bool enabled)
    {
        lobbyScroll.enabled = enabled;
    }

    private void CheckLevelUp()
    {
        int level = UserData.userInfo.UserLevel;
        int attainLevel = PlayerPrefs.GetInt("AttainLevel", -1);

        // On the first visit there is nothing to unlock yet; the current level becomes the
        // reference for later visits.
        if (attainLevel < 0)
        {
            PlayerPrefs.SetInt("AttainLevel", level);
        }
        else if (level > attainLevel && LevelUp != null)
        {
            LevelUp(level);
        }
    }
}
