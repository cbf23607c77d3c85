/*
 * Drives the intro scene's single popup window. IntroPopup_Manager shows a message, name-entry or
 * Facebook-link panel for a numeric case and remembers that case. The shared check button then
 * quits, retries sign-in, reloads user data or reopens name entry, depending on the stored case. A
 * chosen user name is length-checked and compared against per-country banned-word lists before
 * IntroScene_Manager.CreateUserId is called. LoadUserNameFilteringData reads those lists from JSON
 * text resources through SerializeNameFilter into NameFilter objects, so it has to run after Awake
 * and before names are checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


public class IntroPopup_Manager : MonoBehaviour {
	[SerializeField] private GameObject popupPanel = null;
	[SerializeField] private Text popupTitleText = null;
	[SerializeField] private GameObject noticePanel = null;
	[SerializeField] private Text noticeText = null;
	[SerializeField] private Button noticeCheckButton = null;
	[SerializeField] private GameObject userNamePanel = null;
	[SerializeField] private InputField userNameInput = null;
	[SerializeField] private Button userNameCheckButton = null;
    [SerializeField] private GameObject linkageFacebookPanel = null;
    [SerializeField] private Button linkageFacebookYesButton = null;
    [SerializeField] private Button linkageFacebookNoButton = null;
	[SerializeField] private IntroScene_Manager introScene_Manager = null;
    /// <summary>
    /// Country codes whose banned-word resources are loaded; each code becomes the suffix of a
    /// resource path, e.g. "KR" gives "Intro/NameFilter_KR".
    /// </summary>
    private List<string> countryCodeList;
    /// <summary>
    /// Holds one entry per country whose resource loaded. It stays empty until
    /// LoadUserNameFilteringData runs, and while it is empty CheckUserNameFiltering lets every name
    /// through.
    /// </summary>
    private List<NameFilter> nameFilterList;
    /// <summary>
    /// Case number of the popup most recently requested from IntroPopupEnable. The check-button
    /// handler and OnApplicationQuit both act on this value.
    /// </summary>
    private int codeCaseValue = 0;

	#region Unity Functions
	void Awake ()	{
        countryCodeList = new List<string>();      //어뷰징단어를 가지고 있는 국가 코드 데이터.
        countryCodeList.Add("TW");
        countryCodeList.Add("KR");
        countryCodeList.Add("US");
        countryCodeList.Add("CN");
        countryCodeList.Add("HK");
		countryCodeList.Add("JP");
		nameFilterList = new List<NameFilter>();     //어뷰징 단어 리스트.
	}

	// Use this for initialization
	void Start () {
        // Resets the case and hides every panel so the intro starts with no popup. Listeners are
        // added here once; adding them again elsewhere would make each handler run twice per
        // click.
        this.codeCaseValue = 0;
		popupPanel.SetActive (false);
		noticePanel.SetActive (false);
        linkageFacebookPanel.SetActive(false);
        userNamePanel.SetActive (false);
		noticeCheckButton.onClick.AddListener (PopupNoticeCheckButtonOnClickEvent);
		userNameCheckButton.onClick.AddListener(PopupUserNameCheckButtonOnClickEvent);
        linkageFacebookYesButton.onClick.AddListener(PopupLinkageFacebookYesButtonOnClickEvent);
        linkageFacebookNoButton.onClick.AddListener(PopupLinkageFacebookNoButtonOnClickEvent);
    }
	#endregion

	/// <summary>
	/// Stores the case, then shows the matching popup. Each branch sets the title, fills the notice
	/// text where it uses it, and activates exactly one of the notice, name-entry or Facebook-link
	/// panels before the outer popup panel. A number with no branch only changes codeCaseValue.
	/// </summary>
	public void IntroPopupEnable(int caseNum){
		// Used by the branches whose notice has two lines: the main message, a newline, then the
		// localized try-again-later line.
		StringBuilder stringBuilder = new StringBuilder ();
        this.codeCaseValue = caseNum;
		if (caseNum == 0) { // 게임 서버로 부터 정상적으로 회원 정보를 로딩하지 못 했을 떄
			string title = string.Empty;
			string noticeContent = string.Empty;
            // The platform picks the localization keys: "A" uses the Google wording and "I" the
            // Game Center wording.
            if (WebManager.Instance.OsType.Equals("A"))
            {
                title = "intro_google_login_fail_title";
                noticeContent = "intro_google_login_failed";
            }
            else if (WebManager.Instance.OsType.Equals("I"))
            {
                title = "intro_gamecenter_login_fail_title";
                noticeContent = "intro_gamecenter_login_failed";
            }
			popupTitleText.text = Local_UGUI_Text.language_ui_text [title];
			stringBuilder.Append (Local_UGUI_Text.language_ui_text [noticeContent]).Append("\n").Append(Local_UGUI_Text.language_ui_text ["try_agine_later"]);
			noticeText.text = stringBuilder.ToString ();
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}
		// This is a plain if rather than else-if, but case 0 matches none of the later branches,
		// so at most one branch runs.
		if (caseNum == 1) { // 해당 플랫폼 서버로 부터 정상적으로 회원 정보를 로딩하지 못 했을 떄
			string title = string.Empty; 
			string noticeContent = string.Empty;
			if (WebManager.Instance.OsType.Equals ("A")) {
				title = "intro_google_login_fail_title";
				noticeContent = "intro_google_login_fail_notice";
			} else if (WebManager.Instance.OsType.Equals ("I")) {
				title = "intro_gamecenter_login_fail_title";
                noticeContent = "intro_gamcenter_login_fail_notice";
			}
			popupTitleText.text = Local_UGUI_Text.language_ui_text [title];
			noticeText.text = Local_UGUI_Text.language_ui_text [noticeContent];
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if (caseNum == 2 || caseNum == 7 || caseNum == 9) { // 네트워크 장애
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["server_not_response_title"];
			noticeText.text = Local_UGUI_Text.language_ui_text ["server_not_response_notice"];
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if (caseNum == 3 || caseNum == 8 || caseNum == 10) { // 네트워크 장애
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["server_not_response_title"];
			stringBuilder.Append (Local_UGUI_Text.language_ui_text ["server_not_response_notice"]).Append ("\n").Append (Local_UGUI_Text.language_ui_text ["try_agine_later"]);
			noticeText.text = stringBuilder.ToString ();
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if (caseNum == 4) { // 정상적으로 회원 정보를 로딩했으며 게임에 가입하지 않은 회원일 떄
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["intro_create_username_title"];
			userNameCheckButton.gameObject.SetActive (true);
			noticePanel.SetActive (false);
			userNamePanel.SetActive (true);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if (caseNum == 5) { // 닉네임 미입력 
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["intro_create_username_title"];
			noticeText.text = Local_UGUI_Text.language_ui_text ["intro_username_insert"];
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if (caseNum == 6) { // 게임에 가입하려고할 때 닉네임 중복
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["intro_create_username_title"];
			stringBuilder.Append(Local_UGUI_Text.language_ui_text["intro_create_userid_fail_notice"]).Append("\n").Append(Local_UGUI_Text.language_ui_text["try_agine_later"]);
			noticeText.text = stringBuilder.ToString ();
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if(caseNum == 11){
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["intro_appver_title"];
			noticeText.text = Local_UGUI_Text.language_ui_text ["intro_appver_notice"];
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if(caseNum == 12){
			popupTitleText.text = Local_UGUI_Text.language_ui_text ["server_not_response_title"];
			noticeText.text = Local_UGUI_Text.language_ui_text ["server_maintenance"];
			noticePanel.SetActive (true);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (true);
		}else if(caseNum == 13) {  //회원에게 페이스북계정과 연동유무를 묻는 팝업
            popupTitleText.text = Local_UGUI_Text.language_ui_text["account_link"];
            noticePanel.SetActive(false);
            userNamePanel.SetActive(false);
            linkageFacebookPanel.SetActive(true);
            popupPanel.SetActive(true);
        }else if(caseNum == 14) {  //페이스북 회원 계정 연동 실패. 
            popupTitleText.text = Local_UGUI_Text.language_ui_text["account_link"];
            noticeText.text = Local_UGUI_Text.language_ui_text["facebook_link_fail"];
            noticePanel.SetActive(true);
            userNamePanel.SetActive(false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive(true);
        }else if(caseNum == 15) {  //페이스북 회원 계정 연동 성공.
            popupTitleText.text = Local_UGUI_Text.language_ui_text["account_link"];
            noticeText.text = Local_UGUI_Text.language_ui_text["facebook_link_success"];
            noticePanel.SetActive(true);
            userNamePanel.SetActive(false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive(true);
        }else if(caseNum == 16) {  // 회원 가입할 때 금지단어가 포함된 닉네임을 입력했을 때.
            popupTitleText.text = Local_UGUI_Text.language_ui_text["intro_create_username_title"];
            noticeText.text = Local_UGUI_Text.language_ui_text["intro_unavailable username"];
            noticePanel.SetActive(true);
            userNamePanel.SetActive(false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive(true);
        }
    }

	/// <summary>
	/// Acts on the case the popup was opened with. Every handled branch hides all panels before the
	/// follow-up step, so that step starts from a closed popup. Cases 4 and 13 have no branch
	/// because they do not show the notice panel.
	/// </summary>
	void PopupNoticeCheckButtonOnClickEvent(){
		SoundManager.Instance.ButtonTouchSound ();
		// These cases end the app.
		if (codeCaseValue == 0 || codeCaseValue == 3 || codeCaseValue == 8 || codeCaseValue == 10 || codeCaseValue == 11 || codeCaseValue == 12) {
			noticePanel.SetActive (false);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (false);
			Application.Quit ();
		} else if (codeCaseValue == 1) {
			noticePanel.SetActive (false);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (false);
			// Case 1 retries platform sign-in, with IntroScene_Manager.AuthenticationProcess as
			// the callback.
			Social.localUser.Authenticate (introScene_Manager.AuthenticationProcess);
		} else if (codeCaseValue == 2) {
			noticePanel.SetActive (false);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (false);
			// Case 2 calls the same callback directly with true and an empty string instead of
			// signing in again.
			introScene_Manager.AuthenticationProcess (true,string.Empty);
		}else if(codeCaseValue == 5 || codeCaseValue == 6 || codeCaseValue == 16) {
			noticePanel.SetActive (false);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (false);
			// The typed name is cleared for an empty or banned name (5, 16) but kept for a
			// duplicate (6), so the player can edit it when name entry reopens.
			if (codeCaseValue == 5 || codeCaseValue == 16) {
				userNameInput.text = string.Empty;
			}
			// Every name error returns to name entry, which also shows the check button again.
			IntroPopupEnable (4);
		}else if(codeCaseValue == 7) {
			noticePanel.SetActive (false);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (false);
			introScene_Manager.GetUserData ();
		}else if(codeCaseValue == 9) {
			noticePanel.SetActive (false);
			userNamePanel.SetActive (false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive (false);
			introScene_Manager.CheckAppVersionToWeb ();
		}
        else if (codeCaseValue == 14 || codeCaseValue == 15) {
            noticePanel.SetActive(false);
            userNamePanel.SetActive(false);
            linkageFacebookPanel.SetActive(false);
            popupPanel.SetActive(false);
            introScene_Manager.GetUserData();
        }
    }

    /// <summary>
    /// Acts only while name-entry case 4 is current. A name of 2 to 11 characters that matches no
    /// banned word goes to CreateUserId, and the button is hidden so it cannot be sent twice. A
    /// banned match shows case 16 and a bad length shows case 5; "abcdefghijkl" has 12 characters
    /// and gets case 5.
    /// </summary>
    void PopupUserNameCheckButtonOnClickEvent(){
		SoundManager.Instance.ButtonTouchSound ();

		if (codeCaseValue == 4) {
        	string userName = userNameInput.text;

			if (!string.IsNullOrEmpty (userName) && userName.Length >= 2 && userName.Length <= 11 ) {
                if (!CheckUserNameFiltering(userName)){
                    introScene_Manager.CreateUserId(userName);
                    userNameCheckButton.gameObject.SetActive(false);
                }else {
                    IntroPopupEnable(16);
                }
			} else {
				IntroPopupEnable (5);
			}
		}
	}

    /// <summary>
    /// Unlike the No button, this hides no panel, so the link panel stays visible while the
    /// Facebook manager handles the request.
    /// </summary>
    void PopupLinkageFacebookYesButtonOnClickEvent() {
        SoundManager.Instance.ButtonTouchSound();
        // 페이스북 계정을 생성하시겠습니까? -> 예 -> 계정연동.
        FaceBookManager.Instance.ProcessConnectFacebookAccount(2); //계정 연동합니다.
    }

    /// <summary>
    /// Declining the link closes the popup and continues with the existing account's user data.
    /// </summary>
    void PopupLinkageFacebookNoButtonOnClickEvent() {
        SoundManager.Instance.ButtonTouchSound();
        // 페이스북 계정을 생성하시겠습니까? -> 아니오 -> 그냥넘어갑니다.
        noticePanel.SetActive(false);
        userNamePanel.SetActive(false);
        linkageFacebookPanel.SetActive(false);
        popupPanel.SetActive(false);
        introScene_Manager.GetUserData(); //기존게임이용
    }

    /// <summary>
    /// Runs when the app quits. It opens the store listing only when the last popup was the
    /// app-version notice (case 11), so confirming that notice, which calls Application.Quit, leads
    /// to the store page.
    /// </summary>
    void OnApplicationQuit(){
		if (codeCaseValue == 11) {
			Application.OpenURL ("market://details?id=net.dorvimex.dorvimexpangpangbattle");
		}
	}

    /// <summary>
    /// Loads one banned-word list per country code from a JSON text resource and appends it to
    /// nameFilterList. A missing or unreadable resource throws inside the try, is logged and
    /// skipped, and the other countries still load. Each call appends without clearing, so a second
    /// call duplicates every list.
    /// </summary>
    public void LoadUserNameFilteringData() {
        StringBuilder sb = new StringBuilder();
        int index = 0;
        int max = this.countryCodeList.Count;
        Stopwatch sw = new Stopwatch();
        for (index = 0; index < max; index++) {
            // Empties the builder so each path is built fresh from the prefix and one code.
            sb = sb.Remove(0, sb.Length);
            sb.Append("Intro/NameFilter_").Append(this.countryCodeList[index]);
            try {
                // The stopwatch is reset and restarted per country so each logged time covers one
                // resource only.
                sw.Reset();
                sw.Start();
                TextAsset loadAsset = Resources.Load<TextAsset>(sb.ToString());
                SerializeNameFilter jsonList = JsonUtility.FromJson<SerializeNameFilter>(loadAsset.text);
                NameFilter nameFilter = new NameFilter(this.countryCodeList[index], jsonList.filterList);
                nameFilterList.Add(nameFilter);
                sw.Stop();
                Debug.Log("index = " + index + " / countryCode = " + this.countryCodeList[index] + " / filteringData = " + nameFilter.filterDataList.Count + " / loadTime = " + sw.ElapsedMilliseconds.ToString() + "ms");
            }catch {
                Debug.Log("Data Load Failed! / index = " + index + " / countryCode = " + this.countryCodeList[index]);
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any country's list holds the name. The match is List.Contains on
    /// whole strings, so it is exact and case-sensitive: with "abc" listed, "abc" is caught but
    /// "Abc" and "abcd" are not. With no lists loaded the loop never runs and the result is false.
    /// </summary>
    bool CheckUserNameFiltering(string userName) {
        bool result = false;
        Stopwatch sw = new Stopwatch();
        sw.Start();
        for (int i = 0; i < this.nameFilterList.Count; i++) {
            result = this.nameFilterList[i].filterDataList.Contains(userName);
            Debug.Log("code = " + this.nameFilterList[i].countryCode + " / result = " + result + " / userName = " + userName);
            if (result) {
                break;
            }
        }
        sw.Stop();
        Debug.Log("Check Complete Time = " + sw.ElapsedMilliseconds.ToString() + "ms");
        return result;
    }

}


//Data Loader Class
public class NameFilter {
    public string countryCode;
    public List<string> filterDataList;
    /// <summary>
    /// Copies the loaded entries one by one into a new list, so filterDataList is a separate list
    /// object from the deserialized one.
    /// </summary>
    public NameFilter(string _code, List<string> dataList) {
        this.countryCode = _code;
        this.filterDataList = new List<string>();
        for (int i = 0; i < dataList.Count; i++) {
            this.filterDataList.Add(dataList[i]);
        }
    }
}

/// <summary>
/// Marked Serializable so JsonUtility can fill it; the resource JSON must hold its words in an
/// array under the key filterList.
/// </summary>
[Serializable]
public class SerializeNameFilter {
    public List<string> filterList;
}
