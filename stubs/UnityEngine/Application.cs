// Stand-in for Unity's Application and Screen: fixed device values, with URL opens, quit and pause recorded for the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxEditor = 16,
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Korean = 23,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed portrait one, while Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        static string dataPath = Path.Combine(AppContext.BaseDirectory, "persistent");

        public static NetworkReachability internetReachabilityOverride { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static List<string> OpenedURLs { get; } = new List<string>();
        public static event Action<string> URLOpened;
        public static event Action Quitting;
        public static bool QuitRequested { get; set; }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => internetReachabilityOverride;

        // The game assembly's informational version without build metadata ("1.0.0+abc" -> "1.0.0").
        public static string version
        {
            get
            {
                Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");
                string v = game?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                // Without a Game assembly or an informational version this gives 1.0.0, while
                // Unity reads the version from the player settings.
                return string.IsNullOrEmpty(v) ? "1.0.0" : v.Split('+')[0];
            }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }

        // Host: points persistentDataPath (and so PlayerPrefs) at another folder.
        public static void SetPersistentDataPath(string path) { dataPath = Path.GetFullPath(path); }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
            URLOpened?.Invoke(url);
        }

        public static void Quit()
        {
            // Unlike Unity, which shuts the player down, this only sends OnApplicationQuit, saves
            // PlayerPrefs, sets QuitRequested and raises Quitting, and nothing here ends the
            // process.
            Send(EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy), false, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
            Debug.Log("Application.Quit");
            Quitting?.Invoke();
        }

        // Host: the app went to the background (true) or came back (false).
        public static void SendPause(bool pause)
        {
            Send(EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy), true, "OnApplicationPause", pause);
        }

        static void Send(IEnumerable<GameObject> objects, bool enabledOnly, string message, params object[] args)
        {
            foreach (GameObject go in objects.ToList())
                foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
                    if (!enabledOnly || behaviour.enabled)
                        Messages.Call(behaviour, message, args);
        }
    }
}
