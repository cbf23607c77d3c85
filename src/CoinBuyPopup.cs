/*
 * Sells a shop item for coins or gems and plays a flying-coin animation when the purchase
 * succeeds. SetPopup must be called before a purchase, since it stores the item, picks its sprite
 * and sets how many pooled coins will fly. BuyItem sends an encrypted request, and BuyResult
 * either updates the user's coin and gem totals and starts MoveCoins, or shows a one-button popup
 * for an error code. The buy button stays disabled from the click until an error reply arrives or
 * the animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CoinBuyPopup : MonoBehaviour {
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private Image coinImage;
	[SerializeField]
	private Button buyButton;
	[SerializeField]
	private Button cancleButton;

	[SerializeField]
	private GameObject coinPrefab;
	[SerializeField]
	private Transform coinRoot;

    private PopupMenu popupMenu;
	
	private ShopItem item;
	private Transform coinTarget;

	/// <summary>
	/// Local position, in coinRoot space, where every coin ends its second flight leg.
	/// </summary>
	private Vector2 targetVec = new Vector2(280, 1376);

	[SerializeField]
	private AudioClip coinSound1;
	[SerializeField]
	private AudioClip coinSound2;

	/// <summary>
	/// Set by GetCoinImage. MoveCoins uses the first flyingCoinCount entries of coins, so this
	/// value must not exceed maxCoinCount.
	/// </summary>
	private int flyingCoinCount = 1;
	private const int maxCoinCount = 50;
	/// <summary>
	/// Pool built once in Awake; coins rest inactive at coinRoot's origin between animations.
	/// </summary>
	private List<GameObject> coins = new List<GameObject>();

	/// <summary>
	/// Radius, in local units, of the circle the coins scatter into during the first leg.
	/// </summary>
	private const float randAmount = 350;

	private int requestCount;

	private void Awake() {
		coinTarget = GameObject.Find("Image_Coin").transform;

		for (int i = 0; i < maxCoinCount; i++) {
			GameObject obj = Instantiate(coinPrefab);
			obj.transform.SetParent(coinRoot);
			obj.transform.localPosition = Vector2.zero;
			obj.transform.localScale = Vector2.one;

			coins.Add(obj);
		}

		buyButton.onClick.AddListener(BuyItem);
		// Closing is ignored while the buy button is disabled, that is, while a request or the
		// coin animation is running.
		cancleButton.onClick.AddListener(() => {
			if (buyButton.interactable) {
				gameObject.SetActive(false);
			}
		});
	}

	private void Start() {
		popupMenu = PopupManager.popupMenu;
	}

	private void OnEnable() {
		requestCount = 0;
	}

	public void SetPopup(ShopItem item) {
		this.item = item;

		coinImage.sprite = GetCoinImage(item.amount);

		titleText.text = item.itemName;
		priceText.text = item.price.ToString();
		nameText.text = item.itemName;
	}

	/// <summary>
	/// Chooses the sprite tier and the flying-coin count from the amount. 5000 or more gives coin6
	/// and 40 coins, 3000 to 4999 gives coin4 and 20, 1000 to 2999 gives coin3 and 10, and anything
	/// lower gives coin1 and 5. The sprite loads from Resources at Shop/ plus the name, e.g.
	/// Shop/coin3.
	/// </summary>
	private Sprite GetCoinImage(int itemCount) {
		string imgName;
		if (itemCount >= 5000) {
			imgName = "coin6";
			flyingCoinCount = 40;
		} else if (itemCount >= 3000) {
			imgName = "coin4";
			flyingCoinCount = 20;
		} else if (itemCount >= 1000) {
			imgName = "coin3";
			flyingCoinCount = 10;
		} else {
			imgName = "coin1";
			flyingCoinCount = 5;
		}
		StringBuilder sb = new StringBuilder("Shop/").Append(imgName);

		return Resources.Load<Sprite>(sb.ToString());
	}

	private void BuyItem() {
		SoundManager.Instance.ButtonTouchSound();
		buyButton.interactable = false;
		// Sends only while the counter is below 5; once it has reached 5, the counter is reset to
		// 0 without sending.
		if (requestCount < 5) {
			string url = "/shop/buyItem";
			WWWForm fd = new WWWForm();
			fd.AddField("cmd", AES.AESEncrypt256("req_buy_item_normal"));
			fd.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
			fd.AddField("item_id", AES.AESEncrypt256(item.itemId));
			fd.AddField("item_type", AES.AESEncrypt256(item.itemType));

			StartCoroutine(WebManager.Instance.RequestWebServer(url, fd, BuyResult));
			requestCount += 1;
		} else {
			requestCount = 0;
		}

	}

	public void BuyResult(string data) {
		CoinBuyResult result = JsonUtility.FromJson<CoinBuyResult>(data);

		// On success the button is not re-enabled here; BuyEvent keeps it disabled until MoveCoins
		// finishes.
		if (result.resultCode == 1) {
			UserData.userInfo.CoinCount = result.currentCoinCount;
			UserData.userInfo.GemCount = result.currentGemCount;

			BuyEvent();
		} else if (result.resultCode == 2) {
			string title = Local_UGUI_Text.language_ui_text["server_not_response_title"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
			buyButton.interactable = true;
		} else if (result.resultCode == 3) {
			string title = Local_UGUI_Text.language_ui_text["user_request_error"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
			buyButton.interactable = true;
		} else if (result.resultCode == 4) {
			string title = Local_UGUI_Text.language_ui_text["gem_need"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
			buyButton.interactable = true;
		} else if (result.resultCode == 5) {
			string title = Local_UGUI_Text.language_ui_text["coin_overflow"];
			string btn1 = Local_UGUI_Text.language_ui_text["popup_ok"];
			popupMenu.PopupObject.SetActive(true);
			popupMenu.SetOneButton(title, btn1, null);
			buyButton.interactable = true;
		}

		requestCount = 0;
	}

	private void BuyEvent() {
		buyButton.interactable = false;
		StartCoroutine(MoveCoins());
	}

	private IEnumerator MoveCoins() {
		Vector2[] fromVec = new Vector2[flyingCoinCount];
		Vector2[] randVec = new Vector2[flyingCoinCount];

		// The step is fixed from the first frame's deltaTime, so each leg takes about 1/speed
		// frames. At 60 fps this is 3.5 × 0.0167 ≈ 0.058 per frame, or about 18 frames.
		float speed = 3.5f * Time.deltaTime;

		float t = 0;

		SoundManager.Instance.EffectSound(coinSound1);

		for (int i = 0; i < flyingCoinCount; i++) {
			coins[i].SetActive(true);
			fromVec[i] = coins[i].transform.localPosition;
			// Each coin gets a random point within randAmount of the origin, shifted up by one
			// unit.
			randVec[i] = UnityEngine.Random.insideUnitCircle * randAmount + new Vector2(0, 1);
		}

		while (t < 1) {
			t += speed;
			for (int i = 0; i < flyingCoinCount; i++) {
				coins[i].transform.localPosition = Vector2.Lerp(fromVec[i], randVec[i], t);
			}
			yield return null;
		}

		// Pauses between the scatter and the flight to targetVec. The start points are re-read
		// afterwards; because Lerp clamps t, each coin sits exactly on its scatter point.
		yield return new WaitForSeconds(0.25f);
		t = 0;

		for (int i = 0; i < flyingCoinCount; i++) {
			fromVec[i] = coins[i].transform.localPosition;
		}

		while (t < 1) {
			t += speed;
			for (int i = 0; i < flyingCoinCount; i++) {
				coins[i].transform.localPosition = Vector2.Lerp(fromVec[i], targetVec, t);
			}
			yield return null;
		}

		// Returns the used coins to their pool state, so the next purchase starts them from
		// coinRoot's origin again.
		for (int i = 0; i < flyingCoinCount; i++) {
			coins[i].SetActive(false);
			coins[i].transform.localPosition = Vector2.zero;
		}

		SoundManager.Instance.EffectSound(coinSound2);
		LobbyUI_Manager.Instance.RenewalText();
		buyButton.interactable = true;
	}
}
