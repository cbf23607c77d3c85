// Stand-in for Unity's SceneManager: scenes are builders registered by the host, loaded at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress { get; private set; }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static string ActiveSceneName { get; private set; } = "";

        // Raised after a scene's objects got Awake/OnEnable.
        public static event Action<string> SceneLoaded;

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        // Loaded at the end of the current frame; progress is 1 from then on.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
            return operation;
        }

        public static void LoadScene(string sceneName) { Load(sceneName); }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> next = pending[0];
                pending.RemoveAt(0);
                Load(next.Key);
                next.Value.Complete();
            }
        }

        // Unloads every root not marked DontDestroyOnLoad, then builds the scene (an unknown name gives an empty scene).
        static void Load(string name)
        {
            foreach (GameObject go in EngineLoop.objects.ToArray())
                if (!go.destroyed && !go.dontDestroy && go.transform.parent == null)
                    Lifecycle.DestroyNow(go);
            EngineLoop.Compact();
            ActiveSceneName = name;
            if (builders.TryGetValue(name, out Action build))
                SceneBuilder.Build(build);
            else
                Debug.LogWarning("Scene '" + name + "' has no builder; it is empty.");
            SceneLoaded?.Invoke(name);
        }

        internal static void Clear()
        {
            pending.Clear();
            ActiveSceneName = "";
        }
    }
}
