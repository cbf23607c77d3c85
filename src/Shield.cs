using UnityEngine;

/// <summary>
/// Shield that takes up to maxCnt (5) hits from live (NORMAL) notes. Each hit tells the
/// opponent the count left.
/// </summary>
public class Shield : MonoBehaviour
{
    int cnt;
    int maxCnt = 5;
    public GameObject[] shields;
    public BoxCollider2D boxCollider2D;
    [HideInInspector] public int characterIdx;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Note_TouchPoint")&&
            collision.transform.parent != null)
        {
            // Only live notes and a non-empty shield count; the note is told about the block
            // through the CollisionShield message.
            if(collision.GetComponentInParent<Note>().note_state == NOTE_STATE.NORMAL && cnt > 0)
            {
                cnt--;
                collision.SendMessage("CollisionShield");
                GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(
                    new NetSkillData(characterIdx, SKILL_STATE.USER_DEFEND_TOUCH, cnt)));
                // shields[cnt] is the piece just lost, since pieces 0 to cnt-1 stay shown.
                if (cnt == 0)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    shields[cnt].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors a hit from the network. A negative count keeps the current one; a count past the
    /// pieces array changes nothing shown.
    /// </summary>
    public void TriggerEnter(int _cnt)
    {
        if (_cnt >= 0)
        {
            cnt = _cnt;
        }
        if(cnt < shields.Length)
        {
            if (cnt == 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                shields[cnt].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Charges are added and capped at 5: 3 left plus 4 gives 5. The first cnt pieces are shown.
    /// </summary>
    public void Reset(bool isPlayerView, int skillCnt)
    {
        boxCollider2D.enabled = isPlayerView;
        cnt += skillCnt;
        if (cnt > maxCnt)
        {
            cnt = maxCnt;
        }

        for(int i=0; i<shields.Length; i++)
        {
            if (i < cnt)
            {
                shields[i].SetActive(true);
            }
            else
            {
                shields[i].SetActive(false);
            }
        }
    }
}
