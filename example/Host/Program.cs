// The start: runs the server stand-in and the game's scenes in real time, driven by commands on standard input.
using System.Collections.Concurrent;
using System.Diagnostics;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the host's state between frames; Main owns the frame loop, and every command runs on the
/// loop's thread through Run, so the fields need no locking except the queue.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed for any unknown command word; the NAME#N form is resolved by HostUi.Matches.
    /// </summary>
    const string Help = "commands: show | click NAME | type NAME TEXT | set NAME VALUE | drag NAME NAME | touch X Y [SECONDS] | swipe X Y DX | wait SECONDS | network on|off | scene | quit"
        + " (NAME#N: the N-th object of that name, in the order show lists them)";

    /// <summary>
    /// Filled by the reader thread and drained by the frame loop; a null entry marks the end of
    /// standard input.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    /// <summary>
    /// The popups active at the last check, so WatchPopups reports only the ones that turn active
    /// later.
    /// </summary>
    static readonly HashSet<GameObject> shownPopups = new HashSet<GameObject>();
    /// <summary>
    /// Clock seconds before which no command is taken; the frames keep stepping meanwhile.
    /// </summary>
    static double waitUntil;
    /// <summary>
    /// The end time and position of the one held touch; a later held touch replaces it.
    /// </summary>
    static (double time, Vector2 at)? release;
    static bool quit;

    public static int Main(string[] args)
    {
        string scene = "TempIntro";
        bool startServer = true;
        string ports = Environment.GetEnvironmentVariable("HOST_PORTS") ?? "6092,6091,6090";
        // Any argument other than the two flags is taken as the scene name, the last one winning;
        // "--ports 7000,7001,7002 Intro" sets both ports and scene.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--no-server")
                startServer = false;
            else if (args[i] == "--ports" && i + 1 < args.Length)
                ports = args[++i];
            else
                scene = args[i];
        }
        // "0" picks free ports, else "web,matching,battle".
        int[] port = ports == "0" ? new[] { 0, 0, 0 } : ports.Split(',').Select(int.Parse).ToArray();

        GameServer server = null;
        if (startServer)
        {
            server = new GameServer(new ServerOptions
            {
                WebPort = port[0], MatchingPort = port[1], BattlePort = port[2],
                NoteMapRoot = Path.Combine(AppContext.BaseDirectory, "Resources", "NoteMap"),
            });
            server.Start();
            // Reads the ports back from the started server, so the ports asked for with "0" are
            // printed as the ones really used.
            port = new[] { server.WebPort, server.MatchingPort, server.BattlePort };
        }
        // Without a local server these are only the ports that were asked for.
        Console.WriteLine("[server] web 127.0.0.1:" + port[0] + "  matching 127.0.0.1:" + port[1] + "  battle 127.0.0.1:" + port[2] + (startServer ? "" : " (not started here)"));

        Application.SetPersistentDataPath(Environment.GetEnvironmentVariable("HOST_DATA") ?? ".hostdata");
        // The tutorial's scene is not part of this project, so this device has seen it.
        if (PlayerPrefs.GetInt("Tutorial") == 0)
            PlayerPrefs.SetInt("Tutorial", 1);

        // Seeding the set with the popups the new scene starts with keeps WatchPopups from
        // printing the whole scene's popups as newly shown.
        SceneManager.SceneLoaded += name =>
        {
            Console.WriteLine("[scene] " + name);
            shownPopups.Clear();
            shownPopups.UnionWith(HostUi.Popups());
        };
        Application.URLOpened += url => Console.WriteLine("[url] " + url);
        Application.Quitting += () => Console.WriteLine("[quit] Application.Quit");
        LocalNotification.Changed += change => Console.WriteLine("[notification] " + change);

        // Must come before LoadScene, which looks the name up among the registered scenes.
        GameScenes.Register();
        // Only the Intro scene is pointed at these ports; other scenes keep their own addresses.
        if (scene == "Intro")
            Settings.PointAt("127.0.0.1", port[0], port[1], port[2]);
        SceneManager.LoadScene(scene);

        // ReadLine blocks, so it runs off the frame loop; as a background thread it does not keep
        // the process alive once Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Enqueue(line);
            commands.Enqueue(null);
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        // endAt stays at MaxValue until input ends, then gives the last commands one more second
        // of frames.
        double last = 0, endAt = double.MaxValue;
        while (!quit && !Application.QuitRequested && clock.Elapsed.TotalSeconds < endAt)
        {
            double now = clock.Elapsed.TotalSeconds;
            // One command a frame, so each sees the frames before it run (Start included).
            if (now >= waitUntil && commands.TryDequeue(out string line))
            {
                // Input closing at 5.2 s lets the loop run on until 6.2 s.
                if (line == null)
                    endAt = now + 1.0;
                else
                    Run(line.Trim(), now);
            }
            // The held touch is released by the loop, not by Run, since its time falls on a later
            // frame.
            if (release is (double time, Vector2 at) && now >= time)
            {
                Input.InjectTouch(0, TouchPhase.Ended, at);
                release = null;
            }
            // Caps the step at 0.1 s, so a slow command or sleep of 0.35 s advances the engine by
            // only 0.1 s.
            EngineLoop.Step((float)Math.Min(now - last, 0.1));
            last = now;
            WatchPopups();
            // Aims at 20 ms frames: a frame whose work took 7 ms sleeps 13 ms, one that took 25 ms
            // does not sleep.
            int rest = 20 - (int)((clock.Elapsed.TotalSeconds - now) * 1000);
            if (rest > 0)
                Thread.Sleep(rest);
        }
        // Quit is called here only when the game has not already asked for it.
        if (!Application.QuitRequested)
            Application.Quit();
        server?.Dispose();
        return 0;
    }

    /// <summary>
    /// Runs one command line; a missing argument, a bad number or an object that is not found is
    /// printed after "!" and the loop goes on, while any other exception leaves Run.
    /// </summary>
    static void Run(string line, double now)
    {
        // Split into at most three words, so "type NAME TEXT" keeps the spaces inside TEXT.
        string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        Console.WriteLine("> " + line);
        try
        {
            switch (w[0])
            {
                case "show": HostUi.Show(Console.Out); break;
                case "click": HostUi.Click(w[1]); break;
                case "type": HostUi.Type(w[1], w.Length > 2 ? w[2] : ""); break;
                case "set": HostUi.SetValue(w[1], w[2]); break;
                case "drag": HostUi.Drag(w[1], w[2]); break;
                case "touch":
                    // Split again in full, since the three-word split would join Y and SECONDS.
                    string[] t = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (t.Length > 3)
                    {
                        // Held: the finger goes down now and up once the seconds have passed.
                        release = (now + double.Parse(t[3]), new Vector2(float.Parse(t[1]), float.Parse(t[2])));
                        // Only Began goes in now; the frame loop injects Ended at the same point
                        // once the time is reached.
                        Input.InjectTouch(0, TouchPhase.Began, release.Value.at);
                    }
                    else
                        HostUi.Touch(float.Parse(t[1]), float.Parse(t[2]), 0f);
                    break;
                case "swipe":
                    string[] xy = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    HostUi.Touch(float.Parse(xy[1]), float.Parse(xy[2]), float.Parse(xy[3]));
                    break;
                // Only delays the next command; a wait issued while waiting replaces the earlier
                // end time.
                case "wait": waitUntil = now + double.Parse(w[1]); break;
                // Any word other than "off" switches the network back on.
                case "network": Application.internetReachabilityOverride = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
                case "scene": Console.WriteLine(SceneManager.ActiveSceneName); break;
                case "quit": quit = true; break;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
        {
            Console.WriteLine("! " + e.Message);
        }
    }

    // Prints the popups that turned active since the last frame (only the outermost of a newly shown group).
    static void WatchPopups()
    {
        List<GameObject> active = HostUi.Popups().ToList();
        // A popup is printed unless one of its ancestors also turned active now; a panel opening
        // with its own popup child prints once, while a popup appearing inside a panel already
        // shown prints on its own.
        foreach (GameObject go in active.Where(go => !shownPopups.Contains(go)))
            if (!HostUi.Ancestors(go).Any(a => active.Contains(a) && !shownPopups.Contains(a)))
                Console.WriteLine("[popup] " + HostUi.PathOf(go));
        // Replacing the snapshot each frame means a popup that hides and shows again is printed
        // again.
        shownPopups.Clear();
        shownPopups.UnionWith(active);
    }
}

// Finding, reading and driving scene objects by name, for the host's commands and the tests.
public static class HostUi
{
    public static string PathOf(GameObject go)
    {
        // Builds the path from the root down, for example "Canvas/Shop/ShopCard".
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    public static IEnumerable<GameObject> Ancestors(GameObject go)
    {
        // Yields the nearest parent first and never the object itself.
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            yield return t.gameObject;
    }

    /// <summary>
    /// activeInHierarchy leaves out the children of hidden objects; the order of AllGameObjects is
    /// the order show lists and #N counts.
    /// </summary>
    public static IEnumerable<GameObject> Active() { return EngineLoop.AllGameObjects.Where(go => go.activeInHierarchy); }

    public static IEnumerable<GameObject> Popups()
    {
        // Objects with a Text are left out, so labels such as popupText are not taken for popups.
        return Active().Where(go => go.name.Contains("popup", StringComparison.OrdinalIgnoreCase) && go.GetComponent<Text>() == null);
    }

    static bool Named(GameObject go, string name)
    {
        string path = PathOf(go);
        // Matches the whole path or a suffix that starts after a "/": "Shop/ShopCard" matches
        // "Canvas/Shop/ShopCard", but "Card" does not match "ShopCard".
        return path == name || path.EndsWith("/" + name);
    }

    // The active object with a T whose name or path ends with `name` (null when there is none);
    // `name#N` is the N-th such object, in the order `show` lists them.
    public static T Find<T>(string name) where T : Component
    {
        // Objects without a T are dropped before indexing, so #N counts only the objects that have
        // one.
        return Matches(name, out int n).Select(go => go.GetComponent<T>()).Where(c => c != null).ElementAtOrDefault(n);
    }

    public static GameObject Find(string name)
    {
        return Matches(name, out int n).ElementAtOrDefault(n);
    }

    static IEnumerable<GameObject> Matches(string name, out int index)
    {
        int at = name.LastIndexOf('#');
        index = 0;
        // "Row#2" gives index 1 and the name "Row"; "Row#0", "#2" or "Row#x" keeps the whole
        // string as the name with index 0.
        if (at > 0 && int.TryParse(name[(at + 1)..], out int n) && n > 0)
        {
            index = n - 1;
            name = name[..at];
        }
        return Active().Where(go => Named(go, name));
    }

    static GameObject Require(string name)
    {
        // A match with a Button comes first, so a name shared by a label and a button reaches the
        // button.
        return (Find<Button>(name)?.gameObject ?? Find(name)) ?? throw new InvalidOperationException("no active object named " + name);
    }

    public static void Click(string name) { PointerInput.Click(Require(name)); }

    public static void Type(string name, string text)
    {
        (Find<InputField>(name) ?? throw new InvalidOperationException("no active input field " + name)).text = text;
    }

    public static void SetValue(string name, string value)
    {
        // A slider is tried before a dropdown; a value that does not parse throws a
        // FormatException, which Run reports.
        if (Find<Slider>(name) is Slider slider)
            slider.value = float.Parse(value);
        else if (Find<Dropdown>(name) is Dropdown dropdown)
            dropdown.value = int.Parse(value);
        else
            throw new InvalidOperationException("no active slider or dropdown " + name);
    }

    public static void Drag(string source, string target)
    {
        GameObject to = Require(target);
        Vector3 p = to.transform.position;
        // Turns the target's world position into screen pixels at 100 per unit from the screen
        // centre: (1.5, -2) on a 1080x1920 screen gives (690, 760).
        PointerInput.Drag(Require(source), to, new Vector2(p.x * 100f + Screen.width / 2f, p.y * 100f + Screen.height / 2f));
    }

    // A tap (dx 0) or a swipe by dx pixels, one touch phase per frame.
    public static void Touch(float x, float y, float dx)
    {
        Input.InjectTouch(0, TouchPhase.Began, new Vector2(x, y));
        if (dx != 0f)
            Input.InjectTouch(0, TouchPhase.Moved, new Vector2(x + dx, y));
        Input.InjectTouch(0, TouchPhase.Ended, new Vector2(x + dx, y));
    }

    public static void Show(TextWriter output)
    {
        // One object can print several lines, one for each kind of control it carries; popups
        // follow in a list of their own.
        foreach (GameObject go in Active())
        {
            string path = PathOf(go);
            if (go.GetComponent<Text>() is Text text && text.enabled)
                output.WriteLine("text     " + path + " = \"" + text.text + "\"");
            if (go.GetComponent<InputField>() is InputField input)
                output.WriteLine("input    " + path + " = \"" + input.text + "\"");
            if (go.GetComponent<Button>() is Button button)
                output.WriteLine("button   " + path + (button.interactable && button.enabled ? "" : " (off)"));
            if (go.GetComponent<Slider>() is Slider slider)
                output.WriteLine("slider   " + path + " = " + slider.value);
            if (go.GetComponent<Dropdown>() is Dropdown dropdown)
                output.WriteLine("dropdown " + path + " = " + dropdown.value);
        }
        foreach (GameObject go in Popups())
            output.WriteLine("popup    " + PathOf(go));
    }
}
