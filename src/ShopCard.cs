/*
 * A shop entry for one time-sale card. UISet fills in the card art, skill icon, name, level and
 * price from global character tables, then hooks the buy button to a shared CardBuyPopup that
 * receives this item and its sale date. TimeSaleResult holds the outcome of such a purchase: the
 * cost type, the balance, and the gained and resulting card counts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

//무료 - F : FREE
//보석 - G : GEM
//코인 - C : COIN

//결과 코드
//1 : 구매 성공
//2 : 오류
//3 : 클라이언트 요청 에러
//4 : 보석부족
public class TimeSaleResult
{
    public string costType;
    public int currentValue;        //보석, 코인 일 때 사용
    public int resultCode;

    public string cardName;
    public int getCardCount;        //획득 수
    public int currentCardCount;    //결과 수
}

public class ShopCard : MonoBehaviour {

    [SerializeField]
    private Image cardImage;

    [SerializeField]
    private Image skillIcon;

    [SerializeField]
    private Image priceIcon;

    [SerializeField]
    private Text cardNameText;

    [SerializeField]
    private Text cardPriceText;
    [SerializeField]
    private Text cardLevelText;
    
    [SerializeField]
    private Button buyButton;

    //팝업 
    private CardBuyPopup buyPopup;
    
    private string date;

    private TimeSaleItem item;

    private int requestCount = 0;

    //공통 UI 셋
    public void UISet(TimeSaleItem item, CardBuyPopup buyPopup, string date)
    {
        // item.cardName must be a key in both character dictionaries and a CharacterID in
        // characterInfoDataList; otherwise the lookups below throw.
        this.buyPopup = buyPopup;
        this.date = date;
        this.item = item;

        // The skill sprite path is "Skill/Image/" followed by the skill name looked up from the
        // card id.
        StringBuilder location = new StringBuilder("Skill/Image/").Append(CharacterInfoData.returnCharacterSkillName(item.cardName));

        //스킬 이미지 
        skillIcon.sprite = Resources.Load<Sprite>(location.ToString());
        //카드 캐릭터 이미지
        cardImage.sprite = CharacterInfoData.characterCardSpriteDictionary[item.cardName];
        //카드 이름
        cardNameText.text = CharacterScriptData.characterScriptDictionary[item.cardName].name;
        //카드 레벨
        int cardLevel = CharacterInfoData.characterInfoDataList.Find(delegate (Character card)
        {
            return card.CharacterID.Equals(item.cardName);
        }).CharacterLevel;

        // For example, a card level of 7 gives "Lv7".
        StringBuilder level = new StringBuilder("Lv").Append(cardLevel.ToString());
        cardLevelText.text = level.ToString();
        //가격
        cardPriceText.text = item.price.ToString();
        //가격 설정
        priceIcon.sprite = GetIcon();
        //구매버튼
        buyButton.onClick.AddListener(BuyPopup);
        //카드 캐릭터 활성화
        this.gameObject.SetActive(true);
    }

    private Sprite GetIcon()
    {
        string icon;
        // Only "G" gets the gem icon; every other priceType, including "C" and "F", falls through
        // to the coin icon.
        if(item.priceType.Equals("G"))
        {
            icon = "ic_gem";
        } else
        {
            icon = "ic_coin";
        }

        StringBuilder location = new StringBuilder("Shop/").Append(icon);

        return Resources.Load<Sprite>(location.ToString());
    }

    private void BuyPopup()
    {
        SoundManager.Instance.ButtonTouchSound();
        // The item and date are handed over before the popup is activated, so it has them when it
        // shows.
        buyPopup.BuyItem = item;
        buyPopup.Date = date;
        buyPopup.gameObject.SetActive(true);
    }
    
}
