/*
 * Shows a confirmation popup for a friend action and, when the user answers yes, sends the
 * matching request to the web server. SocialPopupEnable stores the action type and target user id
 * and fills the texts. The yes handler reads those fields back, hides the panel and posts the
 * delete request. Its reply either removes the friend's row through Social_Manager or opens the
 * shared one-button error popup. The Instance getter searches the scene when Awake has not yet set
 * the field.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation popup of the social screen. The component sits on an active object and shows or
/// hides popupPanel.
/// </summary>
public class SocialPopup : MonoBehaviour
{
    public enum POPUP_TYPE
    {
        DELETE_FRIEND
    }

    public static SocialPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SocialPopup)) as SocialPopup;
            }

            return instance;
        }
    }
    static SocialPopup instance = null;

    [SerializeField] GameObject popupPanel;
    [SerializeField] Text messageText;
    [SerializeField] Text userNameText;
    [SerializeField] Text magPointText;
    [SerializeField] Button yesButton;
    [SerializeField] Button noButton;

    POPUP_TYPE popupType;
    string targetUserId;

    void Awake()
    {
        instance = this;

        // Listeners are added once here, because adding them again would run each handler twice
        // per tap.
        yesButton.onClick.AddListener(YesButtonOnClickEvent);
        noButton.onClick.AddListener(NoButtonOnClickEvent);
    }

    /// <summary>
    /// 소셜 팝업창을 띄운다.
    /// </summary>
    public void SocialPopupEnable(POPUP_TYPE type, string userId, string userName, int magPoint)
    {
        // Kept in fields because the yes handler reads them later, after the user has answered.
        popupType = type;
        targetUserId = userId;

        // Only DELETE_FRIEND sets the message, so for any other type the text from the previous
        // popup would stay.
        if (type == POPUP_TYPE.DELETE_FRIEND)
        {
            messageText.text = Local_UGUI_Text.language_ui_text["friend_delete_check"];
        }
        userNameText.text = userName;
        magPointText.text = magPoint.ToString();

        popupPanel.SetActive(true);
    }

    void YesButtonOnClickEvent()
    {
        SoundManager.Instance.ButtonTouchSound();
        // Closed before the request so a second tap cannot send it twice.
        popupPanel.SetActive(false);

        if (popupType == POPUP_TYPE.DELETE_FRIEND)
        {
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("cmd", AES.AESEncrypt256("req_delete_friend"));
            wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
            wwwForm.AddField("friend_id", AES.AESEncrypt256(targetUserId));

            // The id is copied into a local so the reply removes the friend that was confirmed,
            // even if the popup is reopened for someone else before the reply arrives.
            string friendId = targetUserId;
            StartCoroutine(WebManager.Instance.RequestWebServer("/social/deleteFriend", wwwForm, (wwwStr) => DeleteFriendResult(wwwStr, friendId)));
        }
    }

    void NoButtonOnClickEvent()
    {
        SoundManager.Instance.ButtonTouchSound();
        popupPanel.SetActive(false);
    }

    void DeleteFriendResult(string wwwStr, string friendId)
    {
        SerializeEventResult result = JsonUtility.FromJson<SerializeEventResult>(wwwStr);

        // resultCode 1 is success; only then is the row removed, and otherwise the list is left as
        // it was.
        if (result != null && result.resultCode == 1)
        {
            Social_Manager.Instance.RemoveFriendListData(friendId);
        }
        else
        {
            // No reply at all is shown as a server error, any other code as a refused request.
            string key = result == null ? "server_not_response_notice" : "user_request_error";
            PopupManager.popupMenu.PopupObject.SetActive(true);
            PopupManager.popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text[key],
                Local_UGUI_Text.language_ui_text["popup_ok"], null);
        }
    }
}
