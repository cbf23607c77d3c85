// Stand-in for Unity's EventSystems handler interfaces and pointer events, with a host-side injector for clicks and drags.
using System;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    // Host side: delivers what Unity's EventSystem would after a raycast hit on the given objects.
    public static class PointerInput
    {
        // A press on the target lands on the topmost raycast-target graphic over it, as Unity's raycast picks it.
        public static void Click(GameObject target)
        {
            GameObject hit = Over(target);
            var data = new PointerEventData { pointerEnter = hit };
            Send<IPointerClickHandler>(hit, h => h.OnPointerClick(data));
        }

        // Layout is not modelled: objects left at their parent's origin are taken as laid out apart, and only a
        // later sibling placed over the target is drawn over it (an active, enabled raycast-target Graphic
        // whose rect holds the target's position).
        static GameObject Over(GameObject target)
        {
            Transform t = target.transform, parent = t.parent;
            for (int i = parent == null ? -1 : parent.childCount - 1; i >= 0 && parent.GetChild(i) != t; i--)
            {
                Transform s = parent.GetChild(i);
                if (s is RectTransform r && r.localPosition != Vector3.zero && s.gameObject.activeInHierarchy
                    && s.GetComponent<Graphic>() is Graphic g && g.enabled && g.raycastTarget
                    && Math.Abs(r.localPosition.x - t.localPosition.x) <= r.sizeDelta.x / 2
                    && Math.Abs(r.localPosition.y - t.localPosition.y) <= r.sizeDelta.y / 2)
                    return s.gameObject;
            }
            return target;
        }

        public static void Drag(GameObject source, GameObject dropTarget, Vector2 screenPosition)
        {
            var data = new PointerEventData { position = screenPosition, pressPosition = screenPosition, pointerEnter = source };
            Send<IBeginDragHandler>(source, h => h.OnBeginDrag(data));
            Send<IDragHandler>(source, h => h.OnDrag(data));
            data.pointerEnter = dropTarget;
            Send<IEndDragHandler>(source, h => h.OnEndDrag(data));
        }

        // Like ExecuteEvents: only an active object, only enabled behaviours; a throwing handler is logged.
        static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return;
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour is T handler && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    try { call(handler); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
