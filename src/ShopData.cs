/*
 * Static lists that hold the shop data for the running session: time sales, regular shop items and
 * paid purchase items. Helpers clear the time-sale list and sort the lists in place. TimeSale
 * groups TimeSaleItem entries under one date string, and MyCardItem keeps its amount, currency and
 * gem count as strings.
 */
using System.Collections.Generic;

public static class ShopData {
    //보여질 데이터 리스트
    public static List<TimeSale> timeSaleDataList = new List<TimeSale>();
    public static List<ShopItem> shopItemDataList = new List<ShopItem>();
    //인앱 결재 목록
    public static List<MyCardItem> myCardItemList = new List<MyCardItem>();

    public static void ResetTimeSaleDataList()
    {
        timeSaleDataList.Clear();
    }

    public static void SortTimeSaleData()
    {
        timeSaleDataList.Sort(SortTimeSaleListFunc);
    }

    private static int SortTimeSaleListFunc(TimeSale timeSale1, TimeSale timeSale2)
    {
        // Dates are compared as strings, so the order is lexical; it is chronological only when
        // every date uses the same fixed-width, largest-unit-first format.
        return timeSale1.date.CompareTo(timeSale2.date);
    }

    public static void SortShopItemData()
    {
        shopItemDataList.Sort(SortShopItemListFunc);
    }

    private static int SortShopItemListFunc(ShopItem shopItem1, ShopItem shopItem2)
    {
        // Sorts by itemId in ascending order.
        return shopItem1.itemId.CompareTo(shopItem2.itemId);
    }
}

public class TimeSale
{
    public string date;
    public List<TimeSaleItem> timesaleItemList;

    /// <summary>
    /// Starts with an empty date and list, so neither is ever null on a new instance.
    /// </summary>
    public TimeSale()
    {
        date = string.Empty;
        timesaleItemList = new List<TimeSaleItem>();
    }
}

public class TimeSaleItem
{
    public int index;
    public string cardName;
    public string priceType;
    public int pricePerCount;
    public int price;

    public TimeSaleItem()
    {
        index = 0;
        cardName = string.Empty;
        priceType = string.Empty;
        pricePerCount = 0;
        price = 0;
    }

    public TimeSaleItem(int index, string name, string type, int perCount, int price)
    {
        this.index = index;
        this.cardName = name;
        this.priceType = type;
        this.pricePerCount = perCount;
        this.price = price;
    }
}

public class MyCardItem
{
    public string amount;
    public string currency;
    public string gemCount;
}
