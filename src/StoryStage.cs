/*
 * Drives one story stage button. SetStage and UnLockEvent switch its images, background material
 * and count text between a locked and an unlocked look. Assigning StoryAction wires a click that
 * passes this stage's index and needMap. Start fills the level label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class StoryStage : MonoBehaviour
{
    [SerializeField] private Button storyButton;

    [SerializeField] private Image stateImage;
    [SerializeField] private Image focus;
    [SerializeField] private Image backGround;
    [SerializeField] private Image character;
    [SerializeField] private Sprite lockCharacter;
    [SerializeField] private Sprite unLockCharacter;
    [SerializeField] private Sprite mapSprite;

    [SerializeField] private Material LockMaterial;
        
    [SerializeField] private Text needCountText;
    [SerializeField] private Text needLevelText;



    [SerializeField] private int needLevel;
    [SerializeField] private int needMap;
    [SerializeField] private int storyIndex;

    [SerializeField] private Animator unLockAnim;

    private Action<int, int> storyAction;
    public int NeedLevel { get { return needLevel; } }
    public int StoryIndex { set { storyIndex = value; } }
    /// <summary>
    /// Each assignment adds another click listener, so assigning twice makes one click call the
    /// latest action twice.
    /// </summary>
    public Action<int,int> StoryAction { set 
        { 
            storyAction = value;
            SetStoryAction();
        }
    }

    private void Start() 
    {
        needLevelText.text = GetLevelText();
    }

    private void SetStoryAction()
    {
        storyButton.onClick.AddListener(() =>
        {
            // storyIndex and needMap are read at click time, so a later StoryIndex assignment
            // still applies.
            storyAction.Invoke(storyIndex,needMap);
        });
    }

    public void SetStage(bool isUnLock) 
    {
        if(isUnLock) { UnLockStage(); }
        else 
        {
            LockStage();
        }
    }

    public void UnLockEvent()
    {
        // A zero-length CrossFade jumps straight to the StageButton state before the unlocked look
        // is applied.
        unLockAnim.CrossFade("StageButton",0f);
        UnLockStage();
    }

    private void UnLockStage()
    {
        storyButton.enabled = true;
        focus.enabled = true;            
        stateImage.enabled = true;
        stateImage.sprite = mapSprite;
        needCountText.text = GetNeedCount();
        needCountText.enabled = true;
        backGround.material = null;
        character.sprite = unLockCharacter;
    }

    public void LockStage() 
    {
        // Disabling only the Button component blocks clicks while the stage stays visible.
        storyButton.enabled = false;
        focus.enabled = false;
        stateImage.enabled = false;
        needCountText.enabled = false;
        backGround.material = LockMaterial;
        character.sprite = lockCharacter;
    }

    private string GetNeedCount() 
    {
        // For needMap 3 this yields "x3".
        StringBuilder sb = new StringBuilder("x").Append(needMap.ToString());
        return sb.ToString();
    }

    private string GetLevelText() 
    {
        // The localized prefix is followed directly by needLevel, with no separator added.
        StringBuilder sb = new StringBuilder(Local_UGUI_Text.language_ui_text["character_level"]).Append(needLevel.ToString());
        return sb.ToString();
    }
}
