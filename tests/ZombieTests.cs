/*
 * Plays the zombie infection mode with a second player, bob, and checks round flow, infection,
 * scoring, fog-of-war visibility and team display. A game starts with everyone human; after the
 * start countdown one player becomes a zombie, and console commands such as ChangeToZombie,
 * SetStartTime and SetRoundTime skip that wait or the round clock. Attack holds the attack stick
 * for half a second so a zombie's swing can reach a human, while P and Label fetch the Player and
 * Text components on an object path. Results are read back through R, the players' views and the
 * UI texts.
 */
using TanksMP;
using UnityEngine;
using Xunit;

public class ZombieTests : HostTest
{
    /// <summary>
    /// Object name of bob's player, used both for lookups and for child paths such as HideObject.
    /// </summary>
    const string Bob = "Player(Clone)_2";
    static Player P(string path) => Obj(path).GetComponent<Player>();
    static UnityEngine.UI.Text Label(string path) => Obj(path).GetComponent<UnityEngine.UI.Text>();

    // the zombie attacks with the attack joystick: zombie attack state → Ani_Fire_Event → attack collider
    void Attack() => Run("touch Canvas/controllers/attackJoystick/btn 700 90", "drag Canvas/controllers/attackJoystick/btn 720 90",
        "wait 0.5", "release Canvas/controllers/attackJoystick/btn 720 90");

    [Fact]
    public void ARoundMakesEveryoneHumanThenTurnsARandomPlayerIntoAZombie()
    {
        StartGameWithBob(1);   // the master resets the first round
        Assert.Equal(GameStateForMaster.Playing, R.GetGameState());
        // A fresh round has 85 to 90 seconds of round time and a 5 to 10 second start countdown.
        Assert.InRange(R.GetRoundTime(), 85, 90);
        Assert.InRange(R.GetStartTime(), 5, 10);
        Assert.False(Me.GetView().GetIsZombie() || P(Bob).GetView().GetIsZombie());
        // Skipping the countdown turns one player into the zombie; either could be picked, so the
        // test takes whichever is marked.
        Run("console SetStartTime", "wait 2.5");
        var z = Me.GetView().GetIsZombie() ? Me : P(Bob);
        Assert.True(z.GetView().GetIsZombie());
        // The zombie gets melee range 1.5, zero weapon damage, layer 16 and faction 1.
        Assert.Equal(1.5f, (float)z.attackRange);
        Assert.Equal(0f, (float)z.damage);
        Assert.Equal(16, z.gameObject.layer);
        Assert.Equal(1, z.Faction);
        Assert.True(z.zombieBreath.enabled);
        // The start time is then held at hideAndStopTime.
        Assert.Equal(dmTimeCode.hideAndStopTime, R.GetStartTime());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AZombieAttackInfectsATouchedHumanAndTheZombiesWinTheRound()
    {
        StartGameWithBob(1);
        // bob is placed one unit ahead on z, inside the zombie's 1.5 attack range.
        Run("console ChangeToZombie true", "remote move bob " + Me.transform.position.x + " " + (Me.transform.position.z + 1));
        Attack();
        Assert.True(P(Bob).GetView().GetIsZombie());
        // An infection counts as a kill for the zombie and a death for bob, and with no humans
        // left score index 1 gains a point.
        Assert.Equal(1, Me.GetView().GetKill());
        Assert.Equal(1, P(Bob).GetView().GetDeath());
        Assert.Contains("Tester", TextOf("Canvas/KillText/killText"));
        Assert.Equal("Zombie Win.", TextOf("Canvas/roundWinnerText"));
        Assert.Equal(1, R.GetScore()[1]);
        Assert.True(GM.CheckIsZombieRoundOver());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void RoundTimeUpIsAHumanWinAndTheNextRoundFollowsUntilTheGameTimeEnds()
    {
        StartGameWithBob(1);
        Run("console tp", "console SetRoundTime", "wait 2.5");
        // When the round time runs out with a human alive, the humans win and score index 0 gains
        // the point.
        Assert.Equal("Human Win.", TextOf("Canvas/roundWinnerText"));
        Assert.Equal(new[] { 1, 0 }, R.GetScore());
        Assert.Equal(2, Me.GetView().GetKill());
        // 3.5 s later the next round has begun: winner text cleared, round clock reset and the
        // player back between x −23 and −17.
        Run("wait 3.5");
        Assert.Equal("", TextOf("Canvas/roundWinnerText"));
        Assert.InRange(R.GetRoundTime(), 85, 90);
        Assert.InRange(Me.transform.position.x, -23f, -17f);   // back in the team spawn area
        Run("console SetTime", "wait 3");
        // Each kill is worth 100 coin and 30 exp before the 0.3 weight: 2 × 100 × 0.3 = 60 and 2 ×
        // 30 × 0.3 = 18.
        Assert.Equal("60코인 획득!\n18 경험치 획득!", TextOf("Canvas/gameOverMenu/ResultText"));   // 2 kills x 0.3
        Run("wait 3");
        Assert.True(Active("Canvas/gameOverMenu"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheOnlyZombieLeavingEndsTheRoundOnceAsAHumanWin()
    {
        StartGameWithBob(1);
        Run("remote join carol", "remote team carol 0", "remote spawn carol", "wait 1");
        R.SetStartTime(dmTimeCode.hideAndStopTime);   // the master's pick: carol
        P("Player(Clone)_3").ChangeThisPlayerToZombie(true);
        // With the only zombie gone, the round ends once as a human win: one point for index 0,
        // and the player's kills at 2.
        Run("remote leave carol", "wait 1");
        Assert.Equal("Human Win.", TextOf("Canvas/roundWinnerText"));
        Assert.Equal((1, 2), (R.GetScore()[0], Me.GetView().GetKill()));
    }

    [Fact]
    public void ARemoteAvatarTurnedZombieHasTheZombiesHealth_TheNextRoundStartsEveryoneHumanAtFullHealth()
    {
        StartGameWithBob(1);
        Run("console ChangeToZombie true", "remote move bob " + Me.transform.position.x + " " + (Me.transform.position.z + 1));
        Attack();   // bob infected: the zombies win the round
        // bob, infected on the remote side, shows the zombie's 200 health.
        Assert.Equal(200, P(Bob).GetView().GetHealth());
        // Four seconds later the next round has reset both players to human, 100 health and x
        // below −15.
        Run("remote move bob 20 0", "wait 4");
        foreach (var p in new[] { Me, P(Bob) })
            Assert.True(!p.GetView().GetIsZombie() && p.GetView().GetHealth() == 100 && p.transform.position.x < -15);
    }

    [Fact]
    public void AvatarsOutOfTheLocalFactionsSightHideAndTheConsoleChangesFactionAndRange()
    {
        StartGameWithBob(1);
        Run("console ChangeToZombie true", "remote move bob 20 0", "wait 0.5");
        // As a zombie the player reveals for faction 1 with range 8, while bob as a human keeps
        // faction 0 with range 12.
        Assert.Equal(1, FogOfWar.RevealFaction);
        Assert.Equal((1, 8f, 0, 12f), (Me._Revealer.Faction, Me._Revealer.VisionRange, P(Bob)._Revealer.Faction, P(Bob)._Revealer.VisionRange));
        Assert.False(Active(Bob + "/HideObject"));
        // HideObject on bob follows his distance from the player: inactive at x 20, active four
        // units away.
        Run("remote move bob " + Me.transform.position.x + " " + (Me.transform.position.z + 4), "wait 0.3");
        Assert.True(Active(Bob + "/HideObject"));
        // SetCharacterRangeAndAdapt 50 sets the minimap's sight range to 50.
        Run("remote move bob 20 0", "console SetCharacterRangeAndAdapt 50", "wait 0.5");
        Assert.True(Active(Bob + "/HideObject"));
        Assert.Equal(50f, dmMinimapScript.instance.mySightRange);
        // The map and the player move back to faction 0, and GetMapFaction writes its value as the
        // last log line.
        Run("console SetMapFaction 0", "console SetPlayerFaction 0", "wait 0.3");
        Assert.Equal(0, FogOfWar.RevealFaction);
        Assert.Equal(0, Me._Revealer.Faction);
        Run("console GetMapFaction");
        Assert.Equal("0", Log[^1]);
    }

    [Fact]
    public void TheDashboardAndMinimapShowZombiesAsTeamOneInRed()
    {
        StartGameWithBob(1);
        Run("console ChangeToZombie true", "wait 1");
        // After ChangeToZombie the player is on team 1 and bob stays on team 0.
        Assert.Equal(1, Me.GetView().GetTeam());
        Assert.Equal(0, P(Bob).GetView().GetTeam());
        Assert.Equal(Color.red, Label("Canvas/dashboard/name/Name00").color);
        Assert.Equal(Color.blue, Label("Canvas/dashboard/name/Name10").color);
        // The minimap's team index follows the player's switch to team 1.
        Assert.Equal(1, dmMinimapScript.instance.myTeamIndex);
    }

    [Fact]
    public void RoundRules_NoInfectionBetweenRoundsAndAScoreEndsTheGame()
    {
        StartGameWithBob(1);
                // Before the countdown ends there is no zombie, yet the round does not count as
                // over.
                Assert.True(GM.CheckIsThereNoZombie());
        Assert.False(GM.CheckIsZombieRoundOver());
        Run("remote move bob " + Me.transform.position.x + " " + (Me.transform.position.z + 1));
        Attack();   // a human's attack infects nobody
        Assert.False(P(Bob).GetView().GetIsZombie());
        Run("console SetRoundTime", "wait 2.5", "console ChangeToZombie true");
        // After the round time runs out, the player becomes a zombie, yet neither check reports a
        // zombie-less or finished round.
        Assert.False(GM.CheckIsThereNoZombie() || GM.CheckIsZombieRoundOver());
        Attack();   // the round is over: no infection
        Assert.False(P(Bob).GetView().GetIsZombie());
        Assert.True(R.IsOpen);
        Run("console ChangeMaxScore 1", "wait 3");   // the next round's reset finds the score reached
        // The room closes and the game-over text names Blue.
        Assert.False(R.IsOpen);
        Assert.Contains("Blue", TextOf("Canvas/gameOverMenu/gameOverText"));
    }
}
