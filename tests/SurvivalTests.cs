/*
 * Plays the zombie-survival mode from quick play and checks the wave cycle, zombie behavior and
 * end-of-game rewards. StartWave signs in and waits until Wave 1 is announced; console commands
 * then skip timers, kill zombies, or set the wave, kill or health values so each test reaches its
 * state in seconds. Results are read back through R, the account, the player's view and the UI
 * texts, and EngineHost.Errors is checked to stay empty where the whole cycle runs.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using Xunit;

public class SurvivalTests : HostTest
{
    /// <summary>
    /// Evaluated again on each read, so a fresh read drops zombies already removed while a stored
    /// array does not.
    /// </summary>
    static AIPathCustom[] Zombies => Object.FindObjectsOfType<AIPathCustom>();

    // quick play creates a zombie-survival room: "Wave 1" shows 6 s later, its zombies come out 3 s after that
    void StartWave()
    {
        SignIn();
        Run("click Canvas/MainPanel/QuickPlayButton", "wait 6");
    }

    [Fact]
    public void EachWaveShowsItsNumberSpawnsZombiesWaitsForTheClearAndRests()
    {
        StartWave();
        Assert.Equal("Wave 1", TextOf("Canvas/waveText"));
        // The game time is 300 when the wave text shows; three seconds later it has dropped to
        // 297–299.
        Assert.Equal(300, R.GetTime());
        Assert.Contains(AudioSource.PlayedClips, c => c.EndsWith("WaveStart"));
        Run("wait 3");
        Assert.Equal(ZSState.waitForClear, R.GetZSState());
        // Wave 1 brings three normal zombies, and the remaining-count text matches.
        Assert.Equal(3, Zombies.Count(z => z.name.StartsWith("Zombie_Normal")));
        Assert.Equal("남은 좀비: 3", TextOf("Canvas/leftZombiesText"));
        Assert.InRange(R.GetTime(), 297, 299);
        Run("console KillAllZombies", "wait 0.5");
        Assert.Equal(ZSState.waitForClear, R.GetZSState());   // dead zombies still count until removed
        Run("wait 1.5");
        Assert.Equal(ZSState.restTime, R.GetZSState());
        // The rest countdown is between 13 and 15 when read two seconds after the kill.
        Assert.InRange(R.GetStartTime(), 13, 15);
        Assert.Equal("", TextOf("Canvas/timeText"));           // no game time shown while resting
        // SetStartTime cuts the rest short, so wave 2 is announced within three seconds.
        Run("console SetStartTime", "wait 3");
        Assert.Equal(ZSState.showWaveText, R.GetZSState());
        Assert.Equal(2, R.GetWave());
        Assert.Equal("Wave 2", TextOf("Canvas/waveText"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ZombiesChaseAndBiteThePlayerAndDieToItsShotsCreditingTheKill()
    {
        StartWave();
        Run("console SetHealth 1000", "wait 3");
        var z = Zombies[0];
        // With 1000 health the player survives the whole chase; within one second the zombie
        // closes by more than 2 units and targets the player.
        float before = (z.transform.position - Me.transform.position).magnitude;
        Run("wait 1");
        Assert.True((z.transform.position - Me.transform.position).magnitude < before - 2);
        Assert.Same(Me, z.target);
        Run("wait 8");
        // Eight more seconds of bites leave health below 1000 but above 0.
        Assert.InRange(Me.GetView().GetHealth(), 1, 999);
        Run("console SetDamage 100", "touch Canvas/controllers/attackJoystick/btn 700 90", "drag Canvas/controllers/attackJoystick/btn 720 90", "wait 0.2");
        foreach (var o in Zombies) o.transform.position = Me.transform.position + Me.turret.forward * 3;   // in the line of fire
        var bob = Me.transform.position + Me.turret.forward * 1.5f;   // shots pass a player: only zombies are targets here
        Run("remote join Bob", "remote team Bob 0", "remote spawn Bob", "remote move Bob " + bob.x + " " + bob.z);
        Run("wait 0.3");
        Assert.True(Me.GetView().GetKill() > 0);
        Assert.Contains(Zombies, o => o.aiState == AIState.dead);
        Run("release Canvas/controllers/attackJoystick/btn 720 90", "wait 1.5");
        // The dead are removed within 1.5 s of the release, so the live count is 3 minus the
        // kills.
        Assert.Equal(3 - Me.GetView().GetKill(), Zombies.Length);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ClearingWaveFiveShowsAndKeepsTheBonus()
    {
        StartWave();
        // SetWave 5 before the kill makes this clear count as wave 5's.
        Run("wait 3", "console SetWave 5", "console KillAllZombies", "wait 2");
        Assert.Equal("5클리어 보너스!\n경험치 + 5\n코인 + 20", TextOf("Canvas/waveBonusText"));
        // The 5 exp and 20 coin bonus is kept on the game manager, and the bonus text is cleared
        // five seconds later with the mode resting.
        Assert.Equal(5, (int)GM.perWave5BonusExp);
        Assert.Equal(20, (int)GM.perWave5BonusCoin);
        Assert.Contains(AudioSource.PlayedClips, c => c.EndsWith("Wave5Clear"));
        Run("wait 5");
        Assert.Equal("", TextOf("Canvas/waveBonusText"));
        Assert.Equal(ZSState.restTime, R.GetZSState());
    }

    [Fact]
    public void ClearingWaveTenEndsTheGameAsClearedWithBothBonuses()
    {
        StartWave();
        int coin = (int)Acc.coin;
        // Clearing wave 10 moves the wave counter to 11 and shows the cleared game-over text.
        Run("wait 3", "console SetWave 10", "console SetKill 10", "console KillAllZombies", "wait 2");
        Assert.Equal(11, R.GetWave());
        Assert.Equal("클리어!", TextOf("Canvas/gameOverMenu/gameOverText"));
        // 10 kills weighted x0.1 (team deathmatch: 1000 coin, 300 exp) plus both bonuses
        Assert.Equal("100코인 획득! + 60 보너스\n30 경험치 획득! + 15 보너스", TextOf("Canvas/gameOverMenu/ResultText"));
        // 100 coin from kills plus the 60 bonus gives 160 on the account, and the room is closed.
        Assert.Equal(coin + 160, (int)Acc.coin);
        Assert.False(R.IsOpen);
    }

    [Fact]
    public void TheLastPlayerBittenToDeathEndsTheGameAsDone()
    {
        StartWave();
        int games = (int)Acc.totalrecord;
        // At 1 health the first bite kills the only player, and twelve seconds gives the wave's
        // zombies time to reach him.
        Run("console SetHealth 1", "wait 12");
        Assert.Equal(CharacterLifeState.Dead, Me.charState);
        Assert.Equal("전멸! 게임 종료", TextOf("Canvas/gameOverMenu/gameOverText"));
        Assert.Equal(1, PhotonNetwork.player.GetDeath());
        Run("wait 40");   // no respawn, no more bites, the game credited once
        Assert.True(Me.charState == CharacterLifeState.Dead && R.GetTime() == 0 && PhotonNetwork.player.GetDeath() == 1);
        // totalrecord grows by exactly one game.
        Assert.Equal(games + 1, (int)Acc.totalrecord);
    }

    [Fact]
    public void WaveTenSpawnsItsCountOfEachKind()
    {
        StartWave();
        // Skipping wave 9's rest with SetStartTime reaches wave 10 within 6.5 s.
        Run("wait 3", "console KillAllZombies", "wait 2", "console SetWave 9", "console SetStartTime", "wait 6.5");
        Assert.Equal(10, R.GetWave());
        // Clone suffixes are stripped so the counts group by prefab name.
        var kinds = Zombies.GroupBy(z => z.name.Replace("(Clone)", "")).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(new[] { 20, 5, 10 }, new[] { kinds["Zombie_Fast"], kinds["Zombie_Tank"], kinds["Zombie_Boss"] });
        Assert.False(kinds.ContainsKey("Zombie_Normal"));
    }

    [Fact]
    public void BiteRules_ArmorHalvesInvincibilityAndAWonGameStopThemAndADeathWaitsThirtySeconds()
    {
        StartWave();
        Run("remote join Bob", "remote team Bob 0", "remote spawn Bob");
        // Invincibility blocks bite damage entirely; armor halves a bite of 10 to 5, 100 to 95.
        Me.invincibleTime = Time.time + 5;
        Me.TakeDamageFromAI(10);
        Assert.Equal(100, Me.GetView().GetHealth());
        Me.invincibleTime = 0;
        Me.armoredUntil = Time.time + 5;
        Me.TakeDamageFromAI(10);
        Assert.Equal(95, Me.GetView().GetHealth());
        // A 400 bite kills, and the respawn panel shows a 30-second wait that the instant revive
        // skips.
        Me.TakeDamageFromAI(400);
        Run("wait 0.5");
        Assert.Equal("30초 후 부활", TextOf("Canvas/respawningPanel/spawnDelayText"));
        Run("click Canvas/respawningPanel/InstantReviveButton", "wait 0.5");
        Assert.Equal(CharacterLifeState.Alived, Me.charState);   // or the instant revive
        Assert.True(R.IsOpen);
        // Once the master's state is GameResult, bites no longer hurt even a player with no
        // invincibility.
        R.SetGameState(GameStateForMaster.GameResult);
        var bob = Obj("Player(Clone)_2").GetComponent<Player>();
        bob.invincibleTime = 0;
        bob.TakeDamageFromAI(10);
        Assert.Equal(100, bob.GetView().GetHealth());
    }
}
