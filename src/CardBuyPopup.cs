/*
 * Shows a time-sale card offer and buys one or ten copies of it from the server. The caller sets
 * BuyItem and Date before the object is enabled, because OnEnable fills the texts, sprites and
 * owned count from that item. Either buy button locks both buy buttons and sends an encrypted form
 * through WebManager. buyResult parses the reply and, on success, updates UserData and the lobby
 * texts and plays a hover animation; on an error code it opens a one-button popup. It then unlocks
 * the buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardBuyPopup : MonoBehaviour {
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text cardCountText;

	[SerializeField]
	private Text cardOneAmountText;
	[SerializeField]
	private Text cardTenAmountText;

	[SerializeField]
	private Text cardNameText;
	[SerializeField]
	private Image cardImage;
	[SerializeField]
	private Image[] hoverObjs;
	/// <summary>
	/// Filled in Awake from hoverObjs at matching indexes, so hoverAnim[i] sits on the same
	/// GameObject as hoverObjs[i].
	/// </summary>
	private Animator[] hoverAnim;

	[SerializeField]
	private Button cancelButton;
	[SerializeField]
	private Button buyButtonOne;
	[SerializeField]
	private Button buyButtonTen;

	[SerializeField]
	private AudioClip cardSound;

	private PopupMenu popupMenu;

	private string date;
	private UserCharacter buyCharacter;

	/// <summary>
	/// Counts requests sent since the last reply or reset. BuyCard sends only while it is below 5;
	/// once it has reached 5, BuyCard resets it to 0 without sending.
	/// </summary>
	private int requestCount;

	private System.Collections.IEnumerator cardAdd;

	private TimeSaleItem item;
	public TimeSaleItem BuyItem { set { item = value; } }
	public string Date { set { date = value; } }

	private void Awake() {
		// Closing works only while buyButtonOne is interactable. The buy handlers clear that until
		// a reply arrives, so the popup stays open during a pending purchase. Closing also hides
		// any hover animation objects still shown.
		cancelButton.onClick.AddListener(() => {
			if (buyButtonOne.interactable) {
				SoundManager.Instance.ButtonTouchSound();
				gameObject.SetActive(false);
				for (int i = 0; i < hoverAnim.Length; i++) {
					hoverAnim[i].gameObject.SetActive(false);
				}
			}
		});
		buyButtonOne.onClick.AddListener(() => {
			buyButtonOne.interactable = false;
			buyButtonTen.interactable = false;
			SoundManager.Instance.ButtonTouchSound();
			BuyCard(1);
		});
		buyButtonTen.onClick.AddListener(() => {
			buyButtonOne.interactable = false;
			buyButtonTen.interactable = false;
			SoundManager.Instance.ButtonTouchSound();
			BuyCard(10);
		});

		hoverAnim = new Animator[hoverObjs.Length];
		for (int i = 0; i < hoverObjs.Length; i++) {
			hoverAnim[i] = hoverObjs[i].GetComponent<Animator>();
		}
	}

	private void Start() {
		popupMenu = PopupManager.popupMenu;
	}

    private void OnEnable() {
		requestCount = 0;

		if (item != null) {
			titleText.text = CharacterScriptData.characterScriptDictionary[item.cardName].name;
			cardNameText.text = CharacterScriptData.characterScriptDictionary[item.cardName].name;
			Sprite img = CharacterInfoData.characterCardSpriteDictionary[item.cardName];
			cardImage.sprite = img;

			for (int i = 0; i < hoverObjs.Length; i++) {
				hoverObjs[i].sprite = img;
			}

			cardOneAmountText.text = item.price.ToString();
			// The ten-card label shows nine times the unit price, e.g. a price of 120 shows 1080.
			cardTenAmountText.text = (item.price * 9).ToString();

			// buyCharacter stays null when the user owns none of this card. buyResult relies on
			// that to choose between adding a new UserCharacter and updating the existing count.
			buyCharacter = UserData.userCharacterList.Find((UserCharacter userChar) => { return userChar.CharacterName.Equals(item.cardName); });
			if (buyCharacter == null) {
				cardCountText.text = "0";
			} else {
				cardCountText.text = buyCharacter.CardCount.ToString();
			}
		}
    }

	private void BuyCard(int buyCount) {
		SoundManager.Instance.ButtonTouchSound();

		if (requestCount < 5) {
			string url = "/shop/buyItem";
			WWWForm fd = new WWWForm();
			fd.AddField("cmd", AES.AESEncrypt256("req_buy_item_timesale"));
			fd.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
			fd.AddField("timesale_date", AES.AESEncrypt256(date));
			fd.AddField("timesale_index", AES.AESEncrypt256(item.index.ToString()));
			fd.AddField("card_name", AES.AESEncrypt256(item.cardName));
			// The client's local date is sent in yyyy-MM-dd form alongside the sale date set
			// through Date.
			fd.AddField("client_date", AES.AESEncrypt256(DateTime.Now.ToString("yyyy-MM-dd")));
			fd.AddField("buy_count", AES.AESEncrypt256(buyCount.ToString()));

			// The request runs as a coroutine on this MonoBehaviour, and buyResult receives the
			// reply text.
			StartCoroutine(WebManager.Instance.RequestWebServer(url, fd, buyResult));
			requestCount += 1;
		} else {
			requestCount = 0;
		}
	}

	private void buyResult(string wwwStr) {
		TimeSaleResult TimeSaleResultData = JsonUtility.FromJson<TimeSaleResult>(wwwStr);

		Debug.Log("BuyCardResult:" + wwwStr);
		if (TimeSaleResultData.resultCode == 1) {
			CharacterSelectManager.Instance.AddCard(TimeSaleResultData.cardName, TimeSaleResultData.getCardCount);
			if (TimeSaleResultData.costType.Equals("C")) {
				UserData.userInfo.CoinCount = TimeSaleResultData.currentValue;
			} else if (TimeSaleResultData.costType.Equals("G")) {
				UserData.userInfo.GemCount = TimeSaleResultData.currentValue;
			}

			// Picks the first hover object that is not active, so overlapping purchases each get
			// their own animation. If all are active, index 0 is reused and CrossFade with zero
			// fade restarts its animation.
			Animator anim = hoverAnim[0];
			for (int i = 0; i < hoverObjs.Length; i++) {
				if (!hoverObjs[i].gameObject.activeSelf) {
					anim = hoverAnim[i];
					break;
				}
			}

			anim.gameObject.SetActive(true);
			anim.CrossFade("BuyCard", 0.0f);
			SoundManager.Instance.EffectSound(cardSound);

			// For a first purchase, the new entry is added with getCardCount and then looked up
			// again. This makes a later purchase in the same session take the update branch.
			if (buyCharacter == null) {
				cardCountText.text = TimeSaleResultData.getCardCount.ToString();
				UserData.userCharacterList.Add(new UserCharacter(item.cardName, TimeSaleResultData.getCardCount));
				buyCharacter = UserData.userCharacterList.Find((UserCharacter userChar) => { return userChar.CharacterName.Equals(item.cardName); });
			} else {
				cardCountText.text = TimeSaleResultData.currentCardCount.ToString();

				// Every list entry whose name matches the returned cardName gets the server's
				// currentCardCount.
				for (int i = 0; i < UserData.userCharacterList.Count; i++) {
					if (UserData.userCharacterList[i].CharacterName.Equals(TimeSaleResultData.cardName)) {
						UserData.userCharacterList[i].CardCount = TimeSaleResultData.currentCardCount;
					}
				}
			}

			LobbyUI_Manager.Instance.RenewalText();
		} else if (TimeSaleResultData.resultCode == 2) {
			string title = Local_UGUI_Text.language_ui_text["server_not_response_title"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
		} else if (TimeSaleResultData.resultCode == 3) {
			string title = Local_UGUI_Text.language_ui_text["user_request_error"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
		} else if (TimeSaleResultData.resultCode == 4) {
			// Code 4 picks the gem or coin message from the item's priceType, and any value other
			// than G is treated as coins.
			string title;
			if (item.priceType.Equals("G")) {
				title = Local_UGUI_Text.language_ui_text["gem_need"];
			} else {
				title = Local_UGUI_Text.language_ui_text["coin_need"];
			}

			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
		} else if (TimeSaleResultData.resultCode == 5) {
			string title = Local_UGUI_Text.language_ui_text["card_overflow"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
		}
		// Reached after every result code, including unknown ones, so both buy buttons come back
		// and the request counter clears.
		buyButtonOne.interactable = true;
		buyButtonTen.interactable = true;

		requestCount = 0;
	}
}
