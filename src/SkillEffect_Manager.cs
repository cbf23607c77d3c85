using UnityEngine;

/// <summary>
/// Scene anchor in 02_Game for skill visuals: skill effects are parented to CharacterView and
/// placed at a side's front position or at one of its three character slots (local positions in
/// CharacterView).
/// </summary>
public class SkillEffect_Manager : MonoBehaviour
{
    public static SkillEffect_Manager Instance;

    public Transform CharacterView;
    public Vector3 playerFrontPosition;
    public Vector3 enemyFrontPosition;
    // Indexed by the deck slot 0 to 2 of the skill's owner.
    public Vector3[] player = new Vector3[3];
    public Vector3[] enemy = new Vector3[3];
    // Plays the damage animation of the side a skill hits.
    public GameScenes_UI_Manager GameManager;

    private void Awake()
    {
        Instance = this;
    }
}
