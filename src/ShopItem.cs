using UnityEngine;

/// <summary>
/// A coin or gem pack on sale; itemName is already localised.
/// </summary>
public class ShopItem
{
    public string itemId;
    public string itemType;
    public string itemName;
    public string payType;
    public int price;
    public int amount;
}
