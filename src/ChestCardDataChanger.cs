using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card slot of the reward popup: the card sprite, its level and how many copies were got.
/// </summary>
public class ChestCardDataChanger : MonoBehaviour
{
    [SerializeField]
    private Image cardImage;
    [SerializeField]
    private Text cardLevelText;
    [SerializeField]
    private Text cardCountText;

    public void SetCardObjectActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SettingCardData(string cardName, int characterLevel, int cardCount)
    {
        // Same source as CharacterCard: the preloaded sprite, else the Resources card sprite.
        Sprite sprite;
        if (!CharacterInfoData.characterCardSpriteDictionary.TryGetValue(cardName, out sprite))
        {
            sprite = Resources.Load<Sprite>(new StringBuilder("CharacterCard/").Append(cardName).ToString());
        }
        cardImage.sprite = sprite;

        cardLevelText.text = new StringBuilder("Lv").Append(characterLevel).ToString();
        cardCountText.text = new StringBuilder("x").Append(cardCount).ToString();
    }
}
