/*
 * A general message popup that shows zero, one or two buttons, an optional sub image and line of
 * text, and a toggleable matching animation. Each Set method first runs InitPopup, which hides
 * both buttons, strips their listeners and hides the sub line. It then fills in text and wires
 * button handlers that close the panel before running the caller's action. Showing the popup is
 * left to the caller through PopupObject, and ClosePopup only deactivates that panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupMenu : MonoBehaviour
{
    [SerializeField]
    private Text popupText;
    [SerializeField]
    private Button oneBtn;
    [SerializeField]
    private Button twoBtn;
    [SerializeField]
    private Text oneBtnText;
    [SerializeField]
    private Text twoBtnText;
    [SerializeField]
    private GameObject popupPanel;
    [SerializeField]
    private Sprite yesBtnSprite;
    [SerializeField]
    private Sprite noBtnSprite;
    [SerializeField]
    private GameObject engoonHeadObj;
    [SerializeField]
    private GameObject engoonHeadImage;
    [SerializeField]
    private Image subImage;
    [SerializeField]
    private Text subText;

    public GameObject PopupObject
    {
        get
        {
            return popupPanel;
        }
    }

    /// <summary>
    /// Resetting on disable means a popup reopened without a new Set call shows no stale buttons or
    /// handlers.
    /// </summary>
    private void OnDisable()
    {
        InitPopup();
        ShowMatchingAnim(false);
    }

    private void InitPopup()
    {
        oneBtn.gameObject.SetActive(false);
        twoBtn.gameObject.SetActive(false);
        oneBtn.onClick.RemoveAllListeners();
        twoBtn.onClick.RemoveAllListeners();
        subImage.enabled = false;
        subText.enabled = false;
    }

    /// <summary>
    /// Call this after the Set method, because every Set method runs InitPopup and would hide the
    /// sub image and text again.
    /// </summary>
    public void SetSubMessage(Sprite sprite, string msg)
    {
        subImage.sprite = sprite;
        subText.text = msg;

        subImage.enabled = true;
        subText.enabled = true;
    }

    public void SetMessage(string message)
    {
        InitPopup();
        popupText.text = message;
    }

    public void SetOneButton(string message, string btnText, Action btnAction)
    {
        InitPopup();
        popupText.text = message;
        // The same oneBtn serves both layouts, so its sprite is reassigned every time: noBtnSprite
        // for the one-button layout and yesBtnSprite as the first of two.
        oneBtn.image.sprite = noBtnSprite;
        oneBtn.gameObject.SetActive(true);
        oneBtnText.text = btnText;
        oneBtn.onClick.AddListener(() =>
        {
            // Closing happens before the action runs, so an action that reopens the popup with a
            // new Set call is not hidden by this handler afterward. A null action just closes the
            // popup.
            ClosePopup();
            if (btnAction != null)
                btnAction();
        });
    }

    public void SetTwoButton(string message, string oneText, Action oneAction, string twoText, Action twoAction)
    {
        InitPopup();
        oneBtn.image.sprite = yesBtnSprite;
        popupText.text = message;
        oneBtnText.text = oneText;
        twoBtnText.text = twoText;
        oneBtn.gameObject.SetActive(true);
        twoBtn.gameObject.SetActive(true);

        oneBtn.onClick.AddListener(() =>
        {
            ClosePopup();
            if (oneAction != null)
                oneAction();
        });

        twoBtn.onClick.AddListener(() =>
        {
            ClosePopup();
            if (twoAction != null)
                twoAction();
        });
    }

    public void ClosePopup()
    {
        popupPanel.SetActive(false);
    }

    public void ShowMatchingAnim(bool flag)
    {
        engoonHeadObj.SetActive(flag);
        engoonHeadImage.SetActive(flag);
    }
}
