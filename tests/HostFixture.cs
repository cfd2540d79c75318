// Runs the game through the same host as `dotnet run --project host`, in process; one game at a time.
using System;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class HostTest : IDisposable
{
    protected HostTest(string serverVersion = null)
    {
        // as a fresh start of the program: no handler of an earlier game stays on the game's static events
        foreach (var t in typeof(TanksMP.UIMain).Assembly.GetTypes())
            if (!t.ContainsGenericParameters)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) f.SetValue(null, null);
        EngineHost.Reset();
        GameHost.ServerPort = 0;
        GameHost.ServerVersion = serverVersion;
        GameHost.PrefsFile = null;
        GameHost.NoInternet = false;
        GameHost.GoogleAccount = "google-user";
        GameHost.FacebookAccount = "fb-user";
        GameHost.Start();
    }

    public void Dispose() => GameHost.Stop();

    protected string Run(params string[] lines)
    {
        string all = "";
        foreach (var l in lines) all += GameHost.Run(l) + "\n";
        return all;
    }

    protected static GameObject Obj(string path) => GameHost.FindPath(path);
    protected static bool Active(string path) { var o = Obj(path); return o != null && o.activeInHierarchy; }
    protected static string TextOf(string path) => Obj(path).GetComponent<Text>().text;

    // Test-id sign-in from the intro to the main window; a new id signs up with the nickname.
    protected void SignIn(string id = "tester", string nick = "Tester")
    {
        Run("click Canvas/IntroPanel/StartButton", "wait 1", "click Canvas/LoginPanel/TestIDButton",
            "type Canvas/TestIDInputPanel/IdInputField " + id, "click Canvas/TestIDInputPanel/ConnectButton", "wait 1");
        if (Active("Canvas/NickNamePanel"))
            Run("type Canvas/NickNamePanel/NickNameInputField " + nick, "click Canvas/NickNamePanel/OkButton", "wait 1");
    }
}
