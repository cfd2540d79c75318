/*
 * Exercises the skill joysticks in a duel against a remote player, bob, checking each skill's
 * effect, cooldown and damage. Use pushes a skill's stick and releases it where it was pushed,
 * which fires the skill, while the first test shows that releasing far away cancels it. Effect
 * requires both a played audio clip and an active pooled particle with the given names, and
 * Spawned finds a networked object by name prefix. The argument to StartDuel changes which skill
 * sits in each slot: slot 0 is Run by default but Reload with 4, and slot 1 is DoubleShot by
 * default, PowerShot with 2, Shield with 3 and ArmorUp with 1.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using Xunit;

public class SkillTests : DuelTest
{
    /// <summary>
    /// The trailing space lets callers append the x and y coordinates directly.
    /// </summary>
    static string Stick(int i) => "Canvas/controllers/skillJoystick/Skill" + i + "/btn ";
    // skill i's stick pushed up (+x, towards bob) and let go there
    void Use(int i) => Run("touch " + Stick(i) + (560 + 70 * i) + " 200", "drag " + Stick(i) + (560 + 70 * i) + " 250", "release " + Stick(i) + (560 + 70 * i) + " 250");
    /// <summary>
    /// Both conditions must hold: some played clip name ends with ": " plus the clip, and some
    /// PoolParticle whose name starts with fx is active; a particle already back in its pool is
    /// inactive and does not count.
    /// </summary>
    static bool Effect(string fx, string clip) => AudioSource.PlayedClips.Any(c => c.EndsWith(": " + clip))
        && Object.FindObjectsOfType<PoolParticle>().Any(p => p.name.StartsWith(fx) && p.gameObject.activeSelf);
    /// <summary>
    /// Returns the first networked object whose name starts with the prefix, or null when none
    /// matches, which the armor-zone test uses to see the zone gone.
    /// </summary>
    static GameObject Spawned(string name) => Object.FindObjectsOfType<PhotonView>().Select(v => v.gameObject).FirstOrDefault(g => g.name.StartsWith(name));

    [Fact]
    public void ASkillIsUsedOnReleaseOrCancelledAndCoolsDown()
    {
        StartDuel();
        var ui = GM.ui;
        // The default loadout shows the Run, DoubleShot and EnergyBall icons in slots 0 to 2.
        Assert.Equal(new[] { "IconRun", "IconDoubleShot", "IconEnergyBall" }, ui.skillJoystick.Select(s => s.infoImage.sprite.name));
        // Dragging without releasing shows the cancel image and enables the turret arrow as an
        // aiming preview.
        Run("touch " + Stick(0) + "560 200", "drag " + Stick(0) + "560 250");
        Assert.True(Active("Canvas/skillCancelImage"));
        Assert.True(Me.turretArrow.enabled);
        // Releasing at a distant point cancels: the preview goes away, but the skill stays on with
        // no cooldown text.
        Run("release " + Stick(0) + "400 400", "wait 0.1");
        Assert.False(Active("Canvas/skillCancelImage") || Me.turretArrow.enabled);
        Assert.True(ui.skillJoystick[0].isOn);
        Assert.Equal("", TextOf("Canvas/controllers/skillJoystick/Skill0/cooltimeText"));
        Use(0);
        Run("wait 0.1");
        Assert.False(ui.skillJoystick[0].isOn);
        // After use the stick is off with a 10-second cooldown, and a touch on it returns a result
        // starting with "nothing".
        Assert.Equal("10", TextOf("Canvas/controllers/skillJoystick/Skill0/cooltimeText"));
        Assert.StartsWith("nothing", Run("touch " + Stick(0) + "560 200"));
        // Nine seconds later the counter reads 1, and one more second turns the skill back on with
        // the text cleared.
        Run("wait 9");
        Assert.Equal("1", TextOf("Canvas/controllers/skillJoystick/Skill0/cooltimeText"));
        Run("wait 1");
        Assert.True(ui.skillJoystick[0].isOn);
        Assert.Equal("", TextOf("Canvas/controllers/skillJoystick/Skill0/cooltimeText"));
        // a zombie: no reload button, no second skill
        Run("console ChangeToZombie true", "wait 0.2");
        Assert.False(Active("Canvas/controllers/reloadBtn") || Active("Canvas/controllers/skillJoystick/Skill1"));
    }

    [Fact]
    public void RunIsFasterForItsDuration()
    {
        StartDuel();
        Use(0);
        Run("wait 0.1");
        Assert.True(Effect("RunFX", "SkillRun"));
        float z = Me.transform.position.z;
        Run("touch " + MoveStick + " 90 90", "drag " + MoveStick + " 140 90", "wait 1");
        // Three seconds after use the same one-second move covers only about 5 units, so the boost
        // has ended by then.
        Assert.InRange(z - Me.transform.position.z, 8.2f, 8.8f);   // 5 x 1.7
        // During Run the animator's Speed parameter is 2.
        Assert.Equal(2f, Me.ani.GetFloat("Speed"));
        Run("wait 2");
        z = Me.transform.position.z;
        Run("wait 1");
        Assert.InRange(z - Me.transform.position.z, 4.8f, 5.2f);
    }

    [Fact]
    public void AShieldInFrontStopsEnemyShotsNotOwnOnesUntilItsOwnerRemovesIt()
    {
        StartDuel(3);
        // bob stands at x −12, on the +x side that Use pushes towards, so the shield lands between
        // the two players.
        Run("remote move bob -12 -0.7");
        Use(1);
        Run("wait 0.1");
        var shield = Spawned("Shield_Instantiate");
        Assert.Equal((int)Layer.shieldRed, shield.layer);
        // The shield spawns 1.4 to 1.6 units ahead along x on the shieldRed layer.
        Assert.InRange(shield.transform.position.x - Me.transform.position.x, 1.4f, 1.6f);
        Assert.Equal(new Color(0.5f, 0.5f, 1f, 0.5f), shield.GetComponentInChildren<MeshRenderer>().material.color);   // ours: blue
        Assert.True(Effect("ShieldFX", "SkillShield"));
        // Team index 1 shows how the other team sees the shield, switching its tint from blue to
        // red.
        shield.GetComponent<ShieldScript>().SetThisShieldColorWithMyTeamIndex(1);
        Assert.Equal(new Color(1f, 0.5f, 0.5f, 0.5f), shield.GetComponentInChildren<MeshRenderer>().material.color);   // the enemy's: red
        // bob's shot is stopped by the shield, while the player's own shot passes it and lowers
        // bob's health.
        Run("remote fire bob");
        Assert.Equal(100, Health(Me));
        Aim(0.1f);
        Assert.True(Health(Bob) < 100);
        // After five seconds the shield object is destroyed, and bob's next shot reaches the
        // player.
        Run("wait 5");
        Assert.True(shield == null);
        Run("remote fire bob");
        Assert.True(Health(Me) < 100);
    }

    [Fact]
    public void AnUltimateHoldsThePlayerStillThroughItsAnimation()
    {
        StartDuel();
        Use(2);
        Run("wait 0.1", "touch " + MoveStick + " 90 90", "drag " + MoveStick + " 140 90");
        var at = Me.transform.position;
        Assert.True(Me.ani.GetCurrentAnimatorStateInfo(0).IsName("UltimateAttack"));
        Run("wait 0.6");
        // The isUltimateAttack flag is already cleared 0.7 s after use, yet the position checks
        // below show movement stays held longer.
        Assert.False(Me.ani.GetBool("isUltimateAttack"));
        Assert.True(Effect("PowerFX", "SkillDoubleShot"));   // the second skill's effect (the code's fixed slot 1)
        Run("wait 0.7");
        // The move stick has been held since 0.1 s, yet 1.4 s after use the player has not moved;
        // by 1.7 s it has.
        Assert.Equal(at, Me.transform.position);
        Run("wait 0.3");
        Assert.NotEqual(at, Me.transform.position);
    }

    [Fact]
    public void ReloadRefillsAtOnce()
    {
        StartDuel(4);
        // With only 3 ammo, the reload skill in slot 0 of this loadout refills to the full 100
        // within 0.1 s.
        Run("console SetAmmo 3");
        Use(0);
        Run("wait 0.1");
        Assert.Equal("100 / 100", Me.ammoText.text);
        Assert.True(Effect("ReloadFX", "SkillReload"));
    }

    [Fact]
    public void DoubleShotFiresEveryShotTwiceForItsDuration()
    {
        StartDuel();
        // SetFirerate 1 lets one shot fire in the half-second aim; with double shot it lands
        // twice, 12 each, taking bob from 100 to 76.
        Run("remote move bob -12 -0.7", "console SetFirerate 1");
        Use(1);
        Aim(0.5f);
        Assert.Equal(29, (int)Me.ammo);
        Assert.Equal(76, Health(Bob));
        Release();
        // After five seconds the effect has ended, so the same aim deals a single 12, 76 to 64.
        Run("wait 5");
        Aim(0.5f);
        Assert.Equal(64, Health(Bob));
    }

    [Fact]
    public void PowerShotMakesTheNextHitHalfAgainAsHard()
    {
        StartDuel(2);
        // With damage 10, the powered hit takes 15, 100 to 85, and the next regular hit a second
        // later takes 10, down to 75.
        Run("remote move bob -12 -0.7", "console SetDamage 10", "console SetFirerate 1");
        Use(1);
        Aim(0.5f);
        Assert.Equal(85, Health(Bob));
        Run("wait 1");
        Assert.Equal(75, Health(Bob));
    }

    [Fact]
    public void AMineHurtsAnEnemyForItsOwnerAndGoesWhenTheOwnerDies()
    {
        StartDuel(3);
        // Two 35-damage shots leave bob at 30, so the mine's hit below must kill him.
        Run("remote move bob -12 -0.7", "console SetDamage 35", "click Canvas/controllers/AutoButton");
        for (int i = 0; i < 2; i++) { Aim(0.1f); Release(); }
        Assert.Equal(30, Health(Bob));
        Use(2);
        Run("wait 1.1");
        var mine = Spawned("Mine_Instantiate").GetComponent<dmProjectileMine>();
        Assert.Equal("Mine", mine.tag);
        Assert.True(mine.isVisible);   // to its owner's team only
        // Team index 1 hides the mine's mesh; index 0 shows it again before bob walks onto it.
        mine.SetThisMineVisibleWithMyTeamIndex(1);
        Assert.False(mine.GetComponentInChildren<MeshRenderer>().enabled);
        mine.SetThisMineVisibleWithMyTeamIndex(0);
        // Moving bob to the player's own position sets off the mine; the kill is credited to the
        // mine's owner and the mine object is destroyed.
        Run("remote move bob " + Me.transform.position.x + " " + Me.transform.position.z, "wait 0.1");
        Assert.Equal(CharacterLifeState.Dead, Bob.charState);
        Assert.Equal((1, 0), (PlayerExtensions.GetKill(Me.photonView), PlayerExtensions.GetAssist(Me.photonView)));   // a kill, not an assist too
        Assert.True(mine == null);
        // After bob respawns and the 11-second wait, a second mine is laid and then disappears
        // once bob's fire kills its owner.
        Run("remote move bob -12 -0.7", "wait 11");
        Use(2);
        Run("wait 1.1");
        mine = Spawned("Mine_Instantiate").GetComponent<dmProjectileMine>();
        Fire(9, "remote fire bob");
        Run("wait 0.1");
        Assert.True(mine == null);
    }

    [Fact]
    public void AMineHitAssistsTheKillThatFollows()
    {
        StartDuel(3);
        AddCarl();
        Use(2);
        // The mine hit leaves bob between 1 and 99 health; carl then finishes him, and the player
        // is credited an assist for the earlier hit.
        Run("wait 1.1", "remote move bob " + Me.transform.position.x + " " + Me.transform.position.z, "wait 0.1");
        Assert.InRange(Health(Bob), 1, 99);
        Run("remote move carl -14 -0.7", "remote move bob -12 -0.7");
        Fire(9, "remote fire carl bob");
        Run("wait 0.5");
        Assert.Equal(CharacterLifeState.Dead, Bob.charState);
        Assert.Equal(1, PlayerExtensions.GetAssist(Me.photonView));
    }

    [Fact]
    public void HealAddsThirtyToTheTeammateItHits()
    {
        StartDuel(1);
        AddCarl();
        // bob's shot leaves carl at 88; the heal adds 30 at once, to 118, above 100.
        Run("remote move carl -16 -0.7", "remote move bob -10 -0.7", "wait 3", "remote fire bob carl");
        Assert.Equal(88, Health(Avatar("carl")));
        Use(2);
        Run("wait 0.05");
        Assert.Equal(118, Health(Avatar("carl")));
        // The visible projectile is still travelling after the health was added and ends within
        // 0.6 of carl at x −16.
        var dummy = Object.FindObjectsOfType<dmDummyProjectile>().Single(d => d.gameObject.activeSelf);
        Assert.False(dummy.arrived);
        Run("wait 0.3");
        Assert.InRange(dummy.transform.position.x, -16.6f, -15.4f);
        Assert.True(Effect("HealingHitFX", "SkillDash"));
    }

    [Fact]
    public void AnArmorZoneHalvesDamageToTeammatesInsideUntilItIsRemoved()
    {
        StartDuel(1);
        // bob at x −19 stands inside the ArmorUp zone this loadout places with slot 1.
        Run("remote move bob -19 -0.7");
        Use(1);
        Run("wait 0.1");
        Assert.NotNull(Spawned("ArmorUpZone_Instantiate"));
        Run("remote fire bob");
        Assert.Equal(84, Health(Me));   // the Medic's 90 less half of 12
        Aim(0.1f);
        Release();
        Assert.Equal(85, Health(Bob));   // an enemy inside: full 15
        // After six seconds the zone is gone and the player takes bob's full 12, 84 to 72.
        Run("wait 6");
        Assert.Null(Spawned("ArmorUpZone_Instantiate"));
        Run("remote fire bob");
        Assert.Equal(72, Health(Me));
    }
}
