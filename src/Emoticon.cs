/*
 * Shows a short flashing emoticon over either the local player or the opponent, with a sound. A
 * button press sends its index over the battle network and then plays the animation on the player
 * image, while ChangeEnemyEmoticon plays the same animation on the enemy image. Each side keeps
 * its running coroutine in a field, so a new emoticon stops the one still showing before it
 * starts. Setting stops everything and hides both images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Emoticon : MonoBehaviour
{
    // 이모티콘 이미지
    public Image playerEmoticon;
    public Image enemyEmoticon;

    // 이모티콘 버튼
    public Button[] emoticonButtons;
    public Sprite[] emoticonImages;
    public AudioClip[] emoticonAudios;

    // 코루틴
    IEnumerator playerEmoticonChange;
    IEnumerator enemyEmoticonChange;

    void Start()
    {
        playerEmoticon.gameObject.SetActive(false);
        enemyEmoticon.gameObject.SetActive(false);

        for (int i = 0; i < emoticonButtons.Length; i++)
        {
            // The loop variable is shared by every lambda, so each listener copies it first;
            // without the copy every button would send emoticonButtons.Length.
            int index = i;
            emoticonButtons[i].onClick.AddListener(() =>
            {
                GameData.battleNetworkManager.Send((int)BATTLE_PROTOCOL.EMOTICON, index.ToString());

                // Stopping the earlier coroutine keeps two animations from switching the same
                // image at once.
                if (playerEmoticonChange != null)
                {
                    StopCoroutine(playerEmoticonChange);
                }

                playerEmoticonChange = playerEmoticonImageChange(index);
                StartCoroutine(playerEmoticonChange);
            });
        }
    }

    // 초기화
    public void Setting()
    {
        // This stops the player and enemy animations together, so both images are hidden right
        // away.
        StopAllCoroutines();
        playerEmoticon.gameObject.SetActive(false);
        enemyEmoticon.gameObject.SetActive(false);
    }

    // 상대방 이모티콘 변경
    public void ChangeEnemyEmoticon(int index)
    {
        if (enemyEmoticonChange != null)
        {
            StopCoroutine(enemyEmoticonChange);
        }

        enemyEmoticonChange = enemyEmoticonImageChange(index);
        StartCoroutine(enemyEmoticonChange);
    }

    // 본인 이모티콘 변경
    IEnumerator playerEmoticonImageChange(int index)
    {
        // 초기 설정
        playerEmoticon.gameObject.SetActive(true);
        SoundManager.Instance.EffectSound(emoticonAudios[index]);

        // Each emoticon uses two sprites in a row, so index 3 flips between sprites 6 and 7. The
        // sprite array therefore needs twice as many entries as there are buttons.
        playerEmoticon.overrideSprite = emoticonImages[index * 2];
        playerEmoticon.SetNativeSize();

        // 0.2초마다 애니메이션
        for (int i = 0; i < 7; i++)
        {
            playerEmoticon.overrideSprite = emoticonImages[index * 2];
            yield return new WaitForSeconds(0.2f);
            playerEmoticon.overrideSprite = emoticonImages[index * 2 + 1];
            yield return new WaitForSeconds(0.2f);
        }
        playerEmoticon.gameObject.SetActive(false);
        playerEmoticonChange = null;
    }

    // 상대방 이모티콘 변경
    IEnumerator enemyEmoticonImageChange(int index)
    {
        // 초기 설정
        enemyEmoticon.gameObject.SetActive(true);
        SoundManager.Instance.EffectSound(emoticonAudios[index]);

        enemyEmoticon.overrideSprite = emoticonImages[index * 2];
        enemyEmoticon.SetNativeSize();

        // 0.2초마다 애니메이션
        for (int i = 0; i < 7; i++)
        {
            enemyEmoticon.overrideSprite = emoticonImages[index * 2];
            yield return new WaitForSeconds(0.2f);
            enemyEmoticon.overrideSprite = emoticonImages[index * 2 + 1];
            yield return new WaitForSeconds(0.2f);
        }
        enemyEmoticon.gameObject.SetActive(false);
    }
}
