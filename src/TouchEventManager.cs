/*
 * Turns Unity's touch list into separate begin, move and end callbacks for each finger id from 0
 * to 4. Each frame, Update reads every touch, stores where a finger began and sends each phase
 * through Raise to that finger's slot in the handler arrays. Raise also computes the drag since
 * the begin position. The public event accessors only add to or remove from those slots, so a
 * subscriber picks its finger through the event name.
 */
using UnityEngine;

/// <summary>
/// Splits the screen touches of fingers 0 to 4 into begin, move and end events, one set of events
/// per finger id.
/// </summary>
public class TouchEventManager : MonoBehaviour
{
    /// <summary>
    /// Sets the size of every per-finger array; the event accessors below are written out only for
    /// slots 0 to 4.
    /// </summary>
    private const int FINGER_COUNT = 5;

    private TouchEventHandler[] beginEvents = new TouchEventHandler[FINGER_COUNT];
    private TouchEventHandler[] moveEvents = new TouchEventHandler[FINGER_COUNT];
    private TouchEventHandler[] endEvents = new TouchEventHandler[FINGER_COUNT];

    // Where each finger's current touch began; only fingers whose begin was seen send move and end.
    private Vector2[] beganPositions = new Vector2[FINGER_COUNT];
    /// <summary>
    /// Set on Began and cleared on Ended or Canceled, so a second end, or a Moved with no Began
    /// before it, raises nothing.
    /// </summary>
    private bool[] isTouching = new bool[FINGER_COUNT];

    public event TouchEventHandler begin0 { add { beginEvents[0] += value; } remove { beginEvents[0] -= value; } }
    public event TouchEventHandler begin1 { add { beginEvents[1] += value; } remove { beginEvents[1] -= value; } }
    public event TouchEventHandler begin2 { add { beginEvents[2] += value; } remove { beginEvents[2] -= value; } }
    public event TouchEventHandler begin3 { add { beginEvents[3] += value; } remove { beginEvents[3] -= value; } }
    public event TouchEventHandler begin4 { add { beginEvents[4] += value; } remove { beginEvents[4] -= value; } }

    public event TouchEventHandler move0 { add { moveEvents[0] += value; } remove { moveEvents[0] -= value; } }
    public event TouchEventHandler move1 { add { moveEvents[1] += value; } remove { moveEvents[1] -= value; } }
    public event TouchEventHandler move2 { add { moveEvents[2] += value; } remove { moveEvents[2] -= value; } }
    public event TouchEventHandler move3 { add { moveEvents[3] += value; } remove { moveEvents[3] -= value; } }
    public event TouchEventHandler move4 { add { moveEvents[4] += value; } remove { moveEvents[4] -= value; } }

    public event TouchEventHandler end0 { add { endEvents[0] += value; } remove { endEvents[0] -= value; } }
    public event TouchEventHandler end1 { add { endEvents[1] += value; } remove { endEvents[1] -= value; } }
    public event TouchEventHandler end2 { add { endEvents[2] += value; } remove { endEvents[2] -= value; } }
    public event TouchEventHandler end3 { add { endEvents[3] += value; } remove { endEvents[3] -= value; } }
    public event TouchEventHandler end4 { add { endEvents[4] += value; } remove { endEvents[4] -= value; } }

    private void Update()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            int id = touch.fingerId;
            // Fingers past the fifth are ignored.
            if (id < 0 || id >= FINGER_COUNT)
            {
                continue;
            }

            // TouchPhase.Stationary has no case and raises no event.
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    isTouching[id] = true;
                    beganPositions[id] = touch.position;
                    // The position is stored before the event is raised, so a begin event always
                    // reports dx and dy as 0.
                    Raise(beginEvents[id], id, touch.position);
                    break;
                case TouchPhase.Moved:
                    if (isTouching[id])
                    {
                        Raise(moveEvents[id], id, touch.position);
                    }
                    break;
                // A cancelled touch sends the same end event as one that ended normally.
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (isTouching[id])
                    {
                        isTouching[id] = false;
                        Raise(endEvents[id], id, touch.position);
                    }
                    break;
            }
        }
    }

    private void Raise(TouchEventHandler handler, int id, Vector2 position)
    {
        if (handler != null)
        {
            // The drag is measured from beganPositions: a touch that began at (100, 200) and is
            // now at (130, 180) gives dx 30 and dy -20.
            handler(id, position.x, position.y, position.x - beganPositions[id].x, position.y - beganPositions[id].y);
        }
    }
}
