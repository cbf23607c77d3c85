/*
 * A two-step popup that asks whether the player likes the game. A yes leads to a store review
 * link, and a no leads to a feedback form whose text is encrypted and posted to the server. Start
 * attaches every button listener, and ShowReview puts the buttons and panels back into the
 * question state so the popup can be reopened. The isReview flag is the state shared between
 * steps: the yes and no handlers set it, and the go button reads it to pick the store page or the
 * feedback panel.
 */
using UnityEngine;
using UnityEngine.UI;



//>>>>>>>>>>>리뷰 요청 팝업<<<<<<<<<<<<<<
public class ReviewPopup : MonoBehaviour
{
    public Text text;
    public Button yesButton;
    public Button noButton;
    public Button nextButton;
    public Button goReviewButton;

    public Button feedbackButton;
    public Button feedbackNextButton;

    public Button closeButton;

    public InputField feedbackInputField;

    public GameObject reviewPanel;
    public GameObject feedbackPanel;

    /// <summary>
    /// Starts true, so the go button opens the store page if it is somehow pressed before either
    /// answer.
    /// </summary>
    bool isReview = true;

    /// <summary>
    /// Unity runs Start once per object, so each listener is attached a single time even when
    /// ShowReview hides and shows the popup again.
    /// </summary>
    public void Start()
    {
        text.text = Local_UGUI_Text.language_ui_text["review_question"];

        yesButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            text.text = Local_UGUI_Text.language_ui_text["write_review"];

            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);

            goReviewButton.gameObject.SetActive(true);
            nextButton.gameObject.SetActive(true);
            isReview = true;
        });

        noButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            text.text = Local_UGUI_Text.language_ui_text["write_feedback"];

            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);

            // Both answers show the same two buttons; only the prompt text and isReview differ.
            goReviewButton.gameObject.SetActive(true);
            nextButton.gameObject.SetActive(true);

            isReview = false;
        });

        goReviewButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            if (isReview)
            {
                // Opens the Android market page for the app's package id, then hides the popup.
                Application.OpenURL("market://details?id=net.dorvimex.dorvimexpangpangbattle");
                this.gameObject.SetActive(false);
            } else
            {
                // The negative path swaps panels so the player can type feedback instead of
                // leaving.
                reviewPanel.gameObject.SetActive(false);
                feedbackPanel.gameObject.SetActive(true);
            }
        });

        nextButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            this.gameObject.SetActive(false);
        });

        feedbackButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            // The thank-you text appears on the review panel, and only the close button is left to
            // dismiss it.
            text.text = Local_UGUI_Text.language_ui_text["thank_you"];


            feedbackPanel.gameObject.SetActive(false);
            reviewPanel.gameObject.SetActive(true);

            closeButton.gameObject.SetActive(true);

            goReviewButton.gameObject.SetActive(false);
            nextButton.gameObject.SetActive(false);

            WWWForm feedbackMsg = new WWWForm();
            // Each field is encrypted with AES.AESEncrypt256 before the post to /review/log; no
            // result callback is passed, so the reply is not checked here.
            feedbackMsg.AddField("cmd", AES.AESEncrypt256("req_review_to_developer"));
            feedbackMsg.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
            // The input text is sent as typed, even when it is empty.
            feedbackMsg.AddField("message", AES.AESEncrypt256(feedbackInputField.text));
            StartCoroutine(WebManager.Instance.RequestWebServer("/review/log", feedbackMsg));
        });

        feedbackNextButton.onClick.AddListener(() =>
        {
          
            SoundManager.Instance.ButtonTouchSound();
            this.gameObject.SetActive(false);
        });


        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            this.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Shows the popup in its first state: the question with yes and no.
    /// </summary>
    public void ShowReview()
    {
        // Mirrors the hidden or shown state that the yes and no handlers change, so every reopen
        // starts at the question.
        text.text = Local_UGUI_Text.language_ui_text["review_question"];
        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        goReviewButton.gameObject.SetActive(false);
        nextButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        reviewPanel.SetActive(true);
        feedbackPanel.SetActive(false);
        gameObject.SetActive(true);
    }
}
