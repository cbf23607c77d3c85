/*
 * Each slot's button click reports this slot to CharacterSelectManager.SelectedCardSlot.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterCardSlot : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            CharacterSelectManager.Instance.SelectedCardSlot(this);
        }
        );
    }
}
