/*
 * Drives a signed-in game through GameHost and checks each exit and connection-failure path these
 * tests cover: a double Escape, a quit that saves the selections, a dropped or failed Photon
 * connection, quick-play timeouts, a kick from a running game, and a logout kept across starts.
 * Each test begins from the fresh game HostTest builds. It feeds script lines such as key, wait,
 * click and remote to GameHost.Run, then checks object activity, GameHost.Quit, PhotonNetwork
 * state and the captured Log. Several tests depend on the exact lengths of their waits. The last
 * test calls the message-box manager directly.
 */
using Host;
using TanksMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ExitTests : HostTest
{
    [Fact]
    public void EscapeTwiceInTheLobbyExitsAndMailsTheErrors()
    {
        SignIn();
        // A single Escape only shows the press-again panel, and the 1.1 s wait shows that the
        // panel hides itself.
        Run("key Escape");
        Assert.True(Active("Canvas/BackButtonAgainPanel"));
        Run("wait 1.1");
        Assert.False(Active("Canvas/BackButtonAgainPanel"));
        // Logs an error so the exit has error text to put in the mail.
        Debug.LogError("something broke");
        // Two presses 0.5 s apart fall inside the panel's window, so the exit starts and first
        // shows the loading window.
        Run("key Escape", "wait 0.5", "key Escape");
        Assert.True(Active("Managers/ManagersCanvas/LoadingWindow"));
        // The quit is delayed: it has not happened right after the second press, but it has after
        // 0.6 s more.
        Assert.False(GameHost.Quit);
        Run("wait 0.6");
        Assert.True(GameHost.Quit);
        Assert.False(PhotonNetwork.connected);
        // The error text is URL-encoded in the mailto link, so its space appears as %20.
        Assert.Contains(Log, l => l.StartsWith("OpenURL: mailto:") && l.Contains("something%20broke"));
    }

    [Fact]
    public void QuittingSignedInSavesTheSelectionsAndEndsTheSession()
    {
        SignIn();
        string session = Acc.session;
        // Changes a selection slot so that, after a fresh login, load_cursel shows whether the
        // quit saved it.
        Acc.currentSelected[1] = 2;
        Run("key Escape", "key Escape", "wait 1");
        Assert.True(GameHost.Quit);
        // After the quit, the old session gets result code 5 instead of the data.
        Assert.Contains("\"result\":5", Post("load_cursel", "{\"id\":\"tester\",\"session\":\"" + session + "\"}"));
        string login = Post("login", "{\"id\":\"tester\",\"pw\":\"" + dmEncrypt.Encrypt("tester", 10) + "\"}");
        // Cuts the new session out of the raw reply: 11 is the length of "session":" with both
        // quotes, and the split stops at the closing quote.
        session = login.Substring(login.IndexOf("\"session\":\"") + 11).Split('"')[0];
        Assert.Contains("\\u0022rifle\\u0022:2", Post("load_cursel", "{\"id\":\"tester\",\"session\":\"" + session + "\"}"));
    }

    [Fact]
    public void ALostConnectionInTheLobbyShowsAnErrorAndOkExits()
    {
        SignIn();
        Run("remote drop", "wait 0.5");
        Assert.Equal("연결 오류.", BoxText);
        Run("click " + Box + "/OkButton", "wait 1");
        Assert.True(GameHost.Quit);
    }

    [Fact]
    public void QuickPlayWithoutAnAnswerTimesOut()
    {
        SignIn("someone", null);   // a new id before its nickname: Photon is not connected, quick play gets no answer
        // Stops 0.5 s before the loading window clears: the window still shows and no message is
        // up yet.
        Run("click Canvas/MainPanel/QuickPlayButton", "wait 9.5");
        Assert.True(Active("Managers/ManagersCanvas/LoadingWindow"));
        Assert.False(Active(Box));
        // The timeout falls between 9.5 and 10.1 s after the click.
        Run("wait 0.6");
        Assert.False(Active("Managers/ManagersCanvas/LoadingWindow"));
        Assert.Equal("연결 오류.", BoxText);
    }

    [Fact]
    public void QuickPlayWithTheGameServerDownExits()
    {
        SignIn();
        // With the game server stopped, the check before quick play fails: the touch block lifts
        // within 0.2 s and the program quits within 0.7 s.
        GameServer.Server.Stop();
        Run("click Canvas/MainPanel/QuickPlayButton", "wait 0.2");
        Assert.False(Active("Managers/ManagersCanvas/BlockTouchPanel"));
        Run("wait 0.5");
        Assert.True(GameHost.Quit);
    }

    [Fact]
    public void AFailedConnectionShowsTheError()
    {
        // Armed before SignIn, because SignIn's connect is the one that fails.
        PhotonCloud.FailNextConnect = true;
        SignIn();
        Run("wait 0.5");
        Assert.Equal("연결 오류.", BoxText);
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void NoAnswerFromPhotonWithinTwentySecondsShowsTheError()
    {
        PhotonCloud.NoAnswer = true;
        SignIn();
        // The error must not show before 19 s and must show by 20.5 s.
        Run("wait 19");
        Assert.False(Active(Box));
        Run("wait 1.5");
        Assert.Equal("연결 오류.", BoxText);
        Run("wait 1");
        Assert.Single(Log, "대기 시간 만료");   // the wait ends with the error
    }

    [Fact]
    public void KickMeInAGameLeavesToTheLobby()
    {
        SignIn();
        Run("click Canvas/MainPanel/QuickPlayButton", "wait 3");
        Assert.Equal("Map1", SceneManager.GetActiveScene().name);
        // The console command sends the local player back to the Intro scene and the main panel.
        Run("console KickMe", "wait 2");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Assert.True(Active("Canvas/MainPanel"));
        Run("remote drop", "wait 0.5", "click " + Box + "/OkButton", "wait 1");
        Assert.True(GameHost.Quit);   // one "연결 오류.": the scene's earlier UIMain no longer answers the event
    }

    [Fact]
    public void QuitAfterALogoutKeepsLogoutForTheNextStart()
    {
        // Points prefs storage at a temp file so that a later start can read what this run stored.
        string prefs = System.IO.Path.GetTempFileName();
        EngineHost.PrefsFile = prefs;   // as GAME_PREFS_FILE
        // Signs up through the Google button, logs out and quits, so the logout method must be
        // stored by the time the program ends.
        Run("click Canvas/IntroPanel/StartButton", "wait 1", "click Canvas/LoginPanel/GoogleButton", "wait 1",
            "type Canvas/NickNamePanel/NickNameInputField GUser", "click Canvas/NickNamePanel/OkButton", "wait 1",
            "click Canvas/MainPanel/LogoutButton", "wait 1", "quit");
        EngineHost.PrefsFile = prefs;   // the next start reads the file
        Assert.Equal("Logout", PlayerPrefs.GetString("LastLoginMethod"));
        System.IO.File.Delete(prefs);
    }

    [Fact]
    public void MessagesQueueAndTheCallbackRunsOnce()
    {
        // Messages queue: each Ok shows the next one.
        var box = dmMessageBoxManager.instance;
        int called = 0;
        box.AddMessage("first", () => called++);
        box.AddMessage("second");
        Assert.Equal("first", BoxText);
        Run("click " + Box + "/OkButton");
        Assert.Equal("second", BoxText);
        // The first message's callback has not run after its own Ok; it runs once the last message
        // closes the box.
        Assert.Equal(0, called);
        Run("click " + Box + "/OkButton");
        Assert.False(Active(Box));
        Assert.Equal(1, called);
        // Pressing Ok again with nothing queued does not run it a second time.
        box.OkButtonPressed();
        Assert.Equal(1, called);

        // The false argument shows the box without its Ok button.
        box.AddMessage("wait", false);
        Assert.True(Active(Box));
        Assert.False(Active(Box + "/OkButton"));

        box.SetBlockTouchPanelEnable(true);
        box.LoadingWindowEnabled(true);
        Assert.True(Active("Managers/ManagersCanvas/BlockTouchPanel"));
        Assert.True(Active("Managers/ManagersCanvas/LoadingWindow"));
        box.SetBlockTouchPanelEnable(false);
        // The loading window can also be hidden through dmLoadingScript, not only through the
        // manager.
        dmLoadingScript.instance.SetEnable(false);
        Assert.False(Active("Managers/ManagersCanvas/BlockTouchPanel"));
        Assert.False(Active("Managers/ManagersCanvas/LoadingWindow"));
    }
}

public class ExitNoInternetTests : HostTest
{
    public ExitNoInternetTests() : base(noInternet: true) { }

    [Fact]
    public void NoInternetAtStartSaysSoAndOkQuitsAtOnce()
    {
        // With no internet at start, the message shows within 0.2 s, and Ok quits without any
        // further wait.
        Run("wait 0.2");
        Assert.Equal("인터넷 연결이 되지 않습니다.", BoxText);
        Run("click " + Box + "/OkButton");
        Assert.True(GameHost.Quit);
    }
}
