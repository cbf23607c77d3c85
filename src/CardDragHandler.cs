using UnityEngine;
using UnityEngine.EventSystems;

public class CardDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private GameObject targetCard;
    private Transform tr;

    /// <summary>
    /// Only one card can be dragged at a time. A second drag that starts while one is in progress
    /// is ignored, and tr stays unset (it is cleared when a drag ends).
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (CharacterSelectManager.Instance.IsDragging)
            return;

        CharacterSelectManager.Instance.BeginDragCard(GetComponent<CharacterCard>());
        tr = transform;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
        Vector3 dragPos = new Vector3(pos.x, pos.y, 1);
        // tr is set only while this card's own drag is in progress, so an ignored drag does not move the card.
        if (tr != null)
            tr.position = dragPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        tr = null;
        // pointerEnter is whatever was under the pointer on release. Only an object tagged Card or
        // Slot counts as a drop target.
        GameObject eventObj = eventData.pointerEnter;

        if (eventObj == null)
        {
            CharacterSelectManager.Instance.EndDragCard(null);
            return;
        }

        if (eventObj.gameObject.tag == "Card" || eventObj.gameObject.tag == "Slot")
        {
            CharacterSelectManager.Instance.EndDragCard(eventObj.transform);
        }
        else
        {
            CharacterSelectManager.Instance.EndDragCard(null);
        }
    }
}
