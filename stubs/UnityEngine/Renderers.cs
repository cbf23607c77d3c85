// Stand-in for Unity's renderers, ParticleSystem and CanvasGroup: plain state holders (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public Gradient colorGradient;
        public AnimationCurve widthCurve;
        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        // Takes every given point (positionCount follows the array).
        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;

        [NonSerialized] private float elapsed;
        [NonSerialized] private bool playing;
        [NonSerialized] private int lastTick = -2;

        public bool isPlaying => playing;

        public void Play()
        {
            elapsed = 0f;
            playing = true;
        }

        public void Stop() { playing = false; }

        public bool IsAlive(bool withChildren = true) { return playing && elapsed < duration; }

        internal override void EngineUpdate()
        {
            // Not ticked last frame: the object was (re)enabled, and the system plays on awake.
            if (lastTick != EngineLoop.frameCount - 1)
                Play();
            lastTick = EngineLoop.frameCount;
            if (!playing)
                return;
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
                playing = false;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}
