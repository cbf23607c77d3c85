// Stand-in for Unity's touch Input: the host injects touches, which the scripts see during the following frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> current = new List<Touch>();
        static readonly List<Touch> queued = new List<Touch>();

        public static bool touchSupported => true;

        public static int touchCount => current.Count;

        public static Touch GetTouch(int index) { return current[index]; }

        public static Touch[] touches => current.ToArray();

        // Host side (any thread). Each frame takes at most one queued event per finger, so a Began and an
        // Ended injected together are seen in two successive frames.
        public static void InjectTouch(int fingerId, TouchPhase phase, Vector2 screenPosition)
        {
            lock (queued)
                queued.Add(new Touch { fingerId = fingerId, phase = phase, position = screenPosition });
        }

        // Start of a frame: ended touches go, untouched ones turn Stationary, then queued events apply.
        internal static void BeginFrame()
        {
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++)
            {
                Touch t = current[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                current[i] = t;
            }
            lock (queued)
            {
                var seen = new HashSet<int>();
                for (int i = 0; i < queued.Count;)
                {
                    Touch q = queued[i];
                    if (!seen.Add(q.fingerId))
                    {
                        i++;
                        continue;
                    }
                    queued.RemoveAt(i);
                    int at = current.FindIndex(t => t.fingerId == q.fingerId);
                    if (at < 0 || q.phase == TouchPhase.Began)
                    {
                        q.deltaPosition = Vector2.zero;
                        if (at < 0) current.Add(q);
                        else current[at] = q;
                    }
                    else
                    {
                        q.deltaPosition = q.position - current[at].position;
                        current[at] = q;
                    }
                }
            }
        }

        internal static void Clear()
        {
            current.Clear();
            lock (queued)
                queued.Clear();
        }
    }
}
