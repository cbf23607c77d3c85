/*
 * Shows a reward parsed from a JSON result string. SetRewardPopup resets state and parses
 * RewardData, then branches on itemType. For cards it fills card slots and updates
 * CharacterSelectManager counts; for a map it shows the count received and updates the user's map
 * count and the lobby text. It then shows the panel, and RewardAnim reveals each card slot or the
 * item image one second apart before hiding the panel 0.25 s later. Any other itemType shows only
 * the panel and item image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class RewardCardData
{
    public string cardName;
    public int getCardCount;
    public int currentCardCount;
}

//맵 조각을 받음
[System.Serializable]
public class RewardMapData
{
    public int getMapCount;         //받은 숫자
    public int currentMapCount;     //보유 숫자
}

//카드를 받음
public class RewardCards
{
    public List<RewardCardData> cardList;
}

public class RewardPopup : MonoBehaviour {

    [SerializeField]
    private GameObject rewardPopupObj;

    [SerializeField]
    private ChestCardDataChanger[] cards;         //카드를 받으면 켜줌

    [SerializeField]
    private Image itemImage;                    //맵을 받으면 이미지 켜줌
    [SerializeField]
    private Text itemText;                           //맵을 받으면 개수 표시
    

    //받은 보상 파싱
    private RewardData rewardData;

    //optionData에 따라 변경
    private RewardCards rewardCards;
    private RewardMapData rewardMap;

    /// <summary>
    /// A single cached wait is reused for every one-second reveal step.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(1f);      //효과 

	// Use this for initialization
	void Start () {
        Init();
	}

    //팝업 열기 전에 초기화
    private void Init()
    {
        
        // Hides every slot and clears all parse results, so RewardAnim's check on rewardCards
        // reflects only the current reward.
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].SetCardObjectActive(false);
        }

        //비활성화 해주는 코드
        itemImage.gameObject.SetActive(false);

        rewardData = null;
        rewardCards = null;
        rewardMap = null;
    }

    public void SetRewardPopup(string result)
    {
        

        Debug.Log("광고 보상 팝업 : " + result);

        Init();
        rewardData = JsonUtility.FromJson<RewardData>(result);

        // An unmatched itemType leaves rewardCards null, so RewardAnim takes the item image
        // branch.
        switch (rewardData.itemType)
        {
            case "enterCard":
                CardReward();
                break;
            case "map":
                MapReward();
                break;
        }

        rewardPopupObj.SetActive(true);
        StartCoroutine(RewardAnim());
    }

    //카드를 받아온다
    private void CardReward()
    {
        // resultData is itself a JSON string and is parsed a second time. Card i fills slot i, so
        // cardList must not be longer than cards.
        rewardCards = JsonUtility.FromJson<RewardCards>(rewardData.resultData);
        
        for (int i = 0; i < rewardCards.cardList.Count; i++)
        {
            string cardName = rewardCards.cardList[i].cardName;
            int _cardCount = rewardCards.cardList[i].getCardCount;
            int _currentCount = rewardCards.cardList[i].currentCardCount;

            // Find returns null when no local character has this ID; such a card is shown at level 0.
            Character _card = CharacterInfoData.characterInfoDataList.Find(delegate (Character card)
            {
                return card.CharacterID.Equals(cardName);
            });

            // The slot shows the local level and the number of cards just received.
            cards[i].SettingCardData(cardName, _card == null ? 0 : _card.CharacterLevel, _cardCount);
           

            // currentCardCount is the total owned after the reward, not the amount added.
            CharacterSelectManager.Instance.SetCard(cardName, _currentCount);
        }

    }

    //맵을 받아온다
    private void MapReward()
    {
        rewardMap = JsonUtility.FromJson<RewardMapData>(rewardData.resultData);

        itemText.text = rewardMap.getMapCount.ToString();
        // The stored map count is replaced by the received total rather than increased. For
        // example, getMapCount 2 and currentMapCount 7 display "2" and store 7.
        UserData.userInfo.MapCount = rewardMap.currentMapCount;

        LobbyUI_Manager.Instance.RenewalText();
    }

    private IEnumerator RewardAnim()
    {
        // With three cards, slots appear at 0 s, 1 s and 2 s and the panel hides at 3.25 s. With
        // the item image, the panel hides at 1.25 s.
        if(rewardCards != null)
        {
            for (int i = 0; i < rewardCards.cardList.Count; i++)
            {
                cards[i].gameObject.SetActive(true);

                yield return wait;
            }
        }
        else
        {
            itemImage.gameObject.SetActive(true);

            yield return wait;
        }

        yield return new WaitForSeconds(0.25f);
        rewardPopupObj.SetActive(false);
    }
}
