/*
 * Each mail row keeps its list index and shows a title and a date. A click on the row's Button
 * plays the touch sound and asks MailBox_Manager to open the detail popup for that index. The two
 * serializable classes hold a result code and a list of notice entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SerializeMailBoxList
{
    public int resultCode;
    public List<SerializeNotice> noticeList;

    public SerializeMailBoxList()
    {

    }
}

[System.Serializable]
public class SerializeNotice
{
    public int noticeIndex;
    public string noticeTitle;
    public string noticeContent;
    public string regTime;
    
    public SerializeNotice()
    {

    }
}

public class MailDataChanger : MonoBehaviour
{
    int mailListIndex;

    [SerializeField]
    Text mailTitleText;

    [SerializeField]
    Text mailDateText;

    // Start is called before the first frame update
    public void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(MailDataButtonOnClickEvent);
    }

    /// <summary>
    /// Call this before the row can be clicked; until then the stored index is 0 and the click
    /// opens entry 0.
    /// </summary>
    public void SettingMailData(int index, string title, string date)
    {
        mailListIndex = index;
        mailTitleText.text = title;
        mailDateText.text = date;
    }

    void MailDataButtonOnClickEvent()
    {
        SoundManager.Instance.ButtonTouchSound();
        MailBox_Manager.Instance.SettingMailSubPopupData(mailListIndex);
    }
}
