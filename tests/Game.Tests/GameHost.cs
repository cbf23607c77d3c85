using System.Diagnostics;
using System.Reflection.Emit;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game as the host runs it: a fresh engine, device folder and server stand-in on free loopback ports,
// the host's scene builders, and the host's commands for finding and driving objects.
public sealed class GameHost : IDisposable
{
    public GameServer Server { get; }
    public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameHost()
    {
        EngineLoop.Reset();
        // The game's static data holders start empty, as in a freshly started app.
        // (ConstructorInfo.Invoke on a type initializer only makes sure it ran once, so it is called from IL.)
        DynamicMethod rerun = new DynamicMethod("RerunTypeInitializers", null, null, typeof(GameHost).Module, true);
        ILGenerator il = rerun.GetILGenerator();
        foreach (Type holder in new[] { typeof(UserData), typeof(ShopData), typeof(CharacterInfoData), typeof(ChestInfoData), typeof(GameData) })
            il.Emit(OpCodes.Call, holder.TypeInitializer);
        il.Emit(OpCodes.Ret);
        rerun.CreateDelegate<Action>()();
        Application.SetPersistentDataPath(DataPath);
        Server = new GameServer(new ServerOptions
        {
            WebPort = 0, MatchingPort = 0, BattlePort = 0,
            NoteMapRoot = Path.Combine(AppContext.BaseDirectory, "Resources", "NoteMap"),
        });
        Server.Start();
        GameScenes.Register();
    }

    public void Load(string scene) { SceneManager.LoadScene(scene); }

    // The developer login (TempIntro) as userId on a device that has seen the tutorial, typed and sent.
    public void DeveloperLogin(string userId)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        Load("TempIntro");
        RunFor(0.1f);
        Type("idInput", userId);
        Type("nameInput", "Tester");
        foreach (string server in new[] { "battle", "matching", "web" })
            Type(server + "IpInput", "127.0.0.1");
        Type("battlePortInput", Server.BattlePort.ToString());
        Type("matchingPortInput", Server.MatchingPort.ToString());
        Type("webPortInput", Server.WebPort.ToString());
        Click("startButton");
    }

    public void StartDeveloperLogin() { DeveloperLogin("u-1001"); }

    // DeveloperLogin, then until the lobby's matching link has said CONNECT (matching can start from then on).
    public void EnterLobby(string userId = "u-1001")
    {
        DeveloperLogin(userId);
        Assert.True(RunUntil(() => Server.MatchingReceived.Any(l => l.Contains("\"protocol\":\"CONNECT\"")), 20f), "no CONNECT from the lobby");
    }

    // A serialized (private) field, as the inspector shows it.
    public static T F<T>(object o, string field) { return (T)GameScenes.Get(o, field); }

    // The active rows of type T made from templates at run time.
    public static List<T> Rows<T>() where T : Component
    {
        return EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy && g.name.EndsWith("(Clone)")).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
    }

    // For the production intro: the build's addresses point at this server.
    public void PointAtServer() { Settings.PointAt("127.0.0.1", Server.WebPort, Server.MatchingPort, Server.BattlePort); }

    public GameObject Find(string name) { return HostUi.Find(name); }

    public T Find<T>(string name) where T : Component { return HostUi.Find<T>(name); }

    public void Click(string name) { HostUi.Click(name); }

    public void Type(string name, string text) { HostUi.Type(name, text); }

    public void RunFor(float seconds) { RunUntil(() => false, seconds); }

    // Steps 20 ms frames, never ahead of real time (the servers answer in real time), until cond holds.
    public bool RunUntil(Func<bool> cond, float maxSeconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        float start = EngineLoop.time;
        while (!cond())
        {
            if (EngineLoop.time - start >= maxSeconds)
                return false;
            EngineLoop.Step(0.02f);
            double ahead = EngineLoop.time - start - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        return true;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Server.Dispose();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
