/*
 * Plays team-deathmatch rooms that the signed-in player creates or joins, with remote players
 * added by script. It checks team choice, the dashboard, the game start and timer, scoring and
 * rewards, leaving players and the exit panel. CreateRoom stops at the create click, so each test
 * picks its own wait. StartGameWithBob gives a running game with bob in team 1. Checks read the
 * room through extension getters such as GetSize, GetScore and GetTime, and read the account
 * totals from dmAccountDataManager.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using Xunit;

// Team deathmatch: the signed-in creator (Tester) and remote players in the stand-in cloud.
public class MatchTests : HostTest
{
    /// <summary>
    /// Blue is a full click line, while Over is only a path to the game-over text.
    /// </summary>
    const string Blue = "click Canvas/dashboard/teamSelectButton/BlueTeamButton", Over = "Canvas/gameOverMenu/gameOverText";

    void CreateRoom(bool autoTeam = true)
    {
        SignIn();
        // With autoTeam off, the player picks a team with the buttons; with it on, the game picks
        // the team.
        Run("click Canvas/MainPanel/CreateRoomButton", "toggle Canvas/CreateRoomPanel/Toggle_AutoTeam " + (autoTeam ? "on" : "off"),
            "click Canvas/CreateRoomPanel/CreateButton");
    }

    [Fact]
    public void ArrivingAsCreatorSetsUpTheMapAndJoinsATeam()
    {
        // Set before the room opens, so the map's music must start at volume 0.5.
        PlayerPrefs.SetFloat("MusicVolume", 0.5f);
        CreateRoom();
        Run("wait 2");
        var audio = Camera.main.GetComponent<AudioSource>();
        Assert.True(audio.enabled && audio.isPlaying && GM.bgm.Contains(audio.clip) && audio.volume == 0.5f);
        Assert.True(GM.isHaptic && !GM.isFogMode);
        Assert.Equal("Mobile/Diffuse", Object.FindObjectOfType<dmMapProperties>().WorldMaterials[0].shader.name);
        Assert.Equal("Minimap1", GM.ui.minimapScript.minimap.sprite.name);
        Assert.Equal("Player(Clone)_1", Me.name);
        // The creator goes to team 0 and spawns at x below -10; in the next test, team 1 spawns
        // above 10.
        Assert.True(Me.photonView.GetTeam() == 0 && Me.transform.position.x < -10 && GM.ui.isInGame);
    }

    [Fact]
    public void TeamChoiceByButton_AFullTeamDisablesItsButton()
    {
        CreateRoom(autoTeam: false);
        Run("wait 1");
        // Five remote players in team 0 make it full, so the Blue click reports the button as not
        // interactable.
        for (int i = 0; i < 5; i++) Run("remote join a" + i, "remote team a" + i + " 0");
        Assert.Contains("not interactable", Run("wait 0.5", Blue));
        Run("click Canvas/dashboard/teamSelectButton/RedTeamButton", "wait 1");
        // As the only member of Red, the player gets order 1, and the sizes become 5 and 1.
        Assert.True(PhotonNetwork.player.GetTeam() == 1 && PhotonNetwork.player.GetOrder() == 1 && GM.ui.isInGame);
        Assert.Equal(new[] { 5, 1 }, R.GetSize());
        Assert.False(Active("Canvas/dashboard/teamSelectButton/RedTeamButton"));
        Assert.True(Me.transform.position.x > 10);
    }

    [Fact]
    public void AutoTeamChoosesTheSmallerTeam()
    {
        CreateRoom();
        // Polls in steps of 0.02 s, up to 200 steps or 4 s, until the room and its size property
        // exist, so the size can be changed before the team is chosen.
        for (int i = 0; i < 200 && (R == null || R.CustomProperties["size"] == null); i++) Run("wait 0.02");
        R.SetSize(0, 2);   // before the choice: the blue team is larger
        Run("wait 2");
        Assert.Equal(1, PhotonNetwork.player.GetTeam());
        // The player takes team 1, so the sizes become 2 and 1.
        Assert.Equal(new[] { 2, 1 }, R.GetSize());
    }

    [Fact]
    public void DashboardListsPlayersByTeamAndOrder_TheSwitchButtonTogglesIt()
    {
        CreateRoom();
        Run("wait 2", "remote join bob", "remote team bob 1", "wait 0.5");
        // Name00 is team 0's first slot and Name10 is team 1's first slot.
        Assert.Equal("Tester  0 / 0 / 0", TextOf("Canvas/dashboard/name/Name00"));
        Assert.Equal("bob  0 / 0 / 0", TextOf("Canvas/dashboard/name/Name10"));
        Run("click Canvas/dashboardSwitchButton");
        Assert.False(Active("Canvas/dashboard"));
        Run("click Canvas/dashboardSwitchButton");
        Assert.True(Active("Canvas/dashboard"));
    }

    [Fact]
    public void TheGameStartsWhenBothTeamsHaveAPlayer_TheTimeRunsDownToADraw()
    {
        CreateRoom();
        Run("wait 4");
        // The start needs a player in each team; bob in team 1 brings up the start text within 1.5
        // s.
        Run("remote join bob", "remote team bob 1", "remote spawn bob", "wait 1.5");
        Assert.Equal("게임을 시작합니다.", TextOf("Canvas/startGameText"));
        // After 3 s more, the start text clears, the dashboard hides and the state is Playing.
        Run("wait 3");
        Assert.Equal("", TextOf("Canvas/startGameText"));
        Assert.False(Active("Canvas/dashboard"));
        Assert.Equal(GameStateForMaster.Playing, R.GetGameState());
        int t = R.GetTime();
        string screen = Run("wait 3", "screen");
        // The time shows as m:ss; for example, 300 s before the wait becomes 297, shown as 4:57.
        Assert.Contains("Canvas/timeText: " + (t - 3) / 60 + ":" + ((t - 3) % 60).ToString("00"), screen);
        Assert.DoesNotContain("roundTimeText", screen);   // team deathmatch hides round and start time
        // Setting the time to 2 ends the game within 3 s as a draw and closes the room.
        Run("console SetTimeTo 2", "wait 3");
        Assert.False(R.IsOpen);
        Assert.Equal("무승부", TextOf(Over));
    }

    [Fact]
    public void AKillScoresForTheTeam_ReachingMaxScoreEndsTheGameWithRewards()
    {
        StartGameWithBob();
        int coin = Acc.coin, exp = Acc.exp;
        // A max score of 1 lets one kill end the game, and SetKill 3 sets the local kills; bob
        // moves to x -12 on the player's z to line up his shots.
        Run("console ChangeMaxScore 1", "console SetKill 3", "remote move bob -12 " + Me.transform.position.z);
        // Fires up to 30 times, stopping once the room closes.
        for (int i = 0; i < 30 && R.IsOpen; i++) Run("remote fire bob");
        // The kill scored for team 1, bob's team, so the local player lost.
        Assert.Equal(new[] { 0, 1 }, R.GetScore());
        Assert.Equal("패배\nRed 팀 승리", TextOf(Over));
        // kills 3, deaths 1: exp 3*10 - 1*3 = 27 (x3 gained), coin 270
        Assert.Equal("270코인 획득!\n81 경험치 획득!", TextOf("Canvas/gameOverMenu/ResultText"));
        Assert.True(Acc.coin == coin + 270 && Acc.exp == exp + 81 && Acc.totalkill == 3 && Acc.totaldeath == 1);
        Run("wait 3.5", "remote leave bob", "wait 1");   // the time ran out and a player left: credited once
        Assert.True(Acc.coin == coin + 270 && Acc.exp == exp + 81);
        Assert.True(Active("Canvas/gameOverMenu") && R.GetTime() == 0);
        Acc.coin = 0;   // the game server kept the reward
        Acc.exp = 0;
        // Reloading from the server restores the totals zeroed above.
        HttpMgr.instance.loadCoinCash.Perform();
        HttpMgr.instance.loadGameData.Perform();
        Run("wait 0.5");
        Assert.True(Acc.coin == coin + 270 && Acc.exp == exp + 81);
    }

    [Fact]
    public void PlayersJoiningAndLeaving_ReorderTheTeam_AndAnEmptiedTeamEndsTheGame()
    {
        CreateRoom(autoTeam: false);
        // amy is in team 0 before the player, so the player takes order 2.
        Run("wait 1", "remote join amy", "remote team amy 0", Blue, "wait 1");
        Assert.Equal(2, PhotonNetwork.player.GetOrder());
        // When amy leaves, the player moves up to order 1 and the game goes on.
        Run("remote join bob", "remote team bob 1", "remote spawn bob", "wait 6", "remote leave amy", "wait 1");
        Assert.Equal(1, PhotonNetwork.player.GetOrder());
        Assert.True(R.IsOpen);
        // bob leaving empties team 1: the sizes become 1 and 0, and the room closes.
        Run("remote leave bob", "wait 1");
        Assert.Equal(new[] { 1, 0 }, R.GetSize());
        Assert.False(R.IsOpen);
    }

    [Fact]
    public void EscapeTogglesTheExitPanel_NotOnceTheRoomIsClosed_AndPausingShowsIt()
    {
        CreateRoom();
        Run("wait 2", "key Escape");
        Assert.True(Active("Canvas/ExitGamePanel"));
        Run("key Escape");
        Assert.False(Active("Canvas/ExitGamePanel"));
        // With the room closed, Escape no longer opens the panel.
        Run("console SetRoomIsOpen false", "key Escape", "wait 0.1");
        Assert.False(Active("Canvas/ExitGamePanel"));
        R.IsOpen = true;
        // With the room open again, a pause sent to the network manager shows the exit panel.
        NetworkManagerCustom.GetInstance().SendMessage("OnApplicationPause", true);
        Assert.True(Active("Canvas/ExitGamePanel"));
    }

    [Fact]
    public void InARemoteMastersRoomThePlayerSpawns_AndRunsTheGameOnceTheMasterLeaves()
    {
        SignIn();
        // Quick play joins the remote Open room, whose master is Remote1.
        Run("remote room Open", "click Canvas/MainPanel/QuickPlayButton", "wait 3");
        Assert.True(Me != null && Me.photonView.GetTeam() == 0 && GM.ui.isInGame);
        Assert.Contains("remote team bob T", Run("remote join bob", "remote spawn bob"));   // a client spawns once it has a team
        // Once Remote1 leaves, the local player becomes master and starts the game, and the time
        // runs below 300.
        Run("remote team bob 1", "remote leave Remote1", "wait 6");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(GameStateForMaster.Playing, R.GetGameState());
        Assert.True(R.GetTime() < 300);
    }

    [Fact]
    public void ANameThatLeftWithTheRoomJoinsTheNextRoom()
    {
        StartGameWithBob();
        // Leaves while bob stays behind, then creates a new room that bob joins and spawns in.
        Run("key Escape", "click Canvas/ExitGamePanel/LeaveButton", "wait 2", "click Canvas/MainPanel/CreateRoomButton", "click Canvas/CreateRoomPanel/CreateButton", "wait 2");
        Assert.Contains("remote bob spawned", Run("remote join bob", "remote team bob 1", "remote spawn bob"));
    }
}
