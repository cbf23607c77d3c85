using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Each friend row keeps two views in one slot: the last-three-results view (or its empty
/// placeholder) and the add-on panel with the delete and friendly match buttons; addOnPanelView is
/// true while the results view is showing.
/// </summary>
public class FriendListDataChanger : MonoBehaviour
{
    public string friendId;
    public string friendName;
    public int magPoint;
    public string facebookId;

    [Header("최근전투결과")]
    public bool battleResultData;
    /// <summary>
    /// Starts false, so the first OnEnable switches the row to the results view and sets this to
    /// true.
    /// </summary>
    bool addOnPanelView;

    [SerializeField] Text friendNameText;
    [SerializeField] Text magPointText;
    [SerializeField] Image facebookProfileImage;

    [Header("전투결과")]
    [SerializeField] List<Image> latelyResultBackgroundImageList;
    [SerializeField] List<Text> latelyResultTextList;
    [SerializeField] GameObject latelyResultPanel;
    [SerializeField] GameObject latelyResultEmptyPanel;

    [Header("설정")]
    [SerializeField] GameObject addOnPanel;
    Button gameObjectButton;
    [SerializeField] Button deleteFriendButton;
    [SerializeField] Button friendShipBattleButton;

    void OnEnable()
    {
        // 기본 상세정보 뷰를 설정한다.
        SetDefaultAddOnPanel();
    }

    void Start()
    {
        // 버튼 컴포넌트
        gameObjectButton = gameObject.GetComponent<Button>();
        // Listeners are added once in Start, so reusing the row through SetGameObjectActive does
        // not stack duplicate handlers.
        gameObjectButton.onClick.AddListener(SetAddOnPanelView);

        // 친구 삭제 버튼 이벤트
        deleteFriendButton.onClick.AddListener(DeleteFriendButtonEvent);

        // 친선전 버튼 이벤트
        friendShipBattleButton.onClick.AddListener(FriendlyMatchEvent);
    }

    /// <summary>
    /// 정보를 모두 지운다.
    /// </summary>
    public void ResetFriendListData()
    {
        // Sets every field to empty, so GetFacebookProfileImage falls back to the default sprite
        // instead of fetching one.
        SetFriendListDefaultData(string.Empty, string.Empty, 0, string.Empty);
        // Passing three empty strings still marks battle data as present and shows the results
        // panel with all three slots hidden; SetFriendBattleLatelyResultEmpty is the call that
        // shows the empty placeholder.
        SetFriendBattleLatelyResult(string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// 친구리스트 기본 정보를 설정한다.
    /// </summary>
    public void SetFriendListDefaultData(string _userId, string _userName, int _magPoint, string _facebookId)
    {
        friendId = _userId;
        friendName = _userName;
        magPoint = _magPoint;
        facebookId = _facebookId;

        friendNameText.text = _userName;
        magPointText.text = _magPoint.ToString();

        // 페이스북 프로필 사진을 가져옵니다.
        GetFacebookProfileImage();
    }

    /// <summary>
    /// 최근전투결과를 설정한다.
    /// </summary>
    public void SetFriendBattleLatelyResult(string _result1, string _result2, string _result3)
    {
        // 전투기록결과를 출력한다.
        battleResultData = true;
        // Shows the panel even when the add-on panel is open, so a refresh while the add-on panel
        // is up leaves both visible until the next toggle.
        latelyResultPanel.SetActive(true);
        latelyResultEmptyPanel.SetActive(false);

        // 1.
        if(!string.IsNullOrEmpty(_result1))
        {
            // Slot 0 is filled from the first argument; the lists need at least three entries and
            // the same order as the arguments.
            latelyResultBackgroundImageList[0].sprite = Social_Manager.Instance.GetBattleResultBackgroundSprite(_result1);
            latelyResultTextList[0].text = Social_Manager.Instance.GetBattleResultString(_result1);
            latelyResultBackgroundImageList[0].gameObject.SetActive(true);
        }
        else
        {
            // An empty or null result hides only this slot, so two results give two visible slots
            // and one hidden one.
            latelyResultBackgroundImageList[0].gameObject.SetActive(false);
        }

        // 2.
        if (!string.IsNullOrEmpty(_result2))
        {
            latelyResultBackgroundImageList[1].sprite = Social_Manager.Instance.GetBattleResultBackgroundSprite(_result2);
            latelyResultTextList[1].text = Social_Manager.Instance.GetBattleResultString(_result2);
            latelyResultBackgroundImageList[1].gameObject.SetActive(true);
        }
        else
        {
            latelyResultBackgroundImageList[1].gameObject.SetActive(false);
        }

        // 3.
        if (!string.IsNullOrEmpty(_result3))
        {
            latelyResultBackgroundImageList[2].sprite = Social_Manager.Instance.GetBattleResultBackgroundSprite(_result3);
            latelyResultTextList[2].text = Social_Manager.Instance.GetBattleResultString(_result3);
            latelyResultBackgroundImageList[2].gameObject.SetActive(true);
        }
        else
        {
            latelyResultBackgroundImageList[2].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 최근전투결과를 비운다.
    /// </summary>
    public void SetFriendBattleLatelyResultEmpty()
    {
        // 최근전투결과가 없습니다.
        battleResultData = false;
        latelyResultPanel.SetActive(false);
        latelyResultEmptyPanel.SetActive(true);
    }

    /// <summary>
    /// 페이스북 프로필 이미지를 가져옵니다.
    /// </summary>
    public void GetFacebookProfileImage()
    {
        // 페이스북 id를 등록하지 않았다면 기본이미지로 처리합니다.
        if(string.IsNullOrEmpty(facebookId))
        {
            SetFacebookProfileImage(Social_Manager.Instance.facebookDefaultProfileSprite);
        }
        // 아닌 경우 서버로부터 페이스북 프로필 사진을 가져옵니다.
        else
        {
            // The sprite arrives through the callback, possibly later; if the row is refilled
            // first, an earlier reply can overwrite the newer picture.
            FaceBookManager.Instance.GetFacebookUserProfilePicture(facebookId, SetFacebookProfileImage);
        }
    }

    /// <summary>
    /// 페이스북 프로필 이미지를 설정합니다.
    /// </summary>
    void SetFacebookProfileImage(Sprite facebookProfileSprite)
    {
        facebookProfileImage.sprite = facebookProfileSprite;
    }

    /// <summary>
    /// 게임 오브젝트의 활성화를 수정합니다.
    /// </summary>
    public void SetGameObjectActive(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>
    /// 게임 오브젝트의 활성화 여부를 체크합니다.
    /// </summary>
    public bool GetGameObjectActive()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// 게임 오브젝트를 배치할 위치 부모 트랜스폼을 설정합니다.
    /// </summary>
    public void SetParentTransform(Transform parentTransform)
    {
        transform.SetParent(parentTransform);
    }

    /// <summary>
    /// 친구 리스트의 상세 정보를 출력합니다.
    /// </summary>
    void SetAddOnPanelView()
    {
        // 버튼 사운드 재생
        SoundManager.Instance.ButtonTouchSound();

        // 상세정보를 출력합니다.
        if(addOnPanelView)
        {
            // The manager is called first, presumably to reset other open rows, before this row
            // opens its own add-on panel.
            Social_Manager.Instance.SetFriendListDefaultAddonPanel();
            // Both result views are hidden so that only the add-on panel shows.
            latelyResultPanel.SetActive(false);
            latelyResultEmptyPanel.SetActive(false);
            addOnPanel.SetActive(true);
            addOnPanelView = false;
        }
        // 전투결과를 출력합니다.
        else
        {
            // battleResultData decides whether the results view or the placeholder comes back.
            if(battleResultData)
            {
                latelyResultPanel.SetActive(true);
            }
            else
            {
                latelyResultEmptyPanel.SetActive(true);
            }
            addOnPanel.SetActive(false);
            addOnPanelView = true;
        }
    }

    /// <summary>
    /// 기본 상세정보 뷰를 설정한다.
    /// </summary>
    public void SetDefaultAddOnPanel()
    {
        // Only acts when the add-on panel is open (flag false); if the results view already shows,
        // nothing changes.
        if(!addOnPanelView)
        {
            if (battleResultData)
            {
                latelyResultPanel.SetActive(true);
            }
            else
            {
                latelyResultEmptyPanel.SetActive(true);
            }
            addOnPanel.SetActive(false);
            addOnPanelView = true;
        }
    }

    /// <summary>
    /// 친구 삭제 버튼이벤트
    /// </summary>
    void DeleteFriendButtonEvent()
    {
        // 버튼 사운드 재생
        SoundManager.Instance.ButtonTouchSound();

        // 친구 삭제 팝업창을 띄웁니다.
        SocialPopup.Instance.SocialPopupEnable(SocialPopup.POPUP_TYPE.DELETE_FRIEND, friendId, friendName, magPoint);
    }

    /// <summary>
    /// 친선전 시작 버튼 이벤트
    /// </summary>
    void FriendlyMatchEvent()
    {
        // 버튼 사운드 재생
        SoundManager.Instance.ButtonTouchSound();

        // 서버와 통신하여 매칭 가능한지 체크한다.
        MatchRequestCounter.Instance.CheckSendUserBattleRequestToWeb(friendId, "Friendly Match", string.Empty);
    }
}
