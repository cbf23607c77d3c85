// Stand-in for Unity's coroutine scheduler and yield instructions, driven by the simulated frames of EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // The wait is kept by the coroutine, so one instance can be yielded again and again.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Poll, Child }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal int frame;
        internal double until;
        internal object waitOn;
        internal List<Coroutine> waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public partial class MonoBehaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        // Runs at once up to the first yield; the coroutine belongs to this behaviour.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // Only parameterless methods are found here, while Unity also offers a form that
            // passes one argument to the named coroutine.
            MethodInfo m = Messages.Find(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return StartCoroutine(routine);
        }

        // Stops the coroutine started with this very enumerator.
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            foreach (Coroutine co in routines.ToArray())
                if (ReferenceEquals(co.routine, routine))
                    Coroutines.End(co);
        }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            owner.routines.Add(co);
            all.Add(co);
            Advance(co);
            return co;
        }

        // A coroutine may stop itself; it then runs on to its next yield and ends there.
        static void Advance(Coroutine co)
        {
            if (co.done)
                return;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(co);
                return;
            }
            if (co.done)
                return;
            if (!more)
            {
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            co.waitOn = null;
            co.wait = Coroutine.Wait.Frame;
            co.frame = EngineLoop.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w when w.seconds > 0f:
                    co.wait = Coroutine.Wait.Seconds;
                    co.until = EngineLoop.exactTime + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.wait = Coroutine.Wait.EndOfFrame;
                    co.frame = EngineLoop.frameCount + (inEndOfFrame ? 1 : 0);
                    break;
                case Coroutine child when !child.done:
                    WaitFor(co, child);
                    break;
                case AsyncOperation op when !op.isDone:
                case CustomYieldInstruction _:
                    co.wait = Coroutine.Wait.Poll;
                    co.waitOn = y;
                    break;
                case IEnumerator nested:
                    Coroutine started = Start(co.owner, nested);
                    if (!started.done && !co.done)
                        WaitFor(co, started);
                    break;
            }
        }

        static void WaitFor(Coroutine co, Coroutine child)
        {
            co.wait = Coroutine.Wait.Child;
            co.waitOn = child;
            (child.waiters ??= new List<Coroutine>()).Add(co);
        }

        // Completed (or failed): the routines waiting for it go on at once.
        static void Finish(Coroutine co)
        {
            End(co);
            if (co.waiters == null)
                return;
            foreach (Coroutine w in co.waiters.ToArray())
                if (!w.done && w.wait == Coroutine.Wait.Child && w.waitOn == co)
                    Advance(w);
        }

        // Stopped: removed without resuming anyone, as in Unity.
        internal static void End(Coroutine co)
        {
            if (co.done)
                return;
            co.done = true;
            all.Remove(co);
            co.owner.routines.Remove(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in owner.routines.ToArray())
                End(co);
        }

        // After Update: null, WaitForSeconds and polled waits (a polled wait from the next frame on, as a null one).
        internal static void RunFrame()
        {
            foreach (Coroutine co in all.ToArray())
            {
                if (co.done)
                    continue;
                switch (co.wait)
                {
                    case Coroutine.Wait.Frame:
                        if (EngineLoop.frameCount >= co.frame) Advance(co);
                        break;
                    case Coroutine.Wait.Seconds:
                        if (EngineLoop.exactTime >= co.until - 1e-7) Advance(co);
                        break;
                    case Coroutine.Wait.Poll:
                        if (EngineLoop.frameCount < co.frame)
                            break;
                        bool waiting;
                        try
                        {
                            waiting = co.waitOn is CustomYieldInstruction custom ? custom.keepWaiting : !((AsyncOperation)co.waitOn).isDone;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            End(co);
                            break;
                        }
                        if (!waiting) Advance(co);
                        break;
                }
            }
        }

        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            try
            {
                foreach (Coroutine co in all.ToArray())
                    if (!co.done && co.wait == Coroutine.Wait.EndOfFrame && EngineLoop.frameCount >= co.frame)
                        Advance(co);
            }
            finally
            {
                inEndOfFrame = false;
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in all.ToArray())
                End(co);
        }
    }
}
