// Stand-in for Unity's EventSystems handler interfaces and pointer events, with a host-side injector for clicks and drags.
using System;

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
        public static void Click(GameObject target)
        {
            var data = new PointerEventData { pointerEnter = target };
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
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
