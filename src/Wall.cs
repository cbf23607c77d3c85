/*
 * A wall piece that remembers its skill index and wall count. It plays Show and Hide animator
 * states and steps upward each time it is raised. Setting and Show both move it back to its start
 * position. MoveUp also reports the hit to the server with the index and count.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public Animator wallAnimation;
    public Vector3 startLocalPos;
    int index;
    int skillCnt;

    public void Setting(int index, int skillCnt)
    {
        this.index = index;
        this.skillCnt = skillCnt;

        transform.localPosition = startLocalPos;
    }

    // 벽 보여줌
    public void Show()
    {
        transform.localPosition = startLocalPos;
        wallAnimation.CrossFade("Show", 0);
    }

    // 벽 숨김
    public void Hide()
    {
        wallAnimation.CrossFade("Hide", 0);
    }

    // 서버에 노드 해결했다는 정보 보냄 & 벽 위로 올림(상대방에게 보이는 상황)
    public void MoveUp()
    {
        GameData.battleNetworkManager.Send((int)BATTLE_PROTOCOL.SKILL, JsonUtility.ToJson(new NetSkillData(index, SKILL_STATE.SOMEON_ATTACK_TOUCH, skillCnt)));
        Up();
    }

    // 벽 위로 올림
    public void Up()
    {
        Vector3 pos = transform.localPosition;
        // Each call adds 1.8 to the height, and the rises add up until Setting or Show resets the
        // position.
        pos.y += 1.8f;
        transform.localPosition = pos;
    }
}
