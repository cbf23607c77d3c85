/*
 * Declares serializable shapes for coupon result data and a popup that shows a received item's
 * sprite at double size. The popup shows either a small count label or a large description label.
 * Disabling the popup hides both labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SerializeCouponResult
{
    public int resultCode;
    public string itemType;
    public string resultData;
}

[Serializable]
public class SerializeGemCoupon
{
    public int resultCode;
    public int getGemCount;
    public int currentGemCount;
}

[Serializable]
public class SerializeCoinCoupon
{
    public int getCoinCount;
    public int currentCoinCount;
}

[Serializable]
public class SerializeCardCoupon
{
    public int chestId;
    public List<SerializeOpenResultCard> resultCardList;
    public List<SerializeUserCardData> currentCardCountList;
}

public class DiceGetPopup : MonoBehaviour
{
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Text getDesc;
    [SerializeField]
    private Text getDescBig;
    [SerializeField]
    private RectTransform imageRect;

    public void SetPopup(Sprite sprite, string addCount)
    {
        itemImage.sprite = sprite;
        itemImage.SetNativeSize();
        // Doubles imageRect's size. If imageRect is the image's own rect, SetNativeSize has just
        // reset it to the sprite's pixel size, so a 64x64 sprite shows at 128x128.
        imageRect.sizeDelta *= 2;
        getDesc.text = addCount;
        getDesc.enabled = true;
    }

    public void SetPopup(Sprite sprite)
    {
        itemImage.sprite = sprite;
        itemImage.SetNativeSize();
        imageRect.sizeDelta *= 2;
        getDesc.enabled = false;
        // The large label's text is not set here, so it shows whatever it already holds.
        getDescBig.enabled = true;
    }

    /// <summary>
    /// This overload pair relies on the reset here: the counted SetPopup never turns getDescBig
    /// off, so without it a large label left on from an earlier use would stay visible.
    /// </summary>
    void OnDisable()
    {
        getDesc.enabled = false;
        getDescBig.enabled = false;
    }
}
