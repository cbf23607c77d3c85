/*
 * Drives the lobby settings panel. Each time the panel is enabled, OnEnable restores the
 * difficulty and two volumes from PlayerPrefs into the controls and refreshes the account button
 * label. Start wires the listeners once: the sliders push volumes to SoundManager as they move,
 * and the buttons open web pages, the coupon popup, purchase restore and account link or unlink.
 * SaveData writes the controls back under the same keys that OnEnable reads, both on close and on
 * application quit.
 */
using Facebook.Unity;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UI_Lobby_Setting : MonoBehaviour
{
    public UI_LobbyFight lobbyFight;

    public bool facebookLinkageNow = false;
    [SerializeField]
    private Button accountConnectButton;
    [SerializeField]
    private Text accountConnectButtonText;
    [SerializeField]
    private Button couponButton;
    [SerializeField]
    private Button restore;
    [SerializeField]
    private Button privacyPolicy;
    [SerializeField]
    private Button contract;
    [SerializeField]
    private Button close;

    [SerializeField]
    private Text versionText;

    [SerializeField]
    private Dropdown difficulty;
    [SerializeField]
    private Slider effectSlider;
    [SerializeField]
    private Slider backGroundSlider;

    void OnEnable()
    {
        couponButton.gameObject.SetActive(true);

        // A value of -1 means nothing has been saved yet, which falls back to Easy.
        int savedDifficulty = PlayerPrefs.GetInt("difficulty", -1);
        
        if(savedDifficulty > -1)
        {
            RalvilorData.difficulty = (AIDifficulty)savedDifficulty;
        }
        else
        {
            RalvilorData.difficulty = AIDifficulty.Easy;
        }
        
        // The dropdown index is the enum's integer value. There is no dropdown listener, so a
        // change reaches RalvilorData.difficulty only after it is saved on close and reloaded on
        // the next enable.
        difficulty.value = (int)RalvilorData.difficulty;
        // On first activation OnEnable runs before Start, so this restore happens before the
        // listeners exist and does not call SoundManager; on later enables a changed value does
        // fire the listener.
        effectSlider.value = PlayerPrefs.GetFloat("effectvol", 0.8f);
        backGroundSlider.value = PlayerPrefs.GetFloat("backvol", 0.8f);
        
        SetFacebookAccountLinkageText();
    }

    void Start()
    {
        StringBuilder verSb = new StringBuilder();
        // For example, Application.version "1.2.0" gives "Version 1.2.0".
        verSb.Append("Version ").Append(Application.version);
        versionText.text = verSb.ToString();

        effectSlider.onValueChanged.AddListener((value) =>
        {
            SoundManager.Instance.SetEffectVolume(value);
        });
        backGroundSlider.onValueChanged.AddListener((value) =>
        {
            SoundManager.Instance.SetBackVolume(value);
        });

        accountConnectButton.onClick.AddListener(ConnectFacebookAccountButtonEvent);
        couponButton.onClick.AddListener(CouponButtonOnClickEvent);
        // Bound directly to the purchase handler, so this button plays no click sound.
        restore.onClick.AddListener(In_App_Purchas.Instance.Restore);

        privacyPolicy.onClick.AddListener(delegate ()
        {
            SoundManager.Instance.ButtonTouchSound();
            // Case 1 is the privacy policy page and case 2 is the contract page.
            Application.OpenURL(GetOpenWebURL(1));
        });

        contract.onClick.AddListener(delegate ()
        {
            SoundManager.Instance.ButtonTouchSound();
            Application.OpenURL(GetOpenWebURL(2));
        });

        close.onClick.AddListener(CloseSettingButtonOnClickEvent);
    }

    /// <summary>
    /// 설정창에서 링크 버튼 클릭시 이동할  경로를 설정하여 리턴
    /// </summary>
    /// <param name="caseNum">링크 구분 번호</param>
    /// <returns>전체 URL </returns>
    private string GetOpenWebURL(int caseNum)
    {
        // Any caseNum other than 1 or 2 returns this empty string.
        string url = string.Empty;
        
        string countryCode = UserData.userInfo.CountryCode;
        Debug.Log("Country Code = " + countryCode);
        
        if (caseNum == 1)
        {
            url = "http://www.dorvimex.example/?page_id=813";
        }
        else if (caseNum == 2)
        {
            if (countryCode.Equals("KR"))
            {
                url = "http://www.dorvimex.example/?page_id=816";
            }
            else if (countryCode.Equals("TW"))
            {
                url = "http://www.dorvimex.example/?page_id=816";
            }
            else
            {
                url = "http://www.dorvimex.example/?page_id=816";
            }
        }

        return url;
    }

    /// <summary>
    /// 페이스북 계정 연동 버튼 텍스트 변경
    /// </summary>
    public void SetFacebookAccountLinkageText()
    {
        string key = string.Empty;

        Debug.Log("Data > " + FaceBookManager.Instance.GetFacebookLinkageState());

        // The state is cached in facebookLinkageNow so the button action matches the label shown.
        if (FaceBookManager.Instance.GetFacebookLinkageState())
        {
            facebookLinkageNow = true;
            key = "account_unbind";
        }
        else
        {
            facebookLinkageNow = false;
            key = "account_link";
        }

        Debug.Log("<b>Key = " + key + " / Text = " + Local_UGUI_Text.language_ui_text[key] + "</b>");

        accountConnectButtonText.text = Local_UGUI_Text.language_ui_text[key];
    }

    /// <summary>
    /// 페이스북 계정 연동 버튼에 대한 리스너 이벤트
    /// </summary>
    private void ConnectFacebookAccountButtonEvent()
    {
        SoundManager.Instance.ButtonTouchSound();

        // Uses the cached flag rather than querying again, so the action follows the label as of
        // the last SetFacebookAccountLinkageText call.
        if (facebookLinkageNow)
        {
            FaceBookManager.Instance.ProcessDisconnectFacebookAccount();
        }
        else
        {
            FaceBookManager.Instance.ProcessConnectFacebookAccount(1);
        }
    }

    /// <summary>
    /// 설정창에서 쿠폰 버튼 클릭시 쿠폰 팝업 활성화
    /// </summary>
    private void CouponButtonOnClickEvent()
    {
        // Closing first saves the settings and hides this panel before the coupon popup appears.
        CloseSettingButtonOnClickEvent();
        CouponPopup.Instance.CouponPopupEnable();
    }

    /// <summary>
    /// 설정창 닫기 버튼 리스너 이벤트
    /// </summary>
    private void CloseSettingButtonOnClickEvent()
    {
        SoundManager.Instance.ButtonTouchSound();
        SaveData();
        gameObject.SetActive(false);
    }

    private void OnApplicationQuit()
    {
        // Saves here too, so values are kept even if the panel is never closed with its button.
        SaveData();
    }

    private void SaveData()
    {
        // Stores the dropdown index, which OnEnable casts back to AIDifficulty.
        PlayerPrefs.SetInt("difficulty", difficulty.value);
        PlayerPrefs.SetFloat("effectvol", effectSlider.value);
        PlayerPrefs.SetFloat("backvol", backGroundSlider.value);
        // Writes the preferences to storage now rather than waiting for Unity to save them.
        PlayerPrefs.Save();
    }
}
