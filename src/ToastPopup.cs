using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short toast message. The component sits on an active object; toastObject holds the text and
/// the animator whose ToastAnimBehaviour hides the toast when the "Toast" state is left.
/// </summary>
public class ToastPopup : MonoBehaviour
{
    public static ToastPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ToastPopup)) as ToastPopup;
            }

            return instance;
        }
    }
    static ToastPopup instance = null;

    [SerializeField] GameObject toastObject;
    [SerializeField] Text toastText;
    [SerializeField] Animator toastAnimator;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 토스트 메시지를 띄운다. A toast already showing restarts with the new message.
    /// </summary>
    public void ToastPopupEnable(string message)
    {
        toastText.text = message;
        toastObject.SetActive(true);
        toastAnimator.Play("Toast", 0, 0f);
    }

    /// <summary>
    /// 토스트 메시지를 숨긴다.
    /// </summary>
    public void ToastPopupDisable()
    {
        toastObject.SetActive(false);
    }
}
