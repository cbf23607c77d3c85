/*
 * Runs the app's start-up sequence, from a loading bar to the scene change. Awake starts the
 * plugin session and trims the app version, and Start picks a screen-ratio preset and loads
 * localized resources and character tables into static stores. Start then asks the web server to
 * check the app version. A passing check signs in through Google Play Games, maps the social id to
 * a game user id, and fetches that user's data into UserData, ChestInfoData and ShopData before
 * loading the tutorial or lobby. Each web step keeps its own retry counter, and failures open
 * popups through introPopup_Manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using UnityEngine.U2D;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Facebook.Unity;

using IgaworksUnityAOS;

/// <summary>
/// Each server request here sends a form whose cmd and argument fields are each passed through
/// AES.AESEncrypt256, and its reply comes back to a named result method.
/// </summary>
public class IntroScene_Manager : MonoBehaviour
{
	[SerializeField] private Slider loadingSlider;
	[SerializeField] private Text loadingText;
	[SerializeField] private SpriteRenderer logoImage;

	[SerializeField] private IntroPopup_Manager introPopup_Manager;

	/// <summary>
	/// Holds the part of Application.version before the first underscore, so "1.2.0_test" is sent
	/// as "1.2.0", and a version with no underscore is sent whole.
	/// </summary>
	private string currentAppVersion = string.Empty;

	/// <summary>
	/// Goes up on every failed sign-in: failures one to five show the retry popup, and the sixth
	/// and later failures show the cancel popup.
	/// </summary>
	private int googleLoginCount = 0;
	/// <summary>
	/// Goes up on every mapping reply, whatever its result, so successes also count toward the
	/// limit of five retries.
	/// </summary>
	private int mappingIdCount = 0;
	/// <summary>
	/// Goes up only when the login data reply reports failure, and GetUserData stops sending once
	/// it reaches 5.
	/// </summary>
	private int loginDataCount = 0;
	/// <summary>
	/// Counts version-check requests actually sent, so at most five go out before the timeout popup
	/// takes over.
	/// </summary>
	private int checkVersionCount = 0;

	/// <summary>
	/// While this or GetUserDataIEnumerator is non-null, its request method will not start a second
	/// coroutine. Only the failure branches of the result methods set them back to null.
	/// </summary>
	private IEnumerator createUserIdIEnumerator;
	private IEnumerator GetUserDataIEnumerator;

	/// <summary>
	/// Unity calls this with true when the app goes to the background and false when it returns,
	/// and each case ends or restarts the plugin session.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			//Log가 Unity IDE에 출력됩니다.
			Debug.Log("go to Background");
			IgaworksUnityPluginAOS.Common.endSession();
		}else{
			Debug.Log("go to Foreground");
			IgaworksUnityPluginAOS.Common.startSession();
		}
	}

	private void Awake()
	{
		// SDK 초기화
		IgaworksUnityPluginAOS.InitPlugin();

		// Runs right after the plugin is initialized on the line above.
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("FirstAction");

		Debug.Log("Current Unity version is UNITY_5_3_OR_NEWER");
		string version = Application.version;
		Debug.Log("App Version = " + version);

		// Split gives a one-element array when there is no underscore, so index 0 always exists.
		string[] stringArray = version.Split('_');
		this.currentAppVersion = stringArray[0];

		// This code is sent later as payment_type in the login request made by GetUserData.
		WebManager.Instance.paymentTypeCode = 1;
		Debug.Log("PaymentTypeCode = " + WebManager.Instance.paymentTypeCode);

		// Four bar steps make each step worth 25%: Start sets steps 1 and 2, and a successful
		// version check sets steps 3 and 4.
		this.loadingSlider.maxValue = 4f;
		this.loadingSlider.value = 0f;
		this.loadingText.text = 0 + "%";
		
	}

	// Use this for initialization
	void Start ()
	{
		PlayerPrefs.SetString("bundleVersion", string.Empty);
		this.SettingRatio();
		
		this.loadingSlider.value = 1f;
		// The percentage is value / maxValue * 100, cut down to an int, so step 1 of 4 shows 25.
		int value = (int)((this.loadingSlider.value / this.loadingSlider.maxValue) * 100f);
		this.loadingText.text = value + " % ";

		// LoadGameData must finish before the login reply arrives, because SetUserData looks chest
		// and shop names up in the UI text dictionary that it fills.
		this.introPopup_Manager.LoadUserNameFilteringData();
		this.LoadGameData();

		this.loadingSlider.value = 2f;
		value = (int)((this.loadingSlider.value / this.loadingSlider.maxValue) * 100f);
		this.loadingText.text = value + " % ";

		this.CheckAppVersionToWeb();
	}

	/// <summary>
	/// Sends the trimmed app version and hands the reply to CheckAppVersionResult. Because the
	/// method is public, it can be called again to retry, and calls one to five send a request
	/// while the sixth shows InternetTimeOut.
	/// </summary>
	public void CheckAppVersionToWeb()
	{
		string sendURL = "/data/checkVersion";

		WWWForm data = new WWWForm();
		data.AddField("cmd", AES.AESEncrypt256("check_app_version"));
		data.AddField("version", AES.AESEncrypt256(this.currentAppVersion));
		
		if(this.checkVersionCount < 5)
		{
			StartCoroutine(WebManager.Instance.RequestWebServer(sendURL, data, this.CheckAppVersionResult));
			this.checkVersionCount++;
		}else
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.InternetTimeOut);
		}
	}

	/// <summary>
	/// A result code that matches none of the four branches changes nothing and opens no popup.
	/// </summary>
	private void CheckAppVersionResult(string wwwStr)
	{
		SerializeEventResult result = JsonUtility.FromJson<SerializeEventResult>(wwwStr);

		// No reply (the request failed): the retry popup sends the check again.
		if(result == null)
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.TryCheckVersion);
		}else if(result.resultCode == (int)CheckLoginResult.CheckLoginResult_Success)
		{
			this.loadingSlider.value = 3f;
			int value = (int)((this.loadingSlider.value / this.loadingSlider.maxValue) * 100f);
			this.loadingText.text = value + " % ";

			// Play Games is built with saved games enabled and made the active Social platform
			// before Authenticate, which reports back through AuthenticationProcess.
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
			PlayGamesPlatform.InitializeInstance(config);

			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate();

			Social.localUser.Authenticate(this.AuthenticationProcess);

			// The bar is set to 100% once the Authenticate call returns, without checking the
			// sign-in result.
			this.loadingSlider.value = 4f;
			value = (int)((this.loadingSlider.value / this.loadingSlider.maxValue) * 100f);
			this.loadingText.text = value + " % ";
		}else if(result.resultCode == (int)CheckLoginResult.CheckLoginResult_UpdateApp)
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.CheckUpdateApp);
		}else if(result.resultCode == (int)CheckLoginResult.CheckLoginResult_AppCheck)
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.AppCheck);
		}else if(result.resultCode == (int)CheckLoginResult.CheckLoginResult_ServerCheck)
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.ServerCheck);
		}
	}

	/// <summary>
	/// Scales the screen width to a height of 2960 using integer division and picks the preset
	/// closest to it. A 1080x1920 screen gives 1080*2960/1920 = 1665, which is index 2. On a tie
	/// the earlier preset wins because the test is strict.
	/// </summary>
	private void SettingRatio()
	{
		int[] ratio = new int[6]{1440, 1480, 1665, 1776, 1850, 2220};
		int screenRatio = Screen.width * 2960 / Screen.height;
		// 10000 acts as a sentinel that is larger than any possible difference, so the first
		// preset always sets closestIndex.
		int minDifference = 10000;
		int closestIndex = 0;

		for(int i = 0; i < ratio.Length; i++)
		{
			if(minDifference > Mathf.Abs(ratio[i] - screenRatio))
			{
				minDifference = Mathf.Abs(ratio[i] - screenRatio);
				closestIndex = i;
			}
		}

		// The index is cast straight to ScreenRatio, so that enum's members must stay in the same
		// order as the ratio array.
		GameData.screenRatio = (ScreenRatio)closestIndex;
	}

	/// <summary>
	/// Chooses the language name, saves it under "language", and loads the logo, character table,
	/// localized dictionaries, font and card sprites. Entries are added to static collections, so
	/// when an id is already in the sprite dictionary, Dictionary.Add throws ArgumentException.
	/// </summary>
	private void LoadGameData()
	{
		string language;
		
		// English, Korean and ChineseTraditional use the system language's enum name, and any
		// other language falls back to Korean.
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
		StringBuilder stringBuilder;
		
		// With language "Korean" the path becomes Logo/Korean/title_logo.
		stringBuilder = new StringBuilder("Logo/").Append(language).Append("/title_logo");

		Debug.Log(stringBuilder.ToString());
		this.logoImage.sprite = Resources.Load<Sprite>(stringBuilder.ToString());

		CharacterData characterData = Resources.Load<CharacterData>("CharacterData");

		for(int i = 0; i < characterData.data.Count; i++)
		{
			// The skill type string goes through GetEnumSkillTypeFromString, so unknown values
			// become PASSIVE instead of throwing.
			CharacterInfoData.characterInfoDataList.Add(new Character(characterData.data[i].character_id,
																characterData.data[i].character_level,
																characterData.data[i].skill_id,
																characterData.data[i].skill_cnt,
																characterData.data[i].skill_continuous_time,
																characterData.data[i].skill_cooldown_time,
																this.GetEnumSkillTypeFromString(characterData.data[i].skill_type)));
		}

		// character_skill data
		stringBuilder = new StringBuilder("Language/");
		Language_Skill characterSkillData = Resources.Load<Language_Skill>(stringBuilder.Append(language).Append("/Language_Skill").ToString());
		CharacterInfoData.characterSkillDataDictionary = characterSkillData.data;

		// character_script data
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("Language/");
		Language_Character characterScriptData = Resources.Load<Language_Character>(stringBuilder.Append(language).Append("/Language_Character").ToString());
		Debug.Log(characterScriptData.data["EnGoon"].description);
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
		// An English system loads the font from Fonts/Korean, and every other language uses
		// Fonts/<language>.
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

		// The loop runs backward so that RemoveAt(i) shifts only entries that were already
		// visited. Afterwards the character list holds only characters that have a card sprite.
		for(int i = CharacterInfoData.characterInfoDataList.Count - 1; i >= 0; i--)
		{
			// Appending the id gives "CharacterCard/<id>", and Replace then removes the id so the
			// builder holds only the prefix again for the next pass.
			Sprite sprite = Resources.Load<Sprite>(stringBuilder.Append(CharacterInfoData.characterInfoDataList[i].CharacterID).ToString());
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

	/// <summary>
	/// Loads one bundle from the documents folder, reads its assets, and calls Unload(false), which
	/// frees the bundle but keeps the loaded sprites alive.
	/// </summary>
	private void LoadCharacterData()
	{
		string path = Path.Combine("character", "character_data.data");
		path = AssetBundleDownloadManager.pathForDocumentsFile(path);

		AssetBundle loadedAssetBundle = AssetBundle.LoadFromFile(path);

		this.GetCharacterData(loadedAssetBundle);

		this.GetCharacterCardSprite(loadedAssetBundle);
		this.GetSkillSprite(loadedAssetBundle);
		
		loadedAssetBundle.Unload(false);
	}

	private void GetCharacterData(AssetBundle loadedAssetBundle)
	{
		CharacterData characterData = loadedAssetBundle.LoadAsset<CharacterData>("CharacterData");
	}

	/// <summary>
	/// The match is exact and case-sensitive: only "ATTACK" and "DEFEND" are recognised, anything
	/// else gives PASSIVE, and null throws NullReferenceException.
	/// </summary>
	private SKILL_TYPE GetEnumSkillTypeFromString(string skillTypeName)
	{
		if(skillTypeName.Equals("ATTACK"))
		{
			return SKILL_TYPE.ATTACK;
		}else if(skillTypeName.Equals("DEFEND"))
		{
			return SKILL_TYPE.DEFEND;
		}else
		{
			return SKILL_TYPE.PASSIVE;
		}
	}

	/// <summary>
	/// Atlas sprites come back with "(Clone)" in their names. That part is stripped so the
	/// dictionary key is the bare sprite name, and a name already present makes Add throw.
	/// </summary>
	private void GetCharacterCardSprite(AssetBundle loadedAssetBundle)
	{
		SpriteAtlas spriteAtlas = loadedAssetBundle.LoadAsset<SpriteAtlas>("CharacterCard SpriteAtlas");

		Sprite[] sprites = new Sprite[spriteAtlas.spriteCount];

		spriteAtlas.GetSprites(sprites);

		for(int i = 0; i < sprites.Length; i++)
		{
			Sprite sprite = sprites[i];

			string modifiedName = sprite.name;
			modifiedName = modifiedName.Replace("(Clone)", string.Empty);
			sprite.name = modifiedName;

			CharacterInfoData.characterCardSpriteDictionary.Add(modifiedName, sprite);
		}
	}

	/// <summary>
	/// Works the same way as the card atlas, but reads the "Skill SpriteAtlas" into
	/// skillSpriteDictionary.
	/// </summary>
	private void GetSkillSprite(AssetBundle loadedAssetBundle)
	{
		SpriteAtlas spriteAtlas = loadedAssetBundle.LoadAsset<SpriteAtlas>("Skill SpriteAtlas");

		Sprite[] sprites = new Sprite[spriteAtlas.spriteCount];

		spriteAtlas.GetSprites(sprites);

		for(int i = 0; i < sprites.Length; i++)
		{
			Sprite sprite = sprites[i];

			string modifiedName = sprite.name;
			modifiedName = modifiedName.Replace("(Clone)", string.Empty);
			sprite.name = modifiedName;

			CharacterInfoData.skillSpriteDictionary.Add(modifiedName, sprite);
		}
	}

	private void LoadLanguageData()
	{
		// The key LoadGameData writes the chosen language under.
		string language = PlayerPrefs.GetString("language");

		// An empty saved value falls back to the system language name, with no Korean default
		// here.
		if(language.Equals(string.Empty))
		{
			language = Application.systemLanguage.ToString();
		}

		string path = Path.Combine("language", "language");
		// For Korean this gives language/language.Korean, using the platform's path separator.
		path = path + "." + language;

		path = AssetBundleDownloadManager.pathForDocumentsFile(path);

		AssetBundle loadedAssetBundle = AssetBundle.LoadFromFile(path);

		this.GetLanguageSet(loadedAssetBundle);
		this.GetCharacterScriptData(loadedAssetBundle);
		this.GetCharacterSkillData(loadedAssetBundle);
		this.GetStoryDialogueData(loadedAssetBundle);
		
		loadedAssetBundle.Unload(false);
	}

	private void GetLanguageSet(AssetBundle loadedAssetBundle)
	{
	}

	private void GetCharacterScriptData(AssetBundle loadedAssetBundle)
	{
	}

	private void GetCharacterSkillData(AssetBundle loadedAssetBundle)
	{
	}

	private void GetStoryDialogueData(AssetBundle loadedAssetBundle)
	{
	}

	/// <summary>
	/// Loads one model prefab per entry in the current character list, using the character id as
	/// both asset name and dictionary key.
	/// </summary>
	private void LoadCharacterModel()
	{
		string path = Path.Combine("character", "character_model.data");
		path = AssetBundleDownloadManager.pathForDocumentsFile(path);

		AssetBundle loadedAssetBundle = AssetBundle.LoadFromFile(path);

		int characterNumber = CharacterInfoData.characterInfoDataList.Count;
		Character character;
		for(int i = 0; i < characterNumber; i++)
		{
			character = CharacterInfoData.characterInfoDataList[i];
			GameObject modelObject = loadedAssetBundle.LoadAsset<GameObject>(character.CharacterID);
			CharacterInfoData.characterModelDictionary.Add(character.CharacterID, modelObject);
		}

		loadedAssetBundle.Unload(false);
	}

	/// <summary>
	/// Compares the saved bundle version with the server's, downloads the bundles one at a time
	/// while moving the given slider, and then saves the server JSON as the new local version.
	/// </summary>
	IEnumerator BundleVersionCheck(Slider downloadSlider, Text downloadText)
	{
		string url = "http://192.168.0.233/cdn/asset_bundle_version.json";
		WWW www = new WWW(url);
		
		yield return www;

		AssetBundle_Info server_bundle_info = JsonUtility.FromJson<AssetBundle_Info>(www.text);
		
		Debug.Log("value = " + JsonUtility.ToJson(server_bundle_info));

		string localBundleVersion = this.LoadCurrentBundleVersion();

		Debug.Log("local ver = " + localBundleVersion);
		AssetBundle_Info local_bundle_info;
		// If no version file exists, the server info is copied and its version lowered by one, so
		// the versions differ and a download is forced.
		if(localBundleVersion.Equals(string.Empty))
		{
			local_bundle_info = JsonUtility.FromJson<AssetBundle_Info>(www.text);
			local_bundle_info.version--;
		}else
		{
			local_bundle_info = JsonUtility.FromJson<AssetBundle_Info>(localBundleVersion);
		}

		// If the server list is missing, the coroutine stops before any download or save.
		if(server_bundle_info.bundleList == null)
		{
			Debug.Log("리스트 비어있음!");
			yield break;
		}
		Debug.Log("local version: " + local_bundle_info.version + ", server version: " + server_bundle_info.version);

		if (local_bundle_info.version != server_bundle_info.version)
		{
			downloadSlider.maxValue = server_bundle_info.bundleList.Length;
			downloadSlider.value = 0;
			
			for (int i = 0; i < server_bundle_info.bundleList.Length; i++)
			{
				if (local_bundle_info.version != server_bundle_info.version)
				{
					yield return StartCoroutine(AssetBundleDownloadManager.AssetDownload(server_bundle_info.bundleList[i], downloadSlider, downloadText));
				}else
				{
					downloadSlider.value++;
				}
			}

			downloadSlider.value = server_bundle_info.bundleList.Length;
			local_bundle_info.version = server_bundle_info.version;

			this.SaveCurrentBundleVersion(JsonUtility.ToJson(server_bundle_info));
		}else
		{
			downloadSlider.value = 1;
		}
	}

	/// <summary>
	/// Writes the text to BundleVersion.dat under persistentDataPath, and LoadCurrentBundleVersion
	/// reads it back from the same path.
	/// </summary>
	private void SaveCurrentBundleVersion(string data)
	{
		StringBuilder stringBuilder = new StringBuilder().Append(Application.persistentDataPath).Append("/BundleVersion.dat");
		
		File.WriteAllText(stringBuilder.ToString(), data);
	}

	/// <summary>
	/// Returns an empty string when the file does not exist, which BundleVersionCheck treats as a
	/// first run.
	/// </summary>
	private string LoadCurrentBundleVersion()
	{
		StringBuilder stringBuilder = new StringBuilder().Append(Application.persistentDataPath).Append("/BundleVersion.dat");
		string path = stringBuilder.ToString();

		string data = string.Empty;
		
		if(File.Exists(path))
		{
			data = File.ReadAllText(path);
		}

		return data;
	}

	/// <summary>
	/// On success, sends the Social user id to the mapping endpoint. On failure, raises
	/// googleLoginCount and picks the retry or cancel popup.
	/// </summary>
	public void AuthenticationProcess(bool resultValue, string errorMessage)
	{
		Debug.Log("Social ID = " + Social.localUser.id);

		if(resultValue)
		{
			WWWForm data = new WWWForm();
			data.AddField("cmd", AES.AESEncrypt256("find_mapping_userid"));
			data.AddField("os_id", AES.AESEncrypt256(Social.localUser.id));
			StartCoroutine(WebManager.Instance.RequestWebServer("/account/mapping", data, this.GetMappingIdResultFromWeb));
		}else
		{
			Debug.Log(errorMessage);
			
			this.googleLoginCount++;

			if(this.googleLoginCount <= 5)
			{
				this.introPopup_Manager.IntroPopupEnable(PopupCode.TryGoogleLogin);
			}else
			{
				this.introPopup_Manager.IntroPopupEnable(PopupCode.CancelGoogleLogin);
			}
		}
	}

	/// <summary>
	/// A FailureMappingId result shows the banned popup, and a successful mapping stores the user
	/// id and goes straight to GetUserData.
	/// </summary>
	private void GetMappingIdResultFromWeb(string wwwStr)
	{
		SerializeUserIdResult userIdResult = JsonUtility.FromJson<SerializeUserIdResult>(wwwStr);
		this.mappingIdCount++;

		if(userIdResult.resultCode == (int)MappingIdResult.FailureMappingId)
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.BannedAccount);
		}else if(userIdResult.resultCode == (int)MappingIdResult.SuccessMappingId)
		{
			UserData.userInfo.UserID = userIdResult.userId;
			this.GetUserData();
		}else if(userIdResult.resultCode == (int)MappingIdResult.UnKnown)
		{
			if(this.mappingIdCount <= 5)
			{
				this.introPopup_Manager.IntroPopupEnable(PopupCode.TryMappingIDPopup);
			}else
			{
				this.introPopup_Manager.IntroPopupEnable(PopupCode.CancelMappingPopup);
			}
		}
	}

	/// <summary>
	/// Only one create request can run at a time. After a successful reply the guard stays set, so
	/// further calls do nothing.
	/// </summary>
	public void CreateUserId(string userName)
	{
		WWWForm data = new WWWForm();
		data.AddField("cmd", AES.AESEncrypt256("req_userid"));
		data.AddField("os_id", AES.AESEncrypt256(Social.localUser.id));		
		data.AddField("user_name", AES.AESEncrypt256(userName));

		if(this.createUserIdIEnumerator == null)
		{
			this.createUserIdIEnumerator = WebManager.Instance.RequestWebServer("/account/create", data, this.CreateUserIdResult);
			this.StartCoroutine(this.createUserIdIEnumerator);
		}
	}

	private void CreateUserIdResult(string wwwStr)
	{
		SerializeUserIdResult result = JsonUtility.FromJson<SerializeUserIdResult>(wwwStr);
		
		if(result.resultCode == (int)MappingIdResult.SuccessMappingId)
		{
			UserData.userInfo.UserID = result.userId;
			this.introPopup_Manager.IntroPopupEnable(PopupCode.CreateMappingIDPopup);
		}else if(result.resultCode == (int)MappingIdResult.UnKnown)
		{
			// A taken name clears the guard so that the player can submit another name.
			this.introPopup_Manager.IntroPopupEnable(PopupCode.SameNamePopup);
			this.createUserIdIEnumerator = null;
		}
	}

	/// <summary>
	/// Both the failure count and the in-flight guard must allow a request before a new one starts.
	/// </summary>
	public void GetUserData()
	{
		if(this.loginDataCount < 5)
		{
			WWWForm data = new WWWForm();
			data.AddField("cmd", AES.AESEncrypt256("login"));
			data.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
			data.AddField("payment_type", AES.AESEncrypt256(WebManager.Instance.paymentTypeCode.ToString()));

			if(this.GetUserDataIEnumerator == null)
			{
				this.GetUserDataIEnumerator = WebManager.Instance.RequestWebServer("/account/getData", data, this.SetUserData);
				this.StartCoroutine(this.GetUserDataIEnumerator);
			}
		}else
		{
			this.introPopup_Manager.IntroPopupEnable(PopupCode.GetDataTimeOut);
		}
	}

	/// <summary>
	/// Copies every list from the reply into static stores by appending, then changes scene. A
	/// FailureGetData result counts a failure and clears the guard so GetUserData can be called
	/// again.
	/// </summary>
	private void SetUserData(string wwwStr)
	{
		SerializeUserLoginData result = JsonUtility.FromJson<SerializeUserLoginData>(wwwStr);

		if(result.resultCode == (int)LoginGetUserData.SuccessGetData)
		{
			if(result.userinfo != null)
			{
				UserData.userInfo.UserName = result.userinfo.user_name;
				UserData.userInfo.MagnetPoint = result.userinfo.magpoint;
				UserData.userInfo.MapCount = result.userinfo.user_map;
				UserData.userInfo.GemCount = result.userinfo.user_gem;
				UserData.userInfo.CoinCount = result.userinfo.user_coin;
				UserData.userInfo.UserLevel = result.userinfo.user_level;
				UserData.userInfo.RevengePoint = result.userinfo.revenge_point;
				UserData.userInfo.RevengeTicket = result.userinfo.revenge_ticket;
				UserData.userInfo.CountryCode = result.userinfo.country_code;
				// A missing or empty facebook_id leaves any FacebookId already stored unchanged.
				if(!string.IsNullOrEmpty(result.userinfo.facebook_id))
				{
					UserData.userInfo.FacebookId = result.userinfo.facebook_id;
				}
			}

			int i = 0;
			int cardCount = result.cardlist.Count;
			SerializeUserCardData serializeUserCardData = null;

			for(i = 0; i < cardCount; i++)
			{
				serializeUserCardData = result.cardlist[i];
				UserData.userCharacterList.Add(new UserCharacter(serializeUserCardData.card_name,
															serializeUserCardData.card_count));
			}

			int chestCount = result.chestlist.Count;
			SerializeUserChestData serializeUserChestData = null;

			for(i = 0; i < chestCount; i++)
			{
				serializeUserChestData = result.chestlist[i];
				UserData.userGetChestBoxList.Add(new UserGetChestBox(serializeUserChestData.index,
																	serializeUserChestData.chestId,
																	serializeUserChestData.regTime,
																	serializeUserChestData.openTime));
			}

			int enterCardCount = result.entercardlist.Count;
			int enterIdx = 0;
			SerializeEnterCardData serializeEnterCardData = null;

			for(i = 0; i < enterCardCount; i++)
			{
				serializeEnterCardData = result.entercardlist[i];
				// The server's enterIndex starts at 1, so enterIndex 1 fills slot 0, and a value
				// outside the array throws IndexOutOfRangeException.
				enterIdx = serializeEnterCardData.enterIndex - 1;

				if(string.IsNullOrEmpty(serializeEnterCardData.cardName))
				{
					UserData.userEnterCharacterNameArray[enterIdx] = string.Empty;
				}else
				{
					UserData.userEnterCharacterNameArray[enterIdx] = serializeEnterCardData.cardName;
				}
			}

			int chestInfoCount = result.chestinfolist.Count;
			SerializeChestInfoData serializeChestInfoData = null;

			for(i = 0; i < chestInfoCount; i++)
			{
				serializeChestInfoData = result.chestinfolist[i];
				ChestInfo chestInfo = new ChestInfo();

				chestInfo.chestId = serializeChestInfoData.chestId;
				// chestName is a key into the UI text dictionary loaded by LoadGameData, and the
				// localized text is stored in its place.
				chestInfo.chestName = Local_UGUI_Text.language_ui_text[serializeChestInfoData.chestName];
				chestInfo.unlockTime = serializeChestInfoData.unlockTime;
				
				ChestInfoData.chestInfoList.Add(chestInfo);
			}

			int timeSaleItemDataCount = 0;
			int timeSaleDataCount = result.timesalelist.Count;
			SerializeTimeSaleData serializeTimeSaleData = null;
			SerializeTimeSaleItem serializeTimeSaleItem = null;
			TimeSale timeSale = null;
			TimeSaleItem timeSaleItem = null;
			
			for(i = 0; i < timeSaleDataCount; i++)
			{
				serializeTimeSaleData = result.timesalelist[i];

				timeSale = new TimeSale();
				timeSale.date = serializeTimeSaleData.date;
				
				timeSaleItemDataCount = serializeTimeSaleData.timesaleItemList.Count;
				for(int j = 0; j < timeSaleItemDataCount; j++)
				{
					serializeTimeSaleItem = serializeTimeSaleData.timesaleItemList[j];
					timeSaleItem = new TimeSaleItem();
					timeSaleItem.index = serializeTimeSaleItem.index;
					timeSaleItem.cardName = serializeTimeSaleItem.card_name;
					timeSaleItem.priceType = serializeTimeSaleItem.price_type;
					timeSaleItem.pricePerCount = serializeTimeSaleItem.price_per_count;
					timeSaleItem.price = serializeTimeSaleItem.price;

					timeSale.timesaleItemList.Add(timeSaleItem);
				}

				ShopData.timeSaleDataList.Add(timeSale);
			}
			// Sorting runs once, after all time-sale entries have been added.
			ShopData.SortTimeSaleData();

			int shopItemCount = result.shopitemlist.Count;
			SerializeShopItemListData serializeShopItemListData = null;
			
			for(i = 0; i < shopItemCount; i++)
			{
				serializeShopItemListData = result.shopitemlist[i];
				ShopItem shopItem = new ShopItem();

				shopItem.itemId = serializeShopItemListData.itemId;
				shopItem.itemType = serializeShopItemListData.itemType;
				shopItem.itemName = Local_UGUI_Text.language_ui_text[serializeShopItemListData.itemName];
				shopItem.payType = serializeShopItemListData.payType;
				shopItem.price = result.shopitemlist[i].price;
				shopItem.amount = serializeShopItemListData.amount;
				
				ShopData.shopItemDataList.Add(shopItem);
			}
			ShopData.SortShopItemData();

			int myCardItemCount = result.mycardItemList.Count;
			SerializeMyCardItemListData serializeMyCardItemListData = null;

			for(i = 0; i < myCardItemCount; i++)
			{
				serializeMyCardItemListData = result.mycardItemList[i];
				MyCardItem myCardItem = new MyCardItem();

				myCardItem.amount = serializeMyCardItemListData.amount;
				myCardItem.currency = serializeMyCardItemListData.currency;
				myCardItem.gemCount = serializeMyCardItemListData.gem_count;
				
				ShopData.myCardItemList.Add(myCardItem);
			}

			// PlayerPrefs.GetInt returns 0 when the key is missing, so the first login sets the
			// flag and goes to the tutorial, and later logins go to the lobby.
			if(PlayerPrefs.GetInt("Tutorial") == 0)
			{
				PlayerPrefs.SetInt("Tutorial", 1);
				GameSceneManager.Instance.ChangeScene("Tutorial");
			}else
			{
				GameSceneManager.Instance.ChangeScene("01_Lobby");
			}
		}else if(result.resultCode == (int)LoginGetUserData.FailureGetData)
		{
			this.loginDataCount++;
			this.introPopup_Manager.IntroPopupEnable(PopupCode.CancelGetData);
			this.GetUserDataIEnumerator = null;
		}
	}
}
