/*
 * Fills a level-change panel when it starts. It plays a sound, shows the user's level and magnet
 * points, and loads a language-specific title sprite. On a level up it also clones a card image
 * template once for each character whose CharacterLevel equals the user's level, and adds the
 * copies under the card list.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Up : MonoBehaviour
{
    public bool isLelveUp;
    public Text level_top;
    public Text magPoint;
    public Text level_story;
    public Text level_card;
    public Image cardImage;
    public Image imageText;
    public GameObject cardListObject;
    public AudioClip sound;

    private void Start()
    {
        
        SoundManager.Instance.EffectSound(sound);
       

        level_top.text = UserData.userInfo.UserLevel.ToString();
        // For level 7 this builds "Lv7 ", which both the story and card labels share.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("Lv");
        builder.Append(UserData.userInfo.UserLevel).Append(" ");
        magPoint.text = UserData.userInfo.MagnetPoint.ToString();
        level_story.text = builder.ToString();
        level_card.text = builder.ToString();

        System.Text.StringBuilder textSpriteResource = new System.Text.StringBuilder("Language/");

        if (isLelveUp)
        {
            // The path becomes Language/<saved language>/tx_levelup; the down branch uses
            // tx_leveldown.
            imageText.sprite = Resources.Load<Sprite>(textSpriteResource.Append(PlayerPrefs.GetString("language")).Append("/tx_levelup").ToString());
            for (int i = 0; i < CharacterInfoData.characterInfoDataList.Count; i++)
            {
                if (CharacterInfoData.characterInfoDataList[i].CharacterLevel == UserData.userInfo.UserLevel)
                {
                    Debug.Log(CharacterInfoData.characterInfoDataList[i].SkillName);
                    // The template is cloned, so cardImage keeps its own layout; each copy is
                    // activated explicitly.
                    GameObject obj = Instantiate(cardImage.gameObject);
                    obj.GetComponent<Image>().sprite = CharacterInfoData.characterCardSpriteDictionary[CharacterInfoData.characterInfoDataList[i].CharacterID];
                    obj.transform.SetParent(cardListObject.transform);
                    obj.SetActive(true);
                    // SetParent keeps the world transform by default, which can alter the local
                    // scale, so the scale is reset to 1.
                    obj.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
        else
        {
            imageText.sprite = Resources.Load<Sprite>(textSpriteResource.Append(PlayerPrefs.GetString("language")).Append("/tx_leveldown").ToString());
        }
    }
}
