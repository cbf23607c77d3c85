/*
 * Loads the language-dependent text and fonts and the character table from Resources into static
 * stores when the scene starts. The language is English, Korean or ChineseTraditional from the
 * system setting, with Korean for any other. Characters that have no card sprite under
 * CharacterCard/ are removed from the list, and the others get their sprite stored by id.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine.U2D;

public class LoadTextData : MonoBehaviour
{
	void Start()
	{
		string language;
		
		switch(Application.systemLanguage)
		{
			// english
			case SystemLanguage.English:
				language = Application.systemLanguage.ToString();
				break;
			// korean
			case SystemLanguage.Korean:
				language = Application.systemLanguage.ToString();
				break;
			// ChineseTraditional
			case SystemLanguage.ChineseTraditional:
				language = Application.systemLanguage.ToString();
				break;
			default:
				language = SystemLanguage.Korean.ToString();
				break;
		}

		PlayerPrefs.SetString("language", language);

		CharacterData characterData = Resources.Load<CharacterData>("CharacterData");

		for(int i = 0; i < characterData.data.Count; i++)
		{
			// Enum.Parse requires skill_type to match a SKILL_TYPE member name exactly, with
			// matching case, or it throws ArgumentException.
			CharacterInfoData.characterInfoDataList.Add(new Character(characterData.data[i].character_id,
																characterData.data[i].character_level,
																characterData.data[i].skill_id,
																characterData.data[i].skill_cnt,
																characterData.data[i].skill_continuous_time,
																characterData.data[i].skill_cooldown_time,
																(SKILL_TYPE)Enum.Parse(typeof(SKILL_TYPE), characterData.data[i].skill_type)));
		}

		// character_skill data
		StringBuilder stringBuilder = new StringBuilder("Language/");
		Language_Skill characterSkillData = Resources.Load<Language_Skill>(stringBuilder.Append(language).Append("/Language_Skill").ToString());
		CharacterInfoData.characterSkillDataDictionary = characterSkillData.data;

		// character_script data
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("Language/");
		Language_Character characterScriptData = Resources.Load<Language_Character>(stringBuilder.Append(language).Append("/Language_Character").ToString());
		CharacterScriptData.characterScriptDictionary = characterScriptData.data;

		// language data
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("Language/");
		Language_UI languageUIData = Resources.Load<Language_UI>(stringBuilder.Append(language).Append("/Language_UI").ToString());
		Local_UGUI_Text.language_ui_text = languageUIData.language;

		// dialogue data
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("Language/");
		Language_UI storyDialogueData = Resources.Load<Language_UI>(stringBuilder.Append(language).Append("/Dialogue").ToString());
		StoryDialogueData.storyDialogueDictionary = storyDialogueData.language;

		// font 설정
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("Fonts/");
		// An English system loads the Korean font, and every other language loads the font named
		// after the chosen language.
		if(Application.systemLanguage == SystemLanguage.English)
		{
			Local_UGUI_Text.language_ui_font = Resources.Load<Font>(stringBuilder.Append(SystemLanguage.Korean.ToString()).ToString());
		}else
		{
			Local_UGUI_Text.language_ui_font = Resources.Load<Font>(stringBuilder.Append(language).ToString()); 
		}
		
		// CharacterCard 이미지
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("CharacterCard/");
		Sprite sprite;

		// The loop runs backward so RemoveAt does not skip entries. The builder gets the id
		// appended and then removed again, so each pass starts from the CharacterCard/ prefix.
		for(int i = CharacterInfoData.characterInfoDataList.Count - 1; i >= 0; i--)
		{
			sprite = Resources.Load<Sprite>(stringBuilder.Append(CharacterInfoData.characterInfoDataList[i].CharacterID).ToString());
			stringBuilder.Replace(CharacterInfoData.characterInfoDataList[i].CharacterID, string.Empty);

			if(sprite == null)
			{
				Debug.Log(CharacterInfoData.characterInfoDataList[i].CharacterID);
				CharacterInfoData.characterInfoDataList.RemoveAt(i);
			}else
			{
				CharacterInfoData.characterCardSpriteDictionary.Add(CharacterInfoData.characterInfoDataList[i].CharacterID, sprite);
			}
		}
	}
}
