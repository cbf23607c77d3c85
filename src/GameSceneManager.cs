/*
 * Shows a loading overlay with a random tutorial tip while Unity loads another scene. ChangeScene
 * starts the Change coroutine, unless a transition is already running. Change fills the tip image
 * and texts, waits one second, then starts the async load and hands it to LoadSceneProgress.
 * LoadSceneProgress updates the percent text and slider every frame until loading finishes, then
 * plays the open animation, clears and hides the overlay, and resets isChange.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class GameSceneManager : MonoBehaviour {
    static public GameSceneManager instance = null;
    public Animator secneChagneAni;
    public Slider slider_bar;
    public Text text;
    public Image tutorial_Image;
    public Text tutorialTitle_Text;
    public Text tutorialContent_Text;
    private bool isChange = false;
    [System.Serializable]
    public class TutorialContent
    {
        public bool isLocalImage = false;
        public string imageKey = null;
        public string titleKey = null;
        public string contextKey = null;
    }
    public List<TutorialContent> tutorialContextList = new List<TutorialContent>();

    public static GameSceneManager Instance
    {
        get {
            if (instance == null) {
                // On first access, the Canvas_Loading prefab is loaded from Resources and kept
                // across scene loads, and the component is then found in the scene.
                GameObject loadObj = Instantiate(Resources.Load("UI/Canvas_Loading")) as GameObject;
                DontDestroyOnLoad(loadObj);
                instance = FindObjectOfType(typeof(GameSceneManager)) as GameSceneManager;
            }
            return instance;
        }
    }

    public void ChangeScene(string name)
    {
        // This runs on every call, even when the request is ignored because a transition is in
        // progress.
        Resources.UnloadUnusedAssets();
        // While isChange is true, extra requests are dropped, not queued; only the end of
        // LoadSceneProgress clears the flag.
        if (!isChange)
        {
            isChange = true;
            StartCoroutine(Change(name));
        }
    }

    IEnumerator Change(string name)
    {
        text.text = "0%";
        slider_bar.value = 0f;
        secneChagneAni.gameObject.SetActive(true);

        // The integer Range excludes its maximum, so a count of 3 yields 0, 1 or 2; the list must
        // not be empty, since Range(0,0) returns 0.
        int tutorialIndex = UnityEngine.Random.Range(0, tutorialContextList.Count);
        StringBuilder tutorialPath = new StringBuilder("Tutorial/");

        // A local image path takes the saved language as a folder, e.g. language "en" and key
        // "tip1" give "Tutorial/en/tip1"; otherwise the path is "Tutorial/tip1".
        if (tutorialContextList[tutorialIndex].isLocalImage)
        {
            tutorial_Image.sprite = Resources.Load<Sprite>(tutorialPath.Append(PlayerPrefs.GetString("language")).Append("/").Append(tutorialContextList[tutorialIndex].imageKey).ToString());
        }
        else
        {
            tutorial_Image.sprite = Resources.Load<Sprite>(tutorialPath.Append(tutorialContextList[tutorialIndex].imageKey).ToString());
        }

        // Resizes the image rect to the sprite's pixel size, because tips can differ in size.
        tutorial_Image.SetNativeSize();

        // A null or empty key blanks the title instead of looking it up.
        if (!string.IsNullOrEmpty(tutorialContextList[tutorialIndex].titleKey))
        {
            tutorialTitle_Text.text = Local_UGUI_Text.language_ui_text[tutorialContextList[tutorialIndex].titleKey];
        }
        else
        {
            tutorialTitle_Text.text = string.Empty;
        }
        
        if (!string.IsNullOrEmpty(tutorialContextList[tutorialIndex].contextKey))
        {
            tutorialContent_Text.text = Local_UGUI_Text.language_ui_text[tutorialContextList[tutorialIndex].contextKey];
        }
        else
        {
            tutorialContent_Text.text = string.Empty;
        }

        // Keeps the overlay and tip on screen for at least one second before loading starts.
        yield return new WaitForSeconds(1);

        AsyncOperation operation = SceneManager.LoadSceneAsync(name);
        // Progress is tracked in a separate coroutine, so Change ends here.
        StartCoroutine(LoadSceneProgress(operation));
    }

    IEnumerator LoadSceneProgress(AsyncOperation operation)
    {
        // One wait object is reused for every frame instead of allocating a new one each loop.
        WaitForEndOfFrame wfef = new WaitForEndOfFrame();
        while (true)
        {
            yield return wfef;
            // Progress 0.456 gives 45.6, which Convert.ToInt32 rounds to "46%".
            text.text = string.Format("{0}%", System.Convert.ToInt32(operation.progress * 100));
            slider_bar.value = operation.progress;
            if (operation.progress >= 1.0f)
            {
                break;
            }

        }

        // A zero-length CrossFade jumps straight to the "Open" state, and the one-second wait lets
        // it play before the overlay is hidden.
        secneChagneAni.CrossFade("Open", 0f);
        yield return new WaitForSeconds(1);
        tutorial_Image.sprite = null;
        tutorialTitle_Text.text = string.Empty;
        tutorialContent_Text.text = string.Empty;
        secneChagneAni.gameObject.SetActive(false);

        // Clearing the flag lets the next ChangeScene call start a transition.
        isChange = false;
    }
}
