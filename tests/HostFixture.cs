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
}
