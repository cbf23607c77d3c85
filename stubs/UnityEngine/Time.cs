// Stand-in for Unity's Time: simulated frame time set by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        // Never 0: the scripts loop on `t += k * Time.deltaTime`. Inside FixedUpdate it is fixedDeltaTime.
        public static float deltaTime { get; internal set; } = 0.02f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float time => EngineLoop.time;
    }
}
