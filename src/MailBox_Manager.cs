/*
 * Loads the notice list from the web server each time the mailbox is enabled and shows it in rows
 * cloned from the row template. Rows are pooled in list order, so row i always shows noticeList[i]
 * and any spare rows are hidden. A tapped row's index selects the notice whose title, content and
 * date fill the detail sub-popup. The close button only hides that sub-popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mailbox screen: loads the notice list each time it is enabled into pooled rows cloned from the
/// row template, and shows a tapped notice in the detail sub-popup.
/// </summary>
public class MailBox_Manager : MonoBehaviour
{
    public static MailBox_Manager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MailBox_Manager)) as MailBox_Manager;
            }

            return instance;
        }
    }
    static MailBox_Manager instance = null;

    [SerializeField] Transform mailListContent;
    [SerializeField] MailDataChanger mailRowTemplate;

    [Header("상세 팝업")]
    [SerializeField] GameObject mailSubPopup;
    [SerializeField] Text mailSubTitleText;
    [SerializeField] Text mailSubContentText;
    [SerializeField] Text mailSubDateText;
    [SerializeField] Button mailSubCloseButton;

    /// <summary>
    /// Rows are only ever added, never destroyed, so the pool grows to the longest list seen so
    /// far.
    /// </summary>
    List<MailDataChanger> mailRowList = new List<MailDataChanger>();
    List<SerializeNotice> noticeList = new List<SerializeNotice>();

    void Awake()
    {
        instance = this;
        // The listener is added in Awake because OnEnable runs on every opening and would add it
        // again each time.
        mailSubCloseButton.onClick.AddListener(MailSubPopupCloseButtonOnClickEvent);
    }

    void OnEnable()
    {
        // The detail popup is closed first, so a notice left open on the last visit is not shown
        // before the new list arrives.
        mailSubPopup.SetActive(false);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", AES.AESEncrypt256("req_notice_list"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));

        StartCoroutine(WebManager.Instance.RequestWebServer("/mail/noticeList", wwwForm, NoticeListResult));
    }

    void NoticeListResult(string wwwStr)
    {
        SerializeMailBoxList result = JsonUtility.FromJson<SerializeMailBoxList>(wwwStr);

        // A failed reply returns before noticeList is replaced, so the rows and the indexes they
        // hold still match the old list.
        if (result == null || result.resultCode != 1 || result.noticeList == null)
        {
            Debug.Log("Notice list request failed : " + wwwStr);
            return;
        }

        noticeList = result.noticeList;

        for (int i = 0; i < noticeList.Count; i++)
        {
            MailDataChanger row;
            if (i < mailRowList.Count)
            {
                row = mailRowList[i];
            }
            else
            {
                row = Instantiate(mailRowTemplate);
                row.transform.SetParent(mailListContent);
                mailRowList.Add(row);
            }

            // The row keeps the list index, which SettingMailSubPopupData gets back on a tap.
            row.SettingMailData(i, noticeList[i].noticeTitle, noticeList[i].regTime);
            row.gameObject.SetActive(true);
        }

        // For example, with 5 pooled rows and 3 notices, rows 3 and 4 are hidden.
        for (int i = noticeList.Count; i < mailRowList.Count; i++)
        {
            mailRowList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 선택한 공지의 상세 팝업을 띄운다.
    /// </summary>
    public void SettingMailSubPopupData(int index)
    {
        // An index outside the current list is ignored.
        if (index < 0 || index >= noticeList.Count)
        {
            return;
        }

        mailSubTitleText.text = noticeList[index].noticeTitle;
        mailSubContentText.text = noticeList[index].noticeContent;
        mailSubDateText.text = noticeList[index].regTime;
        mailSubPopup.SetActive(true);
    }

    void MailSubPopupCloseButtonOnClickEvent()
    {
        SoundManager.Instance.ButtonTouchSound();
        mailSubPopup.SetActive(false);
    }
}
