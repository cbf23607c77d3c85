/*
 * Wires the selected-card panel's two buttons: one forwards to
 * CharacterSelectManager.SelectedMode, the other plays the touch sound and then opens character
 * info.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardSelectedUI : MonoBehaviour
{
    [SerializeField]
    private Button attendBtn;
    [SerializeField]
    private Button infoButton;

    private void Start()
    {
        attendBtn.onClick.AddListener(Attend);
        infoButton.onClick.AddListener(InfoButtonOnClickEvent);
    }

    void Attend()
    {
        CharacterSelectManager.Instance.SelectedMode();
    }

    void InfoButtonOnClickEvent()
    {
        SoundManager.Instance.ButtonTouchSound();
        CharacterSelectManager.Instance.CharacterInfoActive();
    }
}
