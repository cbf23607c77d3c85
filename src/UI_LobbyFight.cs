using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby battle tab: the rank-match button, and the entry point that starts matching for a battle
/// that is already set up (the story tab sets its own battle type before calling MatchingStart).
/// </summary>
public class UI_LobbyFight : MonoBehaviour
{
    public static UI_LobbyFight Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UI_LobbyFight)) as UI_LobbyFight;
            }

            return instance;
        }
    }
    static UI_LobbyFight instance = null;

    [SerializeField]
    private MatchingManager matchingManager;
    [SerializeField]
    private Button rankMatchButton;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        rankMatchButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            // BattleSetting makes this a rank match (N) with the current deck.
            matchingManager.BattleSetting();
            matchingManager.MatchingStart();
        });
    }

    /// <summary>
    /// Starts matching with GameData as the caller left it; the battle type is not changed here.
    /// </summary>
    public void MatchingStart()
    {
        matchingManager.MatchingStart();
    }
}
