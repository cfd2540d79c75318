// Runs the game through the same host as `dotnet run --project host`, in process; one game at a time.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Host;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class HostTest : IDisposable
{
    protected const string Box = "Managers/ManagersCanvas/MessageBox";
    // every line the game logs in this test (Debug.Log, OpenURL, the stand-ins' prints)
    protected readonly List<string> Log = new List<string>();

    protected HostTest(string serverVersion = null, bool noInternet = false)
    {
        // as a fresh start of the program: no handler of an earlier game stays on the game's static events
        foreach (var t in typeof(TanksMP.UIMain).Assembly.GetTypes())
            if (!t.ContainsGenericParameters)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) f.SetValue(null, null);
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        EngineHost.Reset();
        GameHost.ServerVersion = serverVersion;
        GameHost.NoInternet = noInternet;
        GameHost.GoogleAccount = "google-user";
        GameHost.FacebookAccount = "fb-user";
        GameHost.Start();
        Application.logMessageReceived += (m, s, t) => Log.Add(m);
    }

    public void Dispose() => GameHost.Stop();

    protected string Run(params string[] lines)
    {
        string all = "";
        foreach (var l in lines) all += GameHost.Run(l) + "\n";
        return all;
    }

    protected static Room R => PhotonNetwork.room;
    protected static GameManager GM => GameManager.GetInstance();
    protected static dmAccountDataManager Acc => dmAccountDataManager.instance;
    protected static Player Me => GM.localPlayer;
    protected static GameObject Obj(string path) => GameHost.FindPath(path);
    protected static bool Active(string path) { var o = Obj(path); return o != null && o.activeInHierarchy; }
    protected static string TextOf(string path) => Obj(path).GetComponent<Text>().text;
    protected static string BoxText => TextOf(Box + "/Frame/MessageText");

    // another device talking to the game server
    protected static string Post(string endpoint, string packet)
    {
        using var http = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["packet"] = packet });
        return http.PostAsync("http://" + GameServer.Server.Url + "/" + endpoint, form).Result.Content.ReadAsStringAsync().Result;
    }

    // Test-id sign-in from the intro to the main window; a new id signs up with the nickname (none: stays at the nickname panel).
    protected void SignIn(string id = "tester", string nick = "Tester")
    {
        Run("click Canvas/IntroPanel/StartButton", "wait 1", "click Canvas/LoginPanel/TestIDButton",
            "type Canvas/TestIDInputPanel/IdInputField " + id, "click Canvas/TestIDInputPanel/ConnectButton", "wait 1");
        if (nick != null && Active("Canvas/NickNamePanel"))
            Run("type Canvas/NickNamePanel/NickNameInputField " + nick, "click Canvas/NickNamePanel/OkButton", "wait 1");
    }

    // Signed in (then inLobby), creates a room of the mode (0 team deathmatch, 1 zombie), started with the remote player bob in team 1.
    protected void StartGameWithBob(int mode = 0, Action inLobby = null)
    {
        SignIn();
        inLobby?.Invoke();
        Run("click Canvas/MainPanel/CreateRoomButton", "select Canvas/CreateRoomPanel/Dropdown_GameMode " + mode,
            "click Canvas/CreateRoomPanel/CreateButton", "wait 3", "remote join bob", "remote team bob 1", "remote spawn bob", "wait 5");
    }
}
