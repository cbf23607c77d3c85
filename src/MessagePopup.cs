/*
 * Slides a message in with the "PopupDown" animator state when enabled, then slides it out with
 * "PopupUp" after displayTime seconds or when either button is pressed. SetMessagePopup should run
 * before the object is enabled. The coroutine starts in OnEnable and reads displayTime at that
 * moment.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviour
{
    [SerializeField]
    private Animator showAnim;
    [SerializeField]
    private Button okBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Text okText;
    [SerializeField]
    private Text closeText;
    [SerializeField]
    private Text msgText;

    private float displayTime;
    private string displayMessage;
    private Action okAction;

    private IEnumerator showMessageEvent;

    private void OnEnable()
    {
        // A new enumerator is made on each enable because a finished iterator cannot be run again.
        showMessageEvent = ShowMessage();
        StartCoroutine(showMessageEvent);
    }

    public void SetMessagePopup(float time, string message, string okText, string closeText, Action okEvent)
    {
        displayTime = time;
        displayMessage = message;
        okAction = okEvent;
        this.okText.text = okText;
        this.closeText.text = closeText;
        msgText.text = message;

        // Clearing listeners first keeps repeated setups from stacking earlier callbacks on the
        // same buttons.
        okBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();

        okBtn.onClick.AddListener(() => 
        {
            // okEvent must not be null, because it is invoked with no check.
            okAction();
            showAnim.CrossFade("PopupUp", 0);
        });

        closeBtn.onClick.AddListener(() =>
        {
            showAnim.CrossFade("PopupUp", 0);
        });
    }

    private IEnumerator ShowMessage()
    {
        showAnim.CrossFade("PopupDown", 0);
        yield return new WaitForSeconds(displayTime);
        showAnim.CrossFade("PopupUp", 0);
    }
}
