using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Links the game account to a Facebook account and fetches Facebook profile pictures.
/// </summary>
public class FaceBookManager : MonoBehaviour
{
    public static FaceBookManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FaceBookManager)) as FaceBookManager;
            }

            return instance;
        }
    }
    static FaceBookManager instance = null;

    /// <summary>
    /// ProcessConnectFacebookAccount modes: where the link was started from.
    /// </summary>
    const int CONNECT_MODE_SETTING = 1;
    const int CONNECT_MODE_INTRO = 2;

    /// <summary>
    /// IntroPopup_Manager cases shown after a link attempt from the intro.
    /// </summary>
    const int INTRO_POPUP_LINK_FAIL = 14;
    const int INTRO_POPUP_LINK_SUCCESS = 15;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The SDK is initialised once, then next runs.
    /// </summary>
    void InitFacebook(Action next)
    {
        if (FB.IsInitialized)
        {
            next();
        }
        else
        {
            FB.Init(() => next());
        }
    }

    /// <summary>
    /// 페이스북 프로필 사진을 가져온다. A failed request gives the social screen's default picture.
    /// </summary>
    public void GetFacebookUserProfilePicture(string facebookId, Action<Sprite> onLoaded)
    {
        InitFacebook(() =>
        {
            FB.API("/" + facebookId + "/picture?type=square&width=128&height=128", HttpMethod.GET, (IGraphResult result) =>
            {
                if (result != null && string.IsNullOrEmpty(result.Error) && result.Texture != null)
                {
                    Texture2D texture = result.Texture;
                    onLoaded(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                }
                else if (Social_Manager.Instance != null)
                {
                    onLoaded(Social_Manager.Instance.facebookDefaultProfileSprite);
                }
            });
        });
    }

    /// <summary>
    /// The game account counts as linked while the server has a Facebook id for it.
    /// </summary>
    public bool GetFacebookLinkageState()
    {
        return !string.IsNullOrEmpty(UserData.userInfo.FacebookId);
    }

    /// <summary>
    /// 페이스북 계정 연동. mode 1 = settings, 2 = intro.
    /// </summary>
    public void ProcessConnectFacebookAccount(int mode)
    {
        InitFacebook(() =>
        {
            FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, (ILoginResult result) =>
            {
                if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
                {
                    Debug.Log("Facebook login failed");
                    FinishConnectFacebookAccount(mode, false);
                    return;
                }

                string facebookId = result.AccessToken.UserId;

                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("cmd", AES.AESEncrypt256("req_link_facebook"));
                wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
                wwwForm.AddField("facebook_id", AES.AESEncrypt256(facebookId));

                StartCoroutine(WebManager.Instance.RequestWebServer("/account/facebookLink", wwwForm, (wwwStr) =>
                {
                    SerializeEventResult linkResult = JsonUtility.FromJson<SerializeEventResult>(wwwStr);

                    if (linkResult != null && linkResult.resultCode == 1)
                    {
                        UserData.userInfo.FacebookId = facebookId;
                        FinishConnectFacebookAccount(mode, true);
                    }
                    else
                    {
                        // The server refused the link, so the Facebook session is closed again.
                        FB.LogOut();
                        FinishConnectFacebookAccount(mode, false);
                    }
                }));
            });
        });
    }

    void FinishConnectFacebookAccount(int mode, bool success)
    {
        if (mode == CONNECT_MODE_INTRO)
        {
            // Either answer lets the intro go on to load the user data.
            IntroPopup_Manager introPopup = FindObjectOfType(typeof(IntroPopup_Manager)) as IntroPopup_Manager;
            introPopup.IntroPopupEnable(success ? INTRO_POPUP_LINK_SUCCESS : INTRO_POPUP_LINK_FAIL);
        }
        else if (mode == CONNECT_MODE_SETTING)
        {
            RefreshSettingAccountText();

            if (ToastPopup.Instance != null)
            {
                ToastPopup.Instance.ToastPopupEnable(Local_UGUI_Text.language_ui_text[success ? "facebook_link_success" : "facebook_link_fail"]);
            }
        }
    }

    /// <summary>
    /// 페이스북 계정 연동 해제.
    /// </summary>
    public void ProcessDisconnectFacebookAccount()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", AES.AESEncrypt256("req_unlink_facebook"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));

        StartCoroutine(WebManager.Instance.RequestWebServer("/account/facebookUnlink", wwwForm, (wwwStr) =>
        {
            SerializeEventResult result = JsonUtility.FromJson<SerializeEventResult>(wwwStr);

            if (result != null && result.resultCode == 1)
            {
                UserData.userInfo.FacebookId = string.Empty;
            }

            RefreshSettingAccountText();
        }));
    }

    void RefreshSettingAccountText()
    {
        UI_Lobby_Setting setting = FindObjectOfType(typeof(UI_Lobby_Setting)) as UI_Lobby_Setting;

        if (setting != null)
        {
            setting.SetFacebookAccountLinkageText();
        }
    }
}
