// Stand-in for Unity's Animator: a per-object table of named states with lengths and exits, and state-machine behaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // One row of the state table: after `length` seconds (> 0) the animator moves on to `next` ("" = no state).
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public float length;
        public string next;
    }

    public struct AnimatorStateInfo
    {
        private readonly string name;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            this.name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        public float normalizedTime { get; }

        /// <summary>
        /// This matches the plain state name only, while Unity's IsName also accepts the full path
        /// with the layer name in front.
        /// </summary>
        public bool IsName(string name) { return !string.IsNullOrEmpty(this.name) && this.name == name; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        /// <summary>
        /// Every behaviour in this list hears every state change, always with layer 0, while in
        /// Unity a StateMachineBehaviour gets callbacks only for the state or state machine it sits
        /// on.
        /// </summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        [NonSerialized] private string current = "";
        [NonSerialized] private float time;

        public float speed { get; set; } = 1f;

        // Transitions are immediate here, whatever the duration.
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Go(stateName, 0f); }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Go(stateName, 0f); }

        public void Play(string stateName) { Go(stateName, 0f); }

        public void Play(string stateName, int layer, float normalizedTime) { Go(stateName, normalizedTime * Length(stateName)); }

        /// <summary>
        /// The layer index is ignored, since the stub keeps a single layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(); }

        internal void Rewind() { current = ""; time = 0f; }

        internal override void EngineUpdate()
        {
            float length = Length(current);
            if (current == "" || length <= 0f)
                return;
            time += Time.deltaTime * speed;
            if (time >= length)
                Go(Find(current).next ?? "", time - length);
        }

        // A name missing from the table still becomes the current state (length 0: it never times out), so IsName works.
        void Go(string stateName, float startTime)
        {
            stateName = stateName ?? "";
            string previous = current;
            AnimatorStateInfo left = Info();
            current = stateName;
            time = startTime;
            if (stateName == previous)
                return;
            if (stateName != "")
            {
                AnimatorStateInfo entered = Info();
                foreach (StateMachineBehaviour b in behaviours.ToArray())
                    if (b != null) b.OnStateEnter(this, entered, 0);
            }
            if (previous != "")
                foreach (StateMachineBehaviour b in behaviours.ToArray())
                    if (b != null) b.OnStateExit(this, left, 0);
        }

        AnimatorState Find(string stateName) { return states.Find(s => s != null && s.name == stateName); }

        float Length(string stateName)
        {
            AnimatorState s = Find(stateName);
            return s != null ? s.length : 0f;
        }

        AnimatorStateInfo Info()
        {
            float length = Length(current);
            return new AnimatorStateInfo(current, length, length > 0f ? time / length : 0f);
        }
    }
}
