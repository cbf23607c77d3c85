using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with one character's name, description and skill icon, opened from the deck editor.
/// </summary>
public class CharacterInfoPopup : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Image skillIcon;
    [SerializeField]
    private Button closeButton;

    private void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Fills the popup for the character and shows it.
    /// </summary>
    public void SetCharacterInfo(Character character)
    {
        CharacterText text = CharacterScriptData.characterScriptDictionary[character.CharacterID];
        nameText.text = text.name;
        descriptionText.text = text.description;
        skillIcon.sprite = Resources.Load<Sprite>(new StringBuilder("Skill/Image/").Append(character.SkillName).ToString());

        gameObject.SetActive(true);
    }
}
