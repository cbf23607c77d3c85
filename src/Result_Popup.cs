/*
 * Fills the battle result popup from a NetEndData and applies its rewards to UserData: chest id
 * and name, magnet points floored at 0, coins, map pieces, revenge points, and card counts capped
 * at 1000. Both SetResultPopup overloads clear the enemy character slots, start the ChangeScene
 * timer and hook the next button. A press stops the timer, resets the NoteDownLoad selection and
 * leaves for the story scene or the lobby. In a non-story battle whose data carries a level, the
 * first press instead stores that level and, if it differs, swaps this popup for the level panel;
 * a second press then goes to the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Result_Popup : MonoBehaviour
{
    public Image boxImage;
    public Image cardImage;
    public Text userNameText;
    public Text boxText;
    public Text magnetPointText;
    public Text coinText;
    public Text mapPieceCntText;
    public Revenge_popup revengePopup;
    public Text cardCntText;
    public GameObject perfectObject;
    public GameObject mapPieceObejct;
    public Button nextButton;
    public Image popupTitle;
    /// <summary>
    /// Title sprite name under Language/&lt;saved language&gt;/; when it is empty the current title
    /// sprite is kept.
    /// </summary>
    public string key;
    public Text overflow_card;

    /// <summary>
    /// Shown in place of this popup on the first next press when the level has changed.
    /// </summary>
    public GameObject panel_Level_Up;
    public void SetResultPopup(NetEndData endData)
    {
        if(!key.Equals(string.Empty))
        {
            Debug.Log(key);
            StringBuilder builder = new StringBuilder("Language/");           
            popupTitle.sprite = Resources.Load<Sprite>(builder.Append(PlayerPrefs.GetString("language")).Append("/").Append(key).ToString());
        }
        
        userNameText.text = GameData.UserInfo_Player.UserName;

        // A chest value of 0 means no chest; otherwise it picks sprite chestbox<chest>, so 3 loads
        // ChestInventory/Chest/chestbox3.
        if (endData.chest != 0)
        {
            StringBuilder chestSpriteResource = new StringBuilder("ChestInventory/Chest/chestbox");
            chestSpriteResource.Append(endData.chest);
            boxImage.sprite = Resources.Load<Sprite>(chestSpriteResource.ToString());
            boxText.text = GetBoxName(endData.chest);
            // Localized names replace the GetBoxName text for ids 1 to 4; any other id keeps
            // GetBoxName's null.
            switch (endData.chest)
            {
                case 1:
                    boxText.text = Local_UGUI_Text.language_ui_text["treasure_chest"];
                    break;
                case 2:
                    boxText.text = Local_UGUI_Text.language_ui_text["machine_chest"];
                    break;
                case 3:
                    boxText.text = Local_UGUI_Text.language_ui_text["pirate_treasure"];
                    break;
                case 4:
                    boxText.text = Local_UGUI_Text.language_ui_text["treasure_of_volcano_island"];
                    break;
            }
            // Records the chest id on the inventory slot whose index the result reported; only the
            // first match changes, and nothing changes if none matches.
            for (int i = 0; i < UserData.userGetChestBoxList.Count; i++)
            {
                if (UserData.userGetChestBoxList[i].invenIdx == endData.chest_index)
                {
                    UserData.userGetChestBoxList[i].chestId = endData.chest;
                    break;
                }
            }
        }

        // Each reward block runs only when its text is wired, so a popup without that text also
        // leaves the user's total untouched.
        if (magnetPointText != null)
        {
            // Gains get an explicit plus, as in "+15"; a loss already prints its minus, as in
            // "-10".
            if (endData.magnet_point >= 0)
            {
                StringBuilder magnetBuilder = new StringBuilder("+").Append(endData.magnet_point.ToString());
                magnetPointText.text = magnetBuilder.ToString();
            }
            else
            {
                magnetPointText.text = endData.magnet_point.ToString();
            }

            UserData.userInfo.MagnetPoint += endData.magnet_point;

            // A loss can't take the total below zero: 5 points with -10 ends at 0.
            if (UserData.userInfo.MagnetPoint < 0)
            {
                UserData.userInfo.MagnetPoint = 0;
            }

        }

        if (coinText != null)
        {
            StringBuilder coinBuilder = new StringBuilder("+").Append(endData.coin.ToString());
            coinText.text = coinBuilder.ToString();
            UserData.userInfo.CoinCount += endData.coin;
        }       

        // The perfect marker and the map piece row appear only when the map piece count is
        // nonzero.
        if (mapPieceCntText != null && endData.map_piece != 0)
        {
            perfectObject.SetActive(true);
            mapPieceObejct.SetActive(true);
            mapPieceCntText.gameObject.SetActive(true);
            StringBuilder mapPieceBuilder = new StringBuilder("+").Append(endData.map_piece.ToString());
            mapPieceCntText.text = mapPieceBuilder.ToString();
            UserData.userInfo.MapCount += endData.map_piece;
        }

        if(revengePopup != null)
        {
            StringBuilder revengeBuilder = new StringBuilder("+").Append(endData.revenge_point.ToString());
            // Setting receives the points held before this result so it can animate from old to
            // new, which is why it runs before the total changes below.
            revengePopup.Setting(UserData.userInfo.RevengePoint, endData.revenge_point);
            // A zero gain resets the stored points to 0, matching the cleared bar that Setting
            // draws.
            if (endData.revenge_point == 0)
            {
                UserData.userInfo.RevengePoint = 0;
            }
            else
            {
                UserData.userInfo.RevengePoint += endData.revenge_point;
            }
        }

        // A null card name means the result carries no card reward.
        if(cardImage != null && endData.get_card_name != null)
        {
            StringBuilder cardSpriteResource = new StringBuilder("CharacterCard/").Append(endData.get_card_name);
            cardImage.sprite = Resources.Load<Sprite>(cardSpriteResource.ToString());
            StringBuilder cardCntBuilder = new StringBuilder("x").Append(endData.get_card_cnt);
            cardCntText.text = cardCntBuilder.ToString();

            // Matches the owned card by name. An owned card gains the count, capped at 1000 (995
            // plus 10 gives 1000); an unknown card is added with the won count.
            UserCharacter userCharacter = UserData.userCharacterList.Find((UserCharacter card) =>
            {
                return card.CharacterName.Equals(endData.get_card_name);
            });

            if(userCharacter != null)
            {
                userCharacter.CardCount += endData.get_card_cnt;
                if (userCharacter.CardCount > 1000)
                    userCharacter.CardCount = 1000;

            }
            else
            {
                UserData.userCharacterList.Add(new UserCharacter(endData.get_card_name, endData.get_card_cnt));
            }
        }

        // Auto-advance after 5 seconds unless the button is pressed first; a level change is shown
        // first, as a press does.
        IEnumerator change = ChangeScene(endData.level != 0);
        StartCoroutine(change);

        // Clears the three enemy character slots before leaving the battle.
        GameData.characterInfoData_Enemy[0] = null;
        GameData.characterInfoData_Enemy[1] = null;
        GameData.characterInfoData_Enemy[2] = null;

        // Counts presses in the level-change case; the listener captures it, so the count persists
        // across clicks.
        int touch=0;

        // AddListener adds to any listeners already on the button, so each call of SetResultPopup
        // adds one more handler to a press.
        nextButton.onClick.AddListener(() =>
        {
            StopCoroutine(change);
            // Resets the stage and map selection held by NoteDownLoad before any scene change.
            NoteDownLoad.stage_level = 0;
            NoteDownLoad.map_id = 0;
            if (GameData.battleType == BATTLE_TYPE.STORY)
            {
                UserData.storyType = StoryType.AfterBattle;
                GameData.battleNetworkManager.StopTimeOut();
                GameData.battleNetworkManager.Disconnect();
                GameSceneManager.Instance.ChangeScene("03_StoryScene");
                SoundManager.Instance.BackGroundAudioStop();
            }
            else
            {
                if (endData.level != 0) //레벨업이 되면 레벨업 팝업을 함수 실행
                {
                    if (touch == 0)
                    {

                        // Any level difference shows the level panel. An equal level is only
                        // stored and the press counted, so the next press goes to the lobby.
                        if (UserData.userInfo.UserLevel < endData.level)
                        {
                            panel_Level_Up.SetActive(true);
                            // Hiding this object also stops its coroutines, since Unity does so
                            // for inactive objects.
                            this.gameObject.SetActive(false);
                        }
                        else if (UserData.userInfo.UserLevel > endData.level)
                        {
                            panel_Level_Up.SetActive(true);
                            this.gameObject.SetActive(false);
                        }

                        UserData.userInfo.UserLevel = endData.level;
                        touch += 1;
                        
                    }
                    else
                    {
                        StopCoroutine(change);
                        GameData.battleNetworkManager.StopTimeOut();
                        GameData.battleNetworkManager.Disconnect();
                        GameSceneManager.Instance.ChangeScene("01_Lobby");
                    }
                }
                else
                {
                    GameData.battleNetworkManager.StopTimeOut();
                    GameData.battleNetworkManager.Disconnect();
                    GameSceneManager.Instance.ChangeScene("01_Lobby");
                }
            }
        });

    }

    /// <summary>
    /// Overload without end data: no rewards or level steps, only the timer and a next button that
    /// leaves for the story scene or the lobby.
    /// </summary>
    public void SetResultPopup()
    {
        IEnumerator change = ChangeScene();
        StartCoroutine(change);

        GameData.characterInfoData_Enemy[0] = null;
        GameData.characterInfoData_Enemy[1] = null;
        GameData.characterInfoData_Enemy[2] = null;

        nextButton.onClick.AddListener(() =>
        {
            StopCoroutine(change);
            NoteDownLoad.stage_level = 0;
            NoteDownLoad.map_id = 0;
            if (GameData.battleType == BATTLE_TYPE.STORY)
            {
                GameData.battleNetworkManager.StopTimeOut();
                GameData.battleNetworkManager.Disconnect();
                UserData.storyType = StoryType.AfterBattle;
                GameSceneManager.Instance.ChangeScene("03_StoryScene");
                 SoundManager.Instance.BackGroundAudioStop();
            }
            else
            {
                GameData.battleNetworkManager.StopTimeOut();
                GameData.battleNetworkManager.Disconnect();
                GameSceneManager.Instance.ChangeScene("01_Lobby");
            }
        });

    }
    /// <summary>
    /// Shows the next button after 1 second, then changes scene 4 seconds later; with pressNext it
    /// presses the next button instead, which saves and shows a level change first.
    /// </summary>
    private IEnumerator ChangeScene(bool pressNext = false)
    {
        // Clears the enemy's user info as soon as the timer starts.
        SoundManager.Instance.BackGroundAudioStop();
        GameData.UserInfo_Enemy = null;
        yield return new WaitForSeconds(1f);
        nextButton.gameObject.SetActive(true);
        
        yield return new WaitForSeconds(4f);
        // The listener stops this coroutine and takes the level path; yield break ends it in
        // either case.
        if (pressNext)
        {
            nextButton.onClick.Invoke();
            yield break;
        }
        // Same exit as the story and lobby branches of the next button, used when no press came in
        // time.
        NoteDownLoad.stage_level = 0;
        NoteDownLoad.map_id = 0;
        if (GameData.battleType == BATTLE_TYPE.STORY)
        {
            GameData.battleNetworkManager.StopTimeOut();
            GameData.battleNetworkManager.Disconnect();
            UserData.storyType = StoryType.AfterBattle;
            GameSceneManager.Instance.ChangeScene("03_StoryScene");
            SoundManager.Instance.BackGroundAudioStop();
        }
        else
        {
            GameData.battleNetworkManager.StopTimeOut();
            GameData.battleNetworkManager.Disconnect();
            GameSceneManager.Instance.ChangeScene("01_Lobby");
        }
    }

    /// <summary>
    /// Fallback chest names for ids 1 to 4; any other id gives null.
    /// </summary>
    private string GetBoxName(int index)
    {
        string name = null;
        switch (index)
        {
            case 1:
                name = "보물 상자";
                break;
            case 2:
                name = "기계 유적의 큐브";
                break;
            case 3:
                name = "해적의 보물";
                break;
            case 4:
                name = "화산섬의 보물";
                break;
        }
        return name;
    }

}
