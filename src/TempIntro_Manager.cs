/*
 * Runs a login screen that collects a user id, a name, three server addresses with ports, and
 * stage and map values. Awake fills the inputs from PlayerPrefs, with default addresses and ports
 * where nothing was saved, and hooks up the start button. StartButtonEvent validates the fields,
 * rejects names found in the country name filters that Start loads, saves the settings, copies
 * them into UserData, MatchingManager, WebManager and NoteDownLoad, and posts a login request.
 * SetUserData fills user, card, chest, shop and time-sale data from the reply and changes scene,
 * optionally after NoteDownLoad.GetMapData finishes.
 */
using IgaworksUnityAOS;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TempIntro_Manager : MonoBehaviour
{
    public InputField idInput;
    public InputField nameInput;
    public InputField battleIpInput;
    public InputField battlePortInput;
    public InputField matchingIpInput;
    public InputField matchingPortInput;
    public InputField webIpInput;
    public InputField webPortInput;
    public InputField stageLevelInput;
    public InputField mapIdInput;

    public Button startButton;
    /// <summary>
    /// Shows the first failed check, the rejected-name message or the login progress.
    /// </summary>
    public Text noticeText;

    /// <summary>
    /// When true, the login reply is followed by NoteDownLoad.GetMapData, and the scene changes
    /// only when that finishes.
    /// </summary>
    public bool isMapDownLoad;

    public NoteDownLoad noteDownLoad;

    /// <summary>
    /// These fields mirror the inputs: Awake fills them from PlayerPrefs, and StartButtonEvent
    /// overwrites them from the inputs before saving.
    /// </summary>
    private string userId;
    private string userName;

    private string battleIP;
    private string battlePort;

    private string matchingIP;
    private string matchingPort;

    private string webIP;
    private string webPort;

    private int stageLevel;
    private int mapId;

    /// <summary>
    /// One NameFilter per country code, filled by LoadFilterData in countryCodeList order and
    /// searched in that order by CheckUserNameFilter.
    /// </summary>
    private List<NameFilter> nameFilterList = new List<NameFilter>();

    private List<string> countryCodeList = new List<string>();

    /// <summary>
    /// IGAWorks plugin sessionStart, sessionFinish in background
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background ends the plugin session; coming back to the foreground starts a
        // new one.
        if (pauseStatus){
            UnityEngine.Debug.Log("go to Background");
            IgaworksUnityPluginAOS.Common.endSession();
        }else{
            UnityEngine.Debug.Log("go to Foreground");
            IgaworksUnityPluginAOS.Common.startSession();
        }
    }

    void Awake()
    {
        IgaworksUnityPluginAOS.InitPlugin();

        // Keys must match those written in SaveData, including "StageLvel", or saved values are
        // not read back.
        userId = PlayerPrefs.GetString("ID");
        userName = PlayerPrefs.GetString("Name");

        battleIP = PlayerPrefs.GetString("BattleIP");
        battlePort = PlayerPrefs.GetString("BattlePort");

        matchingIP = PlayerPrefs.GetString("MatchingIP");
        matchingPort = PlayerPrefs.GetString("MatchingPort");

        webIP = PlayerPrefs.GetString("WebIP");
        webPort = PlayerPrefs.GetString("WebPort");

        stageLevel = PlayerPrefs.GetInt("StageLvel");
        mapId = PlayerPrefs.GetInt("MapId");

        // A stored value of length zero counts as unset: id and name stay blank, while the
        // addresses and ports get built-in defaults.
        idInput.text = userId.Length > 0 ? userId : string.Empty;
        nameInput.text = userName.Length > 0 ? userName : string.Empty;

        battleIpInput.text = battleIP.Length > 0 ? battleIP : "203.0.113.10";
        battlePortInput.text = battlePort.Length > 0 ? battlePort : "6090";

        matchingIpInput.text = matchingIP.Length > 0 ? matchingIP : "203.0.113.10";
        matchingPortInput.text = matchingPort.Length > 0 ? matchingPort : "6091";

        webIpInput.text = webIP.Length > 0 ? webIP : "203.0.113.10";
        webPortInput.text = webPort.Length > 0 ? webPort : "6092";

        // A saved 0 and no saved value both show "0".
        stageLevelInput.text = stageLevel != 0 ? stageLevel.ToString() : "0";
        mapIdInput.text = mapId != 0 ? mapId.ToString() : "0";


        startButton.onClick.AddListener(StartButtonEvent);
    }

    void Start()
    {
      
        // Loads the name filters that CheckUserNameFilter searches.
        LoadFilterData();

        //LocalNotication 
        LocalNotification.SendNotification(1, 5000, "Title", "Long message text with big icon", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon", null, "default");   
    }

    /// <summary>
    /// Appends six country codes, clears nameFilterList, then for each code loads the JSON text
    /// asset Intro/NameFilter_&lt;code&gt; from Resources, such as Intro/NameFilter_KR, parses its
    /// filterList and stores it with the code. Each load is timed and logged, and a summary of
    /// entry counts per code follows.
    /// </summary>
    private void LoadFilterData()
    {
        countryCodeList.Add("TW");
        countryCodeList.Add("KR");
        countryCodeList.Add("US");
        countryCodeList.Add("CN");
        countryCodeList.Add("HK");
        countryCodeList.Add("JP");

        StringBuilder sb = new StringBuilder();
        nameFilterList.RemoveRange(0, nameFilterList.Count);

        Stopwatch sw = new Stopwatch();
  
        for (int i = 0; i < countryCodeList.Count; i++)
        {
            // Reset then Start makes each logged time cover only the current code's load and
            // parse.
            sw.Reset();

            sw.Start();

            // The builder is reused, so it is emptied before each path is built.
            sb = sb.Remove(0, sb.Length);

            sb.Append("Intro/NameFilter_").Append(countryCodeList[i]);

            // If an asset for a code is missing, textAsset is null and reading textAsset.text throws,
            // which stops the rest of the load.
            TextAsset textAsset = Resources.Load<TextAsset>(sb.ToString());

  
            SerializeNameFilter serializeNameFilter =  JsonUtility.FromJson<SerializeNameFilter>(textAsset.text);

            NameFilter nameFilter = new NameFilter(countryCodeList[i], serializeNameFilter.filterList);

            nameFilterList.Add(nameFilter);

            sw.Stop();

            UnityEngine.Debug.Log("index = " + i + " / code = " + countryCodeList[i] + " / time = " + sw.ElapsedMilliseconds);
        }


        for (int i = 0; i < nameFilterList.Count; i++)
        {
            UnityEngine.Debug.Log((i+1) + " > " + nameFilterList[i].countryCode + " / " + nameFilterList[i].filterDataList.Count);
        }

    }

    /// <summary>
    /// Returns true if the name is found in any country's filter list, checking countries in load
    /// order and stopping at the first match; for example, a name only in the KR list logs false
    /// for TW, then true for KR, and stops. With no filters loaded the result is false.
    /// </summary>
    private bool CheckUserNameFilter(string value)
    {
        bool isNameFilter = false;

        Stopwatch sw = new Stopwatch();
        sw.Start();

        for (int i = 0; i < nameFilterList.Count; i++)
        {
            isNameFilter = nameFilterList[i].filterDataList.Contains(value);

            UnityEngine.Debug.Log("code = " + nameFilterList[i].countryCode + " / result = " + isNameFilter);

            if (isNameFilter)
                break;
        }

        sw.Stop();

        UnityEngine.Debug.Log("Find Time = " + sw.ElapsedMilliseconds);

        return isNameFilter;
    }

    /// <summary>
    /// 시작 버튼 이벤트
    /// </summary>
    private void StartButtonEvent()
    {
        // Every field is read before validating, so the checks and SaveData both see the current
        // input.
        userId = idInput.text;
        userName = nameInput.text;

        battleIP = battleIpInput.text;
        battlePort = battlePortInput.text;

        matchingIP = matchingIpInput.text;
        matchingPort = matchingPortInput.text;

        webIP = webIpInput.text;
        webPort = webPortInput.text;

        // Empty or non-numeric stage or map text is read as 0, the value a match resets them to.
        int.TryParse(stageLevelInput.text, out stageLevel);
        int.TryParse(mapIdInput.text, out mapId);

        // Each required field is checked in order and only the first empty one (or non-numeric port) is reported.
        if (userId.Length == 0)
        {
            noticeText.text = "ID 입력 안 됨!" ;
            return;
        }

        if (userName.Length == 0)
        {
            noticeText.text = "Name 입력 안 됨!";
            return;
        }

        if (battleIP.Length == 0)
        {
            noticeText.text = "Battle서버 IP 입력 안 됨!";
            return;
        }

        // The battle and matching ports must parse as int; the web port only needs to be non-empty
        // because it is used as text in the URL.
        if (!int.TryParse(battlePort, out _))
        {
            noticeText.text = "Battle서버 Port 입력 안 됨!";
            return;
        }

        if (matchingIP.Length == 0)
        {
            noticeText.text = "Matching서버 IP 입력 안 됨!";
            return;
        }

        if (!int.TryParse(matchingPort, out _))
        {
            noticeText.text = "Matching서버 Port 입력 안 됨!";
            return;
        }

        if (webIP.Length == 0)
        {
            noticeText.text = "Web서버 IP 입력 안 됨!";
            return;
        }

        if (webPort.Length == 0)
        {
            noticeText.text = "Web서버 Port 입력 안 됨!";
            return;
        }

        // A filtered name blocks login; otherwise the settings are saved before the request is
        // sent, so they persist even if the login fails.
        if (!CheckUserNameFilter(userName))
        {
            SaveData();

            UserData.userInfo.UserID = userId;
            UserData.userInfo.UserClan = userId;
            UserData.userInfo.UserName = userName;
            // MagnetPoint starts at 0 and is replaced by the server value when the reply carries
            // user info.
            UserData.userInfo.MagnetPoint = 0;

            MatchingManager.BATTLE_SERVER_IP = battleIP;
            // Both ports were checked to be numeric above, so int.Parse does not throw here.
            MatchingManager.BATTLE_SERVER_PORT = int.Parse(battlePort);

            MatchingManager.MATCHING_SERVER_IP = matchingIP;
            MatchingManager.MATCHING_SERVER_PORT = int.Parse(matchingPort);

            WebManager.Instance.webIP = webIP;
            WebManager.Instance.webPort = webPort;
            WebManager.Instance.webServerURL = "http://" + webIP + ":" + webPort;

            NoteDownLoad.stage_level = stageLevel;
            NoteDownLoad.map_id = mapId;

            startButton.interactable = false;
            GetUserData(userId);

            noticeText.text = "서버로부터 정보를 받는 중!";
        }
        else
        {
            noticeText.text = "사용할 수 없는 닉네임";
        }
    }

    /// <summary>
    /// 서버로부터 유저 정보 받아오기
    /// </summary>
    /// <param name="userId"></param>
    private void GetUserData(string userId)
    {
        // Payment type code 1 is stored on WebManager and also sent with the form.
        WebManager.Instance.paymentTypeCode = 1;

        WWWForm form = new WWWForm();
        // Every form value, the command name included, passes through AES.AESEncrypt256 before
        // being added.
        form.AddField("cmd", AES.AESEncrypt256("login"));
        form.AddField("user_id", AES.AESEncrypt256(userId));
        form.AddField("payment_type", AES.AESEncrypt256(WebManager.Instance.paymentTypeCode.ToString()));

        // The coroutine runs on this component and hands the reply text to SetUserData when the
        // request ends.
        StartCoroutine(WebManager.Instance.RequestWebServer("/account/getData", form, SetUserData));
    }

    private void SetUserData(string wwwStr)
    {
        // Start stays off until the answer so only one login is sent; a failed request gives it back.
        startButton.interactable = wwwStr == null;
        // Parsed with JsonUtility, so the reply's field names must match the serialized ones such
        // as userinfo, cardlist and chestlist.
        SerializeUserLoginData serializeUserData = JsonUtility.FromJson<SerializeUserLoginData>(wwwStr);

        if (serializeUserData.userinfo != null)
        {
            UserData.userInfo.UserName = serializeUserData.userinfo.user_name;
            UserData.userInfo.MagnetPoint = serializeUserData.userinfo.magpoint;
            UserData.userInfo.MapCount = serializeUserData.userinfo.user_map;
            UserData.userInfo.GemCount = serializeUserData.userinfo.user_gem;
            UserData.userInfo.CoinCount = serializeUserData.userinfo.user_coin;
            UserData.userInfo.UserLevel = serializeUserData.userinfo.user_level;
            UserData.userInfo.RevengePoint = serializeUserData.userinfo.revenge_point;
            UserData.userInfo.RevengeTicket = serializeUserData.userinfo.revenge_ticket;
            UserData.userInfo.CountryCode = serializeUserData.userinfo.country_code;

            // An empty or missing facebook_id leaves the stored FacebookId as it was.
            if(!string.IsNullOrEmpty(serializeUserData.userinfo.facebook_id))
            {
                UserData.userInfo.FacebookId = serializeUserData.userinfo.facebook_id;
            }
        }

        // The loops below append to the static stores in UserData, ChestInfoData and ShopData.
        int i = 0;
        int cnt = serializeUserData.cardlist.Count;

        SerializeUserCardData cardData = null;
        for (i = 0; i < cnt; i++)
        {
            cardData = serializeUserData.cardlist[i];
            UserData.userCharacterList.Add(new UserCharacter(cardData.card_name, cardData.card_count));
        }

        cnt = serializeUserData.chestlist.Count;
        SerializeUserChestData chestData = null;
        for (i = 0; i < cnt; i++)
        {
            chestData = serializeUserData.chestlist[i];
            UserData.userGetChestBoxList.Add(new UserGetChestBox(chestData.index, chestData.chestId, chestData.regTime, chestData.openTime));
        }

        cnt = serializeUserData.chestinfolist.Count;
        SerializeChestInfoData chestInfoData = null;
        for (i = 0; i < cnt; i++)
        {
            chestInfoData = serializeUserData.chestinfolist[i];
            ChestInfo chest = new ChestInfo();
            chest.chestId = chestInfoData.chestId;
            // Chest and shop item names from the server are keys into
            // Local_UGUI_Text.language_ui_text, which supplies the displayed text.
            chest.chestName = Local_UGUI_Text.language_ui_text[chestInfoData.chestName];
            chest.unlockTime = chestInfoData.unlockTime;

            ChestInfoData.chestInfoList.Add(chest);
        }

        cnt = serializeUserData.entercardlist.Count;
        SerializeEnterCardData enterCardData = null;

        int index = 0;

        for (i = 0; i < cnt; i++)
        {
            enterCardData = serializeUserData.entercardlist[i];

            // enterIndex is 1-based: index 1 goes to array slot 0, and an index outside the
            // array's range throws.
            index = enterCardData.enterIndex - 1;
            // Null and empty names are both stored as string.Empty, so an empty slot always reads
            // the same way.
            if (string.IsNullOrEmpty(enterCardData.cardName))
            {
                UserData.userEnterCharacterNameArray[index] = string.Empty;
            }
            else
            {
                UserData.userEnterCharacterNameArray[index] = enterCardData.cardName;
            }
        }

        int j = 0;
        int timesaleItemCnt = 0;

        cnt = serializeUserData.timesalelist.Count;
        SerializeTimeSaleData timesaleData = null;
        SerializeTimeSaleItem timesaleItemListData = null;

        TimeSale timeSale = null;
        TimeSaleItem timeItem = null;
        for (i = 0; i < cnt; i++)
        {
            timesaleData = serializeUserData.timesalelist[i];
            // Each time sale holds its date and its items; the whole sale list is sorted once
            // after all sales are added.
            timeSale = new TimeSale();
            timeSale.date = timesaleData.date;

            timesaleItemCnt = timesaleData.timesaleItemList.Count;

            for (j = 0; j < timesaleItemCnt; j++)
            {
                timesaleItemListData = timesaleData.timesaleItemList[j];

                timeItem = new TimeSaleItem();

                timeItem.index = timesaleItemListData.index;
                timeItem.cardName = timesaleItemListData.card_name;
                timeItem.priceType = timesaleItemListData.price_type;
                timeItem.pricePerCount = timesaleItemListData.price_per_count;
                timeItem.price = timesaleItemListData.price;

                timeSale.timesaleItemList.Add(timeItem);
            }

            ShopData.timeSaleDataList.Add(timeSale);
        }
        ShopData.SortTimeSaleData();

        cnt = serializeUserData.shopitemlist.Count;
        SerializeShopItemListData shopItemListData = null;
        for (i = 0; i < cnt; i++)
        {
            shopItemListData = serializeUserData.shopitemlist[i];
            ShopItem shopItem = new ShopItem();

            shopItem.itemId = shopItemListData.itemId;
            shopItem.itemType = shopItemListData.itemType;
            shopItem.itemName = Local_UGUI_Text.language_ui_text[shopItemListData.itemName];
            shopItem.payType = shopItemListData.payType;
            shopItem.price = shopItemListData.price;
            shopItem.amount = shopItemListData.amount;

            ShopData.shopItemDataList.Add(shopItem);
        }
        ShopData.SortShopItemData();

        cnt = serializeUserData.mycardItemList.Count;
        SerializeMyCardItemListData myCardItemListData = null;
        for (i = 0; i < cnt; i++)
        {
            myCardItemListData = serializeUserData.mycardItemList[i];

            MyCardItem myCardItem = new MyCardItem();
            myCardItem.amount = myCardItemListData.amount;
            myCardItem.currency = myCardItemListData.currency;
            myCardItem.gemCount = myCardItemListData.gem_count;

            ShopData.myCardItemList.Add(myCardItem);
        }

		// With the map download on, GetMapData runs first and calls ChangeScene when it is done;
		// otherwise the same scene choice is made at once.
		if (isMapDownLoad)
		{
			StartCoroutine(noteDownLoad.GetMapData(ChangeScene));
		}
		else
		{
			// A Tutorial flag of 0 means the tutorial has not been shown; it is set to 1 before
			// loading Tutorial, so later logins go to 01_Lobby.
			if (PlayerPrefs.GetInt("Tutorial") == 0)
			{
				PlayerPrefs.SetInt("Tutorial", 1);
				GameSceneManager.Instance.ChangeScene("Tutorial");
			}
			else
			{
				GameSceneManager.Instance.ChangeScene("01_Lobby");
			}
		}
	}

	/// <summary>
	/// Callback passed to GetMapData; it picks Tutorial or 01_Lobby by the same Tutorial flag rule.
	/// </summary>
	private void ChangeScene(string data)
	{
		if (PlayerPrefs.GetInt("Tutorial") == 0)
		{
			PlayerPrefs.SetInt("Tutorial", 1);
			GameSceneManager.Instance.ChangeScene("Tutorial");
		}
		else
		{
			GameSceneManager.Instance.ChangeScene("01_Lobby");
		}
	}

    /// <summary>
    /// 유저 정보 저장
    /// </summary>
    private void SaveData()
    {
        // These are the keys Awake reads back; PlayerPrefs.Save writes them to storage right away.
        PlayerPrefs.SetString("ID", userId);
        PlayerPrefs.SetString("Name", userName);
        PlayerPrefs.SetString("BattleIP", battleIP);
        PlayerPrefs.SetString("BattlePort", battlePort);
        PlayerPrefs.SetString("MatchingIP", matchingIP);
        PlayerPrefs.SetString("MatchingPort", matchingPort);
        PlayerPrefs.SetString("WebIP", webIP);
        PlayerPrefs.SetString("WebPort", webPort);
        PlayerPrefs.SetInt("StageLvel", stageLevel);
        PlayerPrefs.SetInt("MapId", mapId);
        PlayerPrefs.Save();
    }

    void OnApplicationQuit()
    {
        // Settings are saved on quit too, from the values Awake or StartButtonEvent last put in
        // the fields.
        SaveData();
    }
}
