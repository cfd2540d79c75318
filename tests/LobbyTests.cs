/*
 * Each test signs in through Lobby, then drives the main, create-room, find-room and setting
 * panels with script lines. It checks the resulting Photon room, its custom properties, the active
 * scene and PlayerPrefs. Helpers build panel paths from short prefixes, read the message box and
 * dismiss it in one step, and leave a room through the exit panel. Remote rooms and players come
 * from remote script lines or PhotonCloud calls, so room lists and join failures can be set up
 * without a second client.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The main window over the stand-in cloud: connect, settings, map choice, create / find / quick play, leave, links.
public class LobbyTests : HostTest
{
    /// <summary>
    /// Main already holds the click verb, while Cr, Fr and Set are bare paths; Item names the
    /// cloned list entries and is indexed with [n].
    /// </summary>
    const string Main = "click Canvas/MainPanel/", Cr = "Canvas/CreateRoomPanel/",
        Fr = "Canvas/FindRoomPanel/", Item = Fr + "RoomList/RoomItem(Clone)", Set = "Canvas/SettingPanel/";
    static string Scene => SceneManager.GetActiveScene().name;
    static bool On(string path) => Obj(path).GetComponent<Toggle>().isOn;

    /// <summary>
    /// Returns the shown text and presses Ok, so the next message or panel can be reached.
    /// </summary>
    string Message() { var t = BoxText; Run("click " + Box + "/OkButton"); return t; }
    /// <summary>
    /// The extra second lets the connection reach the lobby before the test checks it.
    /// </summary>
    void Lobby() { SignIn(); Run("wait 1"); }
    /// <summary>
    /// Escape opens the exit panel inside the room; the 2 s wait covers the return to the Intro
    /// scene.
    /// </summary>
    void Leave() => Run("key Escape", "click Canvas/ExitGamePanel/LeaveButton", "wait 2");
    /// <summary>
    /// An entry is selected by switching its toggle on; the Enter button then tries to join that
    /// room.
    /// </summary>
    void Enter(int item) => Run("toggle " + Item + "[" + item + "] on", "click " + Fr + "EnterButton", "wait 0.5");

    [Fact]
    public void SignedInItConnectsWithTheAccount_CountsPlayers_AndLogoutDisconnects()
    {
        Lobby();
        Assert.True(PhotonNetwork.insideLobby);
        Assert.False(Active("Managers/ManagersCanvas/LoadingWindow"));
        Assert.Equal("Tester", PhotonNetwork.playerName);
        Assert.Equal(0, PhotonNetwork.player.GetPerformanceScore());   // throws when OnConnectedToMaster set nothing
        // One remote room adds one player, so the count shows 2 with the local player.
        Run("remote room Other", "wait 2");
        Assert.Equal("플레이어 수: 2", TextOf("Canvas/PlayerCountText"));
        Run(Main + "LogoutButton", "wait 1");
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void SettingsShowStoreAndReachTheGame()
    {
        Lobby();
        Run(Main + "SettingButton");
        Assert.True(On(Set + "IsHapticToggle"));
        Run("slide " + Set + "VolumeSlider 0.3");
        // The slider applies the volume to the camera's audio at once, before the panel is closed.
        Assert.Equal(0.3f, Camera.main.GetComponent<AudioSource>().volume);
        Run("toggle " + Set + "IsHapticToggle off", "toggle " + Set + "IsDynamicJoystickToggle on", "click " + Set + "ExitButton");
        // The values are stored on ExitButton: the volume as a float and the toggles as 0 or 1.
        Assert.Equal((0.3f, 0, 1), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetInt("IsHaptic"), PlayerPrefs.GetInt("IsDynamicJoystick")));
        // Sets the toggle by hand without saving; reopening the panel reloads it from prefs, so it
        // shows off again.
        Obj(Set + "IsHapticToggle").GetComponent<Toggle>().isOn = true;
        Run(Main + "SettingButton");
        Assert.False(On(Set + "IsHapticToggle"));
        Run("click " + Set + "ExitButton", Main + "CreateRoomButton", "click " + Cr + "CreateButton", "wait 2");
        // The stored settings reach GameManager, the joystick and the music in the new room.
        Assert.Equal((false, true, 0.3f), (GM.isHaptic, GM.ui.moveJoystick.btn.isDynamicType, Camera.main.GetComponent<AudioSource>().volume));
    }

    [Fact]
    public void MapChoiceCyclesBothWays_AndSurvivalModeLocksThePlayTime()
    {
        Lobby();
        var ui = UIMain.GetInstance();
        // The map choice wraps both ways: Next goes from 0 to 1 and then back to 0, and Prev goes
        // from 0 to 1.
        Run(Main + "CreateRoomButton", "click " + Cr + "NextMapButton");
        Assert.Equal((1, ui.mapDatas[1].mapName, ui.mapDatas[1].mapSprite), (ui.selectedMapNumber, TextOf(Cr + "MapNameText"), ui.mapImage.sprite));
        Run("click " + Cr + "NextMapButton");
        Assert.Equal(0, ui.selectedMapNumber);
        Run("click " + Cr + "PrevMapButton");
        Assert.Equal(1, ui.selectedMapNumber);
        // Mode index 2 locks the play-time dropdown, and index 1 unlocks it.
        Run("select " + Cr + "Dropdown_GameMode 2");
        Assert.False(ui.Dropdown_PlayTime.interactable);
        Run("select " + Cr + "Dropdown_GameMode 1");
        Assert.True(ui.Dropdown_PlayTime.interactable);
    }

    [Fact]
    public void CreateRoomChecksTheServerThenCreatesTheRoomWithItsSettings()
    {
        Lobby();
        Run(Main + "CreateRoomButton");
        Assert.Contains(UIMain.roomNameTemplete, t => TextOf(Cr + "InputField_roomName/Text").StartsWith(t + " - "));
        Run("type " + Cr + "InputField_roomName Mine", "type " + Cr + "InputField_password pw", "select " + Cr + "Dropdown_GameMode 1",
            "click " + Cr + "NextMapButton", "toggle " + Cr + "Toggle_AutoTeam off", "click " + Cr + "CreateButton");
        // The touch block stays up while the server is checked and lifts once the room exists.
        Assert.True(Active("Managers/ManagersCanvas/BlockTouchPanel"));
        Run("wait 2");
        Assert.False(Active("Managers/ManagersCanvas/BlockTouchPanel"));
        var p = R.CustomProperties;
        // Map choice 1 is stored as map number 2 and loads Map2; mode index 1 reads back as
        // Zombie.
        Assert.Equal(("Map2", "Mine", "pw", GameMode.Zombie, 2, false), (Scene, R.Name, (string)p["PassWord"], R.GetMode(), R.GetMapNum(), R.GetIsAutoTeam()));
        // Team sizes start as two zeros.
        Assert.Equal(new int[2], (int[])p["size"]);
    }

    [Fact]
    public void CreateRoomRefusesBadNames_MapsEveryPlayTime_AndNoPasswordIsNone()
    {
        Lobby();
        Run("remote room Taken", Main + "CreateRoomButton");
        // An empty, a profane and a taken name each give their own message, and R stays null
        // because no room is made.
        foreach (var (name, msg) in new[] { ("", "방 이름이 없습니다."), ("shit room", "방 이름에 비속어가 들어있습니다."), ("Taken", "방 이름이 이미 존재합니다.") })
        {
            Run("type " + Cr + "InputField_roomName " + name, "click " + Cr + "CreateButton", "wait 0.5");
            Assert.Equal((msg, null), (Message(), R));
        }
        Run("click " + Cr + "BackButton");
        // Play-time indices 0 to 4 map to these seconds; for example, index 2 stores 600.
        int[] seconds = { 300, 420, 600, 900, 1200 };
        for (int i = 0; i < seconds.Length; i++)
        {
            Run(Main + "CreateRoomButton", "select " + Cr + "Dropdown_PlayTime " + i, "click " + Cr + "CreateButton", "wait 1");
            // An empty password is stored as the text @None.
            Assert.Equal((seconds[i], "@None"), (R.GetTime(), (string)R.CustomProperties["PassWord"]));
            Leave();
        }
    }

    [Fact]
    public void FindRoomListsRooms_KeepsTheSelection_AndAsksForThePassword()
    {
        Lobby();
        Run(Main + "FindRoomButton");
        // The no-room text shows while the list is empty and hides once remote rooms arrive.
        Assert.True(Active(Fr + "Text_NoRoom"));
        Run("remote room Open", "remote room Locked Zombie secret", "wait 0.1");
        Assert.False(Active(Fr + "Text_NoRoom"));
        // Entry 1 is the second room, the locked one; its map shows by display name.
        Assert.Equal(("Locked", "사막 기지"), (TextOf(Item + "[1]/text_RoomName"), TextOf(Item + "[1]/text_Map")));
        // Enter with nothing selected asks for a room.
        Run("click " + Fr + "EnterButton");
        Assert.Equal("방을 선택하세요.", Message());
        // Refresh rebuilds the list but keeps the selection by room name and shows it in the on
        // color.
        Run("toggle " + Item + "[1] on", "click " + Fr + "RefreshButton");
        var on = Obj(Fr + "RoomList").GetComponent<ToggleGroup>().ActiveToggles().Single().GetComponent<roomInfo>();
        Assert.Equal(("Locked", on.GetComponent<toggle_image>().onTextColor), (on.roomName, on.text_RoomName.color));
        string pw = "type " + Fr + "PasswordPanel/InputField_passwordInput ", ok = "click " + Fr + "PasswordPanel/OkButton";
        // The locked room opens the password panel: a wrong password gives a message, and the
        // right one joins.
        Run("click " + Fr + "EnterButton", pw + "wrong", ok);
        Assert.Equal("패스워드가 틀립니다.", Message());
        Run("click " + Fr + "EnterButton", pw + "secret", ok, "wait 2");
        Assert.Equal(("Map1", "Locked"), (Scene, R.Name));
        Assert.False(Active("Managers/ManagersCanvas/LoadingWindow"));
        Run("remote leave Remote1", "wait 0.1");   // the room's master leaves: OnMasterClientSwitched stores the new master
        Assert.Equal("Tester", R.GetMasterName());
    }

    [Fact]
    public void JoinFailuresSayWhy_AnOpenRoomWithoutPasswordJoinsAtOnce()
    {
        Lobby();
        PhotonCloud.AddRemoteRoom("Full", new Hashtable(), 1, new string[0]);
        var closed = PhotonCloud.AddRemoteRoom("Closed", new Hashtable(), 10, new string[0]);
        Run(Main + "FindRoomButton");
        Enter(0);
        Assert.Equal("방이 가득찼습니다.", Message());
        closed.IsOpen = false;
        Enter(1);
        Assert.Equal("방이 닫혔습니다.", Message());
        // Joining a name that no room has gets the no-room reply.
        PhotonNetwork.JoinRoom("Gone");
        Run("wait 0.5");
        Assert.Equal("방이 없습니다.", Message());
        Run("remote room Open", "wait 0.1");
        Enter(1);
        Assert.Equal(("Map1", "Open"), (Scene, R.Name));
    }

    [Fact]
    public void QuickPlayCreatesASurvivalRoom_ThenJoinsAnOpenRoomWithoutPassword()
    {
        Lobby();
        // Quick play passes over the locked room, and with no open room it creates a 600 s
        // survival room on Map1.
        Run("remote room Locked TeamDeathmatch secret", Main + "QuickPlayButton", "wait 2");
        Assert.Contains(UIMain.roomNameTemplete, t => R.Name.StartsWith(t + " - "));
        Assert.Equal((GameMode.ZombieSurvival, 600, "Map1"), (R.GetMode(), R.GetTime(), Scene));
        Leave();
        // Once an open room without a password exists, quick play joins it instead of creating a
        // room.
        Run("remote room Open", Main + "QuickPlayButton", "wait 2");
        Assert.Equal(("Open", "Map1"), (R.Name, Scene));
    }

    [Fact]
    public void LeavingTheRoomReturnsToTheMainWindowWithManagersAndAccountKept()
    {
        Lobby();
        // Keeps the Managers object to show that the same instance survives the trip into the room
        // and back.
        var managers = GameObject.Find("Managers");
        Run(Main + "CreateRoomButton", "click " + Cr + "CreateButton", "wait 2");
        Leave();
        Assert.Equal(("Intro", Windows.Main, true), (Scene, UIMain.GetInstance().currWindow, PhotonNetwork.insideLobby));
        Assert.Same(managers, GameObject.Find("Managers"));
        Assert.Equal("Tester", TextOf("Canvas/MainPanel/NickNameText"));
    }

    [Fact]
    public void RateAndFacebookButtonsOpenTheirAddresses()
    {
        Lobby();
        // Clearing the log leaves only the two OpenURL lines the buttons write; the Rate address
        // ends with the app's identifier.
        Log.Clear();
        Run(Main + "RateButton", Main + "FacebookHomeButton");
        Assert.Equal(new[] { "OpenURL: http://play.google.com/store/apps/details?id=" + Application.identifier,
            "OpenURL: http://www.facebook.com/examplegame/?ref=bookmarks" }, Log);
    }
}
