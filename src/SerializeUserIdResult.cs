/*
 * Describes the JSON replies from the account endpoints, which JsonUtility.FromJson fills by
 * matching public field names to JSON keys. For that reason these field names must match the
 * server's keys exactly. [Serializable] is what lets JsonUtility fill the nested classes and
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// Class에 구체적인 속성을 추가해 주는 Attribute
[Serializable]
public class SerializeUserIdResult
{
	/// <summary>
	/// Compared against MappingIdResult values to tell success, failure and unknown replies apart.
	/// </summary>
	public int resultCode;
	public string userId;
}

[Serializable]
public class SerializeUserLoginData
{
	/// <summary>
	/// Compared against LoginGetUserData values, and only a success reply has its lists read.
	/// </summary>
	public int resultCode;
	public SerializeUserDefaultData userinfo;
	public List<SerializeUserCardData> cardlist;
	public List<SerializeUserChestData> chestlist;
	public List<SerializeEnterCardData> entercardlist;
	public List<SerializeChestInfoData> chestinfolist;
	public List<SerializeTimeSaleData> timesalelist;
	public List<SerializeShopItemListData> shopitemlist;
	public List<SerializeMyCardItemListData> mycardItemList;
}

[Serializable]
public class SerializeUserDefaultData
{
	public string os_type;
	public string os_id;
	public string device_id;
	public string user_name;
	public int magpoint;
	public int user_map;
	public int user_gem;
	public int user_coin;
	public string country_code;
	public string fcm_token;
	public string user_type;
	public string reg_time;
	public int user_level;
	public int revenge_point;
	public int revenge_ticket;
	public string facebook_id;
}

[Serializable]
public class SerializeUserCardData
{
	public string card_name;
	public int card_count;
}

[Serializable]
public class SerializeUserChestData
{
	public int index;
	public int chestId;
	public string regTime;
	public string openTime;
}

[Serializable]
public class SerializeEnterCardData
{
	/// <summary>
	/// Starts at 1, and the reader subtracts one to index the entry slots.
	/// </summary>
	public int enterIndex;
	public string cardName;
}

[Serializable]
public class SerializeChestInfoData
{
	public int chestId;
	/// <summary>
	/// A lookup key into the localized UI text rather than display text.
	/// </summary>
	public string chestName;
	public int getCard;
	public int unlockTime;
}

[Serializable]
public class SerializeTimeSaleData
{
	public string date;		// 만료시간
	public List<SerializeTimeSaleItem> timesaleItemList;
}

[Serializable]
public class SerializeTimeSaleItem
{
	public int index;
	public string card_name;
	public string price_type;
	public int price_per_count;
	public int price;
}

[Serializable]
public class SerializeShopItemListData
{
	public string itemId;
	public string itemType;
	/// <summary>
	/// A key that the reader swaps for the localized name.
	/// </summary>
	public string itemName;
	public string payType;
	public int price;
	public int amount;
}

[Serializable]
public class SerializeMyCardItemListData
{
	/// <summary>
	/// These three values are strings and are copied into MyCardItem unchanged.
	/// </summary>
	public string amount;
	public string currency;
	public string gem_count;
}
