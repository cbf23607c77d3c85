using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deck editor: one card per character in the list, the three deck slots with their model
/// previews, selection, 'attend' and drag-and-drop of an owned card into a slot, and the card
/// counts after purchases and rewards.
/// </summary>
public class CharacterSelectManager : MonoBehaviour
{
    public static CharacterSelectManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CharacterSelectManager)) as CharacterSelectManager;
            }

            return instance;
        }
    }
    static CharacterSelectManager instance = null;

    [SerializeField]
    private CharacterCard cardTemplate;             // 목록 카드 원본
    [SerializeField]
    private Transform cardContent;                  // 목록 카드 부모
    [SerializeField]
    private CharacterCardSlot[] deckSlots;          // 덱 슬롯 3개 (tag "Slot")
    [SerializeField]
    private CharacterCard[] deckCards;              // 슬롯에 보이는 카드 (tag "Card"), deckSlots와 같은 순서
    [SerializeField]
    private SettingCharacterModel characterModel;   // 슬롯별 모델 미리보기
    [SerializeField]
    private CardSelectedUI cardSelectedUI;          // 선택한 카드 위의 참가/정보 버튼

    private List<CharacterCard> cards = new List<CharacterCard>();
    private CharacterCard selectedCard;
    private bool isAttendMode;      // 참가를 누르고 슬롯을 기다리는 중

    private bool isDragging;
    private CharacterCard dragCard;
    private Vector3 dragStartPos;

    public bool IsDragging { get { return isDragging; } }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        cardSelectedUI.gameObject.SetActive(false);

        for (int i = 0; i < CharacterInfoData.characterInfoDataList.Count; i++)
        {
            Character character = CharacterInfoData.characterInfoDataList[i];

            GameObject obj = Instantiate(cardTemplate.gameObject);
            obj.transform.SetParent(cardContent);
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);

            CharacterCard card = obj.GetComponent<CharacterCard>();
            UserCharacter owned = FindUserCharacter(character.CharacterID);
            if (owned != null)
            {
                card.SetCardData(character.CharacterID, character.CharacterLevel, owned.CardCount);
            }
            else
            {
                // Not owned: count 0 and gray.
                card.SetCardData(character.CharacterID, character.CharacterLevel);
            }
            cards.Add(card);
        }

        for (int i = 0; i < deckSlots.Length; i++)
        {
            RefreshSlot(i);
        }
    }

    public void TouchedCard(CharacterCard card)
    {
        if (isDragging)
            return;

        SoundManager.Instance.ButtonTouchSound();

        // A deck card is a target only after 'attend'; otherwise touching it does nothing.
        int slot = Array.IndexOf(deckCards, card);
        if (slot >= 0)
        {
            if (isAttendMode)
            {
                PutCardInSlot(slot, selectedCard.CharacterName);
                Deselect();
            }
            return;
        }

        if (card == selectedCard)
        {
            Deselect();
            return;
        }

        Deselect();
        selectedCard = card;
        // Dragging is on only for the selected owned card, so a drag over any other card still
        // scrolls the list.
        card.SetDragHandler(card.IsHave);
        cardSelectedUI.transform.position = card.transform.position;
        cardSelectedUI.gameObject.SetActive(true);
    }

    public void SelectedCardSlot(CharacterCardSlot slot)
    {
        if (!isAttendMode)
            return;

        SoundManager.Instance.ButtonTouchSound();
        PutCardInSlot(Array.IndexOf(deckSlots, slot), selectedCard.CharacterName);
        Deselect();
    }

    /// <summary>
    /// 'Attend': the selected card waits for a slot (or a deck card) to be touched.
    /// </summary>
    public void SelectedMode()
    {
        if (selectedCard == null || !selectedCard.IsHave)
            return;

        SoundManager.Instance.ButtonTouchSound();
        isAttendMode = true;
        cardSelectedUI.gameObject.SetActive(false);
        selectedCard.CardAnim(true);
    }

    public void CharacterInfoActive()
    {
        if (selectedCard == null)
            return;

        Character character = FindCharacter(selectedCard.CharacterName);
        Deselect();
        PopupManager.cardInfoPopup.SetCharacterInfo(character);
    }

    public void BeginDragCard(CharacterCard card)
    {
        isDragging = true;
        dragCard = card;
        dragStartPos = card.transform.localPosition;
        card.SetIgnoreLayout(true);
        // The dragged card must not catch the pointer, so the drop lands on what lies under it.
        card.SetBlockRay(false);
        cardSelectedUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Target is a deck slot or deck card (tags "Slot"/"Card") or null; the dragged card always
    /// goes back to its place in the list, and a drop on a slot puts its character in that slot.
    /// </summary>
    public void EndDragCard(Transform target)
    {
        if (!isDragging)
            return;

        dragCard.transform.localPosition = dragStartPos;
        dragCard.SetIgnoreLayout(false);
        dragCard.SetBlockRay(true);

        if (target != null && dragCard.IsHave)
        {
            PutCardInSlot(GetSlotIndex(target), dragCard.CharacterName);
        }

        isDragging = false;
        dragCard = null;
        Deselect();
    }

    /// <summary>
    /// Copies bought from the time sale; the buy popup keeps UserData.userCharacterList itself.
    /// </summary>
    public void AddCard(string cardName, int addedCount)
    {
        CharacterCard card = FindCard(cardName);
        if (card == null)
            return;

        card.CardCount += addedCount;
        ShowOwned(card);
    }

    /// <summary>
    /// New total of a card after a reward or coupon.
    /// </summary>
    public void SetCard(string cardName, int currentCount)
    {
        UserCharacter owned = FindUserCharacter(cardName);
        if (owned == null)
        {
            UserData.userCharacterList.Add(new UserCharacter(cardName, currentCount));
        }
        else
        {
            owned.CardCount = currentCount;
        }

        CharacterCard card = FindCard(cardName);
        if (card == null)
            return;

        card.CardCount = currentCount;
        ShowOwned(card);
    }

    /// <summary>
    /// Shows the card's new count; a first copy turns the gray card into an owned one.
    /// </summary>
    private void ShowOwned(CharacterCard card)
    {
        if (card.IsHave)
        {
            card.SetCardCount();
        }
        else
        {
            card.SetHave();
        }

        int slot = Array.IndexOf(UserData.userEnterCharacterNameArray, card.CharacterName);
        if (slot >= 0)
        {
            RefreshSlot(slot);
        }
    }

    private void Deselect()
    {
        if (selectedCard != null)
        {
            selectedCard.SetDragHandler(false);
            selectedCard.CardAnim(false);
        }
        selectedCard = null;
        isAttendMode = false;
        cardSelectedUI.gameObject.SetActive(false);
    }

    private void PutCardInSlot(int slot, string cardName)
    {
        if (slot < 0)
            return;

        string[] deck = UserData.userEnterCharacterNameArray;
        // A character already in the deck swaps with the slot's one, so no character is in two
        // slots.
        int current = Array.IndexOf(deck, cardName);
        if (current >= 0)
        {
            deck[current] = deck[slot];
        }
        deck[slot] = cardName;

        RefreshSlot(slot);
        if (current >= 0 && current != slot)
        {
            RefreshSlot(current);
        }
    }

    private void RefreshSlot(int slot)
    {
        string cardName = UserData.userEnterCharacterNameArray[slot];
        CharacterCard card = string.IsNullOrEmpty(cardName) ? null : FindCard(cardName);

        if (card == null)
        {
            deckCards[slot].SetActiveCard(false);
            return;
        }

        deckCards[slot].SetCardData(cardName, card.Level, card.CardCount);
        deckCards[slot].SetActiveCard(true);
        characterModel.SettingCharacterObjectView(slot + 1, GetModelName(cardName));
    }

    private int GetSlotIndex(Transform target)
    {
        for (int i = 0; i < deckSlots.Length; i++)
        {
            if (target == deckSlots[i].transform || target == deckCards[i].transform)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// SettingCharacterModel names its models in lower case without the variant, e.g. "EnGoon_2"
    /// gives "engoon".
    /// </summary>
    private string GetModelName(string characterId)
    {
        return characterId.Split('_')[0].ToLowerInvariant();
    }

    private CharacterCard FindCard(string cardName)
    {
        return cards.Find((CharacterCard card) => { return card.CharacterName.Equals(cardName); });
    }

    private UserCharacter FindUserCharacter(string cardName)
    {
        return UserData.userCharacterList.Find((UserCharacter userChar) => { return userChar.CharacterName.Equals(cardName); });
    }

    private Character FindCharacter(string cardName)
    {
        return CharacterInfoData.characterInfoDataList.Find((Character character) => { return character.CharacterID.Equals(cardName); });
    }
}
