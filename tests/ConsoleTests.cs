/*
 * Exercises the debug console. A typed line is split into a command name and arguments, matched
 * against the commands of the loaded scene, converted to the parameter types, and run. Lobby
 * commands change account, shop, FPS counter and chat state. Game commands change room properties,
 * the local player and spawned objects, and once a game runs a lobby command is unknown. Effects
 * are read through account fields, UI text, the log or scene objects. Some tests sign out and in
 * again to check that a value was saved.
 */
using System.Linq;
using CodeStage.AdvancedFPSCounter;
using Opencoding.Console;
using TanksMP;
using UnityEngine;
using Xunit;

public class ConsoleTests : HostTest
{

    [Fact]
    public void ATypedLineRunsTheLoadedScenesCommandWithConvertedArguments()
    {
        SignIn();
        Run("click Canvas/MainPanel/ConsoleButton");
        Assert.True(DebugConsole.Instance.IsVisible);
        // Failures come back as Run's returned text: an unknown name, a wrong argument count and
        // an unconvertible argument each give an error and leave coin at 0.
        Assert.StartsWith("error: unknown", Run("console Nope 1"));
        Assert.StartsWith("error: SetCoin takes 1", Run("console SetCoin"));
        Assert.StartsWith("error: argument 1", Run("console SetCoin lots"));
        Assert.Equal(0, (int)Acc.coin);

        // A JSON argument and a quoted string with a space each arrive as a single argument.
        Run("console SetCoin 42", "console TestLoadFromJson {\"character\":2,\"pistol\":1}", "console SetNickname \"Neo Two\"");
        Assert.Equal(42, (int)Acc.coin);
        // Only the keys given change: character fills slot 0, pistol fills slot 2, and slot 1
        // stays 0.
        Assert.Equal(new[] { 2, 0, 1 }, Acc.currentSelected.Take(3).Select(v => (int)v));
        Assert.Equal("Neo Two", (string)Acc.nickname);
    }

    [Fact]
    public void LobbyCommandsChangeAndSaveAccountAndShopValues()
    {
        SignIn();
        Run("click Canvas/MainPanel/ShopButton", "console SetCash 20");
        Assert.Equal("20", TextOf("Canvas/ShopPanel/CashText"));
        Run("console GiveMoney");
        // GiveMoney's coin shows grouped with commas.
        Assert.Equal("10,000,000", TextOf("Canvas/ShopPanel/CoinText"));
        Run("console SetAllLock false", "console SaveShopStateToJson", "console TestSaveToJson");
        Assert.False(dmShopScript.instance.items[0, 1].isLocked);
        // One logged shop entry holds tab 5, item 3, and TestSaveToJson's output is the last log
        // line.
        Assert.Contains(Log, l => l.Contains("{\"tab\":5,\"item\":3,"));
        Assert.Contains("{\"character\":0,", Log[^1]);

        Run("click Canvas/ShopPanel/ExitShopButton", "click Canvas/MainPanel/LogoutButton", "wait 1");
        SignIn();
        // Cash set through the console survives logout and sign-in.
        Assert.Equal(20, (int)Acc.cash);
    }

    [Fact]
    public void FpsCounterModeTakesThreeLettersOfTOrF()
    {
        SignIn();
        var fps = Object.FindObjectOfType<AFPSCounter>();
        // The mode gives one letter per counter in the order FPS, memory, device; t or T turns a
        // counter on and any other letter off, so TfX gives on, off, off.
        Run("console SetFPSCounterEnable false", "console SetFPSCounterMode TfX");
        Assert.False(fps.enabled);
        Assert.Equal(new[] { true, false, false }, new[] { fps.fpsCounter.Enabled, fps.memoryCounter.Enabled, fps.deviceInfoCounter.Enabled });
        // Two letters are refused with a log message and leave the counters as they were.
        Run("console SetFPSCounterMode tt");
        Assert.Contains("규격이 맞지않다", Log[^1]);
        Assert.False(fps.memoryCounter.Enabled);

        Run("console SetFPSCounterEnable true", "console SetFPSCounterMode ttt", "wait 1.1");
        // With all three on, the text after a second has three lines; tft drops the memory line.
        Assert.Matches("^FPS: 50\nMemory: [1-9][0-9]* MB\nDevice: .+, [0-9]+ processors$", TextOf("Managers/ManagersCanvas/FPSCounterText"));
        Run("console SetFPSCounterMode tft", "wait 1.1");
        Assert.StartsWith("FPS: 50\nDevice: ", TextOf("Managers/ManagersCanvas/FPSCounterText"));
        Run("console SetFPSCounterEnable false");
        Assert.False(Active("Managers/ManagersCanvas/FPSCounterText"));
    }

    [Fact]
    public void FpsCounterEnableShowsTheFramesPerSecondWhileEnabled()
    {
        SignIn();
        Run("click Canvas/MainPanel/QuickPlayButton", "wait 3");
        Assert.False(Active("Canvas/FPSText"));
        // FPSCounterEnable is a game command with its own text in the game canvas; leaving the
        // room destroys that counter.
        Run("console FPSCounterEnable true", "wait 1.1");
        Assert.Equal("FPS: 50", TextOf("Canvas/FPSText"));
        Run("console FPSCounterEnable false");
        Assert.False(Active("Canvas/FPSText"));
        Run("console FPSCounterEnable true", "key Escape", "click Canvas/ExitGamePanel/LeaveButton", "wait 2");
        Assert.Null(Object.FindObjectOfType<dmFPSCounter>());
    }

    [Fact]
    public void TheGamesConsoleButtonShowsTheConsole()
    {
        SignIn();
        Run("click Canvas/MainPanel/QuickPlayButton", "wait 3", "click Canvas/ConsoleButton");
        Assert.True(DebugConsole.Instance.IsVisible);
    }

    [Fact]
    public void EncryptTestLogsTheRoundTripOfBothCiphers()
    {
        Run("console EncryptTest 한글text");
        // Each cipher's Base64 output decrypts back to the input, non-ASCII text included.
        Assert.Matches("^Encryptor: [A-Za-z0-9+/]+=* -> 한글text$", Log[^2]);
        Assert.Matches("^HttpWWW_form: [A-Za-z0-9+/]+=* -> 한글text$", Log[^1]);
    }

    [Fact]
    public void ChatLinesChannelsAndTheErrorMail()
    {
        SignIn();
        Run("console SendEmail");
        // With no error logged, SendEmail opens nothing; after an error it opens a mailto link
        // holding the error text.
        Assert.DoesNotContain(Log, l => l.StartsWith("OpenURL"));
        Run("console AddPhotonChatLine hello", "console SubscribeChatChannel extra", "wait 0.5");
        Assert.Contains("hello", TextOf("Managers/ManagersCanvas/ChatPanel/ChatScrollImage/ChatTextParent/ChatText"));
        Assert.Contains("extra", dmPhotonChat.instance.chatClient.PublicChannels);
        Debug.LogError("boom");
        Run("console SendEmail");
        Assert.Contains(Log, l => l.StartsWith("OpenURL: mailto:") && l.Contains("boom"));
    }

    [Fact]
    public void GameCommandsChangeRoomProperties()
    {
        StartGameWithBob();
        Assert.StartsWith("error: unknown", Run("console SetCoin 5"));   // a lobby command
        bool open = R.IsOpen;
        Run("console SetWave 3", "console ChangeMaxScore 7", "console ToggleRoomIsOpen", "console SetTimeTo 100",
            "console SetRoundTime", "console SetStartTime", "console SetAllSendRate 12", "console ChangeWorldShader 0", "console MinimapEnable false");
        Assert.Equal(3, R.GetWave());
        Assert.Equal(7, GM.maxScore);
        Assert.Equal(!open, R.IsOpen);
        Assert.Equal(100, R.GetTime());
        Assert.Equal(2, R.CustomProperties["roundtime"]);   // GetRoundTime reads 0 in team deathmatch
        // With no arguments, SetRoundTime and SetStartTime both store 2.
        Assert.Equal(2, R.GetStartTime());
        Assert.Equal(12, PhotonNetwork.sendRateOnSerialize);
        Assert.Equal("Mobile/Diffuse_UFOW", Object.FindObjectOfType<dmMapProperties>().WorldMaterials[0].shader.name);
        Assert.False(GM.ui.minimapScript.gameObject.activeSelf);

        int points = Obj("Canvas").transform.childCount;
        // The second argument is a count: two canvas objects and two armor zones appear, and
        // DestroyAllSpawnedPhotonObject removes the zones.
        Run("console spawnCanvasObject 0 2", "console spawnPhotonObject 1 2");
        Assert.Equal(points + 2, Obj("Canvas").transform.childCount);
        Assert.Equal(2, Object.FindObjectsOfType<dmArmorZoneScript>().Length);
        Run("console DestroyAllSpawnedPhotonObject", "wait 0.1");
        Assert.Empty(Object.FindObjectsOfType<dmArmorZoneScript>());

        // QuitRoom returns to the Intro scene.
        Run("console QuitRoom", "wait 1");
        Assert.Equal("Intro", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameCommandsChangeTheLocalPlayer()
    {
        StartGameWithBob();
        Run("console ChangeMovingSpeed 7.5", "console ChangeAttackRange 12", "console SetKill 5", "console SetHealth 50",
            "console SetAmmo 7", "console EnableSeeThrough true", "console tp");
        Assert.Equal(7.5f, (float)Me.moveSpeed);
        Assert.Equal(12f, (float)Me.attackRange);
        Assert.Equal(5, Me.photonView.GetKill());
        Assert.Equal(50, Me.photonView.GetHealth());
        Assert.Equal(7, (int)Me.ammo);
        Assert.Equal(new Color(1, 1, 1, 1), Me.characterRenderers[0].material.GetColor("_SeeThroughColor"));
        // tp moves the player to (37, 0, 37); TestMode then raises health to 1000000 and ammo to
        // 999999.
        Assert.Equal(new Vector3(37, 0, 37), Me.transform.position);
        Run("console TestMode");
        Assert.Equal(1000000, Me.photonView.GetHealth());
        Assert.Equal(999999, (int)Me.ammo);
    }

    [Fact]
    public void AddKillTextShowsBothViewsWithTheirTeamColors()
    {
        StartGameWithBob();
        var bob = Object.FindObjectsOfType<Player>().First(p => p != Me);
        // Killer and victim are given by view id, and each name is coloured by team as this client
        // sees it.
        Run("console AddKillText " + Me.photonView.viewID + " " + bob.photonView.viewID, "wait 0.1");
        Assert.Contains("<color=blue>Tester</color>  =>  <color=red>bob</color>", TextOf("Canvas/KillText/killText"));
    }

    [Fact]
    public void RaiseEventTestTakesTheEventByName_ResetZombieModeRoundMakesEveryoneHuman()
    {
        StartGameWithBob(1);
        // The event is named rather than numbered; after the player is made a zombie, the reset
        // round makes them human again.
        Run("console ChangeToZombie true", "console raiseEventTest ResetZombieModeRound", "wait 1");
        Assert.False(Me.photonView.GetIsZombie());
    }
}
