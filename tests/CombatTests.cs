/*
 * Plays a team deathmatch between the signed-in player and remote players and checks movement,
 * firing, damage, deaths, respawn, the camera, the minimap and weapon stats. DuelTest starts the
 * match and offers helpers for the sticks and for remote players. CombatTests places players with
 * remote move commands and reads health, kills and assists through PlayerExtensions. Timing
 * matters throughout. Reloading, respawning, invincibility and the assist window are each checked
 * by waiting just short of or past their length.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using Xunit;

// A started team-deathmatch game: the signed-in creator (blue) against the remote player bob (red).
public abstract class DuelTest : HostTest
{
    /// <summary>
    /// Both paths end in a space so commands can append screen coordinates directly.
    /// </summary>
    protected const string MoveStick = "Canvas/controllers/moveJoystick/btn ", AimStick = "Canvas/controllers/attackJoystick/btn ";
    protected Player Bob;

    /// <summary>
    /// The callback runs the given lobby commands and stores the chosen character in selection slot
    /// 0; Bob is then found among the spawned avatars.
    /// </summary>
    protected void StartDuel(int character = 0, params string[] lobby)
    {
        StartGameWithBob(0, () => { Run(lobby); Acc.currentSelected[0] = character; });
        Bob = Avatar("bob");
    }

    /// <summary>
    /// Matches an avatar by its owner's nickname; First throws if no Player-tagged object matches.
    /// </summary>
    protected static Player Avatar(string nick) =>
        GameObject.FindGameObjectsWithTag("Player").Select(g => g.GetComponent<Player>()).First(p => p.photonView.owner.NickName == nick);
    protected static int Health(Player p) => PlayerExtensions.GetHealth(p.photonView);
    // up on a stick is the camera's view, +x (towards bob)
    protected void Aim(float s) => Run("touch " + AimStick + "700 90", "drag " + AimStick + "700 140", "wait " + s);
    protected void Release() => Run("release " + AimStick + "700 140", "wait 0.1");
    /// <summary>
    /// Touches the move stick at 90,90, drags dx pixels to the right and holds for s seconds.
    /// </summary>
    protected void Walk(int dx, float s) => Run("touch " + MoveStick + "90 90", "drag " + MoveStick + (90 + dx) + " 90", "wait " + s);
    /// <summary>
    /// carl joins team 0, the player's own team, and spawns.
    /// </summary>
    protected void AddCarl() => Run("remote join carl", "remote team carl 0", "remote spawn carl");
    protected void Fire(int n, string cmd) { for (int i = 0; i < n; i++) Run(cmd); }
}

public class CombatTests : DuelTest
{
    [Fact]
    public void MoveStickRunsOrWalksRelativeToTheCamera()
    {
        StartDuel(0, "click Canvas/MainPanel/SettingButton", "toggle Canvas/SettingPanel/IsDynamicJoystickToggle on", "click Canvas/SettingPanel/ExitButton");
        var stick = Obj(MoveStick.Trim()).GetComponent<dmJoystick>();
        Assert.Equal(0f, stick.canvasGroup.alpha);   // dynamic: shown while touched
        var a = Me.transform.position;
        Walk(50, 1);
        var b = Me.transform.position;
        Assert.Equal(1f, stick.canvasGroup.alpha);
        Assert.Equal(1, Me.ani.GetInteger("state"));
        Assert.True(Mathf.Abs(b.z - a.z + 5) < 0.3f && b.x == a.x);   // right on the stick: the camera's right, 5 a second
        Walk(10, 1);
        Assert.Equal(2, Me.ani.GetInteger("state"));   // a small push walks at half speed
        Assert.InRange(b.z - Me.transform.position.z, 2.3f, 2.7f);
        Run("release " + MoveStick + "100 90");
        Assert.Equal(0, Me.ani.GetInteger("state"));
        Assert.Equal(0f, stick.canvasGroup.alpha);
    }

    [Fact]
    public void AimingFiresByItselfOrOnReleaseInManualModeAndHitsVibrate()
    {
        StartDuel();
        // Bob is moved into range on the +x side. During 0.4 s of aiming, auto mode fires two to
        // four shots of 12 damage each, and the ammo spent out of 30 gives the count.
        Run("remote move bob -12 -0.7");
        Aim(0.4f);
        Assert.Equal(90f, Me.turret.eulerAngles.y, 1);
        int shots = 30 - Me.ammo;
        Assert.InRange(shots, 2, 4);
        Assert.Equal(100 - 12 * shots, Health(Bob));
        Assert.Equal(Health(Bob) / 100f, Bob.healthSlider.slider.value, 3);
        Assert.Equal(Me.ammo + " / 30", Me.ammoText.text);
        Assert.Contains(Object.FindObjectsOfType<PoolParticle>(), p => p.name.StartsWith("HitFX") && p.gameObject.activeSelf);
        Assert.Contains("Vibrate 50 ms", Log);
        // labels face the camera, health bars in team colours as seen by this client
        Assert.Equal(Camera.main.transform.rotation.eulerAngles.ToString(), Bob.label.transform.parent.eulerAngles.ToString());
        Assert.Equal(new[] { dmHexColors.GetColor(dmColor.blue), dmHexColors.GetColor(dmColor.red) }, new[] { Me.healthSlider.barImage.color, Bob.healthSlider.barImage.color });
        Release();
        // Turning auto fire off means aiming alone fires nothing and only the release fires one
        // shot.
        Run("click Canvas/controllers/AutoButton");
        Assert.Equal("AutoOff", GM.ui.autoModeStateImage.sprite.name);
        int ammo = Me.ammo;
        Aim(0.5f);
        Assert.Equal(ammo, (int)Me.ammo);
        Release();
        Assert.Equal(ammo - 1, (int)Me.ammo);
    }

    [Fact]
    public void ReloadButtonOrAnEmptyMagazineRefillsInTheWeaponsReloadTime()
    {
        StartDuel();
        // With a full magazine the reload button does not start a reload.
        Run("click Canvas/controllers/reloadBtn", "wait 0.1");
        Assert.False(Me.ani.GetBool("isReloading"));   // full
        // With one round left, the single shot empties the magazine and the reload starts by
        // itself, with the ammo text red until it ends.
        Run("console SetAmmo 1");
        Aim(0.3f);
        Release();
        Assert.True(Me.ani.GetBool("isReloading"));
        Assert.Equal(Color.red, Me.ammoText.color);
        // 0.8 s after the release it is still reloading; by 1.1 s the magazine is full.
        Run("wait 0.7");
        Assert.True(Me.ani.GetBool("isReloading"));
        Run("wait 0.3");   // the M4: 1 s
        Assert.Equal("30 / 30", Me.ammoText.text);
        Assert.Equal(Color.white, Me.ammoText.color);
    }

    // one shot of mine at bob, then after the delay carl (blue) kills him
    void CarlKillsBobAfterMyHit(int delay)
    {
        StartDuel();
        AddCarl();
        // Auto fire is off so that aiming fires only the single shot on release.
        Run("remote move carl -14 -0.7", "remote move bob -12 -0.7", "click Canvas/controllers/AutoButton");
        Aim(0.1f);
        Release();
        Run("wait " + delay);
        Fire(8, "remote fire carl bob");
    }

    [Fact]
    public void AKillScoresAndFeedsAndAnEarlierHitAssists()
    {
        CarlKillsBobAfterMyHit(0);
        Run("wait 0.5");
        Assert.Equal(CharacterLifeState.Dead, Bob.charState);
        Assert.False(Bob.GetComponent<BoxCollider>().enabled || Bob.healthSlider.gameObject.activeSelf);
        // My earlier hit plus carl's shots kill bob. That counts one kill for carl, one death for
        // bob, one assist for the player and one point in the score's first entry.
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { PlayerExtensions.GetKill(Avatar("carl").photonView), PlayerExtensions.GetDeath(Bob.photonView),
            PlayerExtensions.GetAssist(Me.photonView), R.GetScore()[0] });
        Assert.Equal("<color=blue>carl</color>  =>  <color=red>bob</color>\n", TextOf("Canvas/KillText/killText"));
        // The kill feed line is gone after five seconds.
        Run("wait 5");
        Assert.Equal("", TextOf("Canvas/KillText/killText"));
    }

    [Fact]
    public void TheLocalPlayerDiesWatchesAndRespawnsInvincible()
    {
        StartDuel();
        AddCarl();
        Run("remote move bob -12 -0.7", "wait 3");
        Fire(9, "remote fire bob");
        Run("wait 0.2");
        Assert.Equal(CharacterLifeState.Dead, Me.charState);
        Assert.False(Active("Canvas/controllers/moveJoystick") || Active("Canvas/minimapScript"));
        Assert.Equal("bob (Red)에게 처치당했습니다.", TextOf("Canvas/respawningPanel/deathText"));
        Assert.Equal("10초 후 부활", TextOf("Canvas/respawningPanel/spawnDelayText"));
        // While dead, the camera follows the killer; the switch button moves it to the living
        // teammate's turret.
        Assert.Same(Bob.transform, Me.camFollow.target);
        var fx = Object.FindObjectsOfType<ParticleColor>().First(p => p.name.StartsWith("ExplosionFX") && p.gameObject.activeSelf);
        // The explosion takes the dead player's team colour, blue.
        Assert.Equal(dmHexColors.GetColor(dmColor.blue), fx.particles[0].main.startColor.color);
        Run("click Canvas/SwitchCameraButton");
        Assert.Same(Avatar("carl").turret, Me.camFollow.target);
        Run("wait 10");
        Assert.Equal(CharacterLifeState.Alived, Me.charState);
        Assert.True(Active("Canvas/controllers/moveJoystick") && Active("Canvas/minimapScript") && !Active("Canvas/respawningPanel"));
        Assert.Same(Me.turret, Me.camFollow.target);
        // Respawn places the player within 3 of x = -20.
        Assert.InRange(Me.transform.position.x, -23f, -17f);
        var model = Me.characterManager.GetCurrCharacter(0, false);
        Assert.Contains(false, Enumerable.Range(0, 10).Select(_ => { Run("wait 0.02"); return model.activeSelf; }).ToList());   // blinks
        // A shot right after respawn does no damage; three seconds on, the model is steady and a
        // shot takes 12.
        Run("remote fire bob");
        Assert.Equal(100, Health(Me));
        Run("wait 3", "remote fire bob");
        Assert.True(model.activeSelf && Health(Me) == 88);
    }

    [Fact]
    public void TheCameraShowsTheSpotsThenFollowsAndShakesOnShots()
    {
        SignIn();
        // With auto team off the player has no team yet: the camera shows CameraSpot0, then
        // CameraSpot1 five seconds later, until a team button is pressed.
        Run("click Canvas/MainPanel/CreateRoomButton", "toggle Canvas/CreateRoomPanel/Toggle_AutoTeam off", "click Canvas/CreateRoomPanel/CreateButton", "wait 3");
        var cam = Camera.main.transform;
        Assert.Equal(Obj("CameraSpotsParent/CameraSpot0").transform.position, cam.position);
        Run("wait 5");
        Assert.Equal(Obj("CameraSpotsParent/CameraSpot1").transform.position, cam.position);
        Run("click Canvas/dashboard/teamSelectButton/BlueTeamButton", "wait 1");
        Assert.Equal(Me.turret.position - cam.forward * 10, cam.position);
        Assert.Equal(new Vector3(50.19f, 90f, 0).ToString(), cam.eulerAngles.ToString());   // from 12 up, 10 back
        bool shook = false;
        Aim(0);
        // Aim(0) starts firing, and over 20 frames the camera must leave its follow position at
        // least once.
        for (int i = 0; i < 20; i++) { Run("wait 0.02"); shook |= cam.position != Me.turret.position - cam.forward * 10; }
        Assert.True(shook);
    }

    [Fact]
    public void TheMinimapCentresMeAndShowsTeammatesAndEnemiesInSight()
    {
        StartDuel();
        AddCarl();
        Run("wait 0.5");
        var mm = dmMinimapScript.instance;
        // Markers are picked by name prefix; the player's own point is a separate object.
        var marks = Enumerable.Range(0, mm.transform.childCount).Select(i => mm.transform.GetChild(i)).Where(t => t.name.StartsWith("MinimapPoint(")).ToList();
        Assert.Equal(new[] { Color.red, Color.green }, marks.Select(t => t.GetComponent<UnityEngine.UI.Image>().color));   // bob, carl
        Assert.Equal(new[] { false, true }, marks.Select(t => t.gameObject.activeSelf));   // bob: 43 away, the Soldier sees 12
        Assert.Equal(Vector3.zero, Obj("Canvas/minimapScript/MinimapMyPoint(Clone)").transform.localPosition);
        Run("remote move bob -12 -0.7", "wait 0.1");
        Vector3 me = Me.transform.position, bob = Bob.transform.position;
        Assert.Equal(new Vector3(me.z - bob.z, bob.x - me.x, 0) * 3.5f, marks[0].localPosition);   // ahead is up
        Assert.Equal(new Vector3(me.z, -me.x, 0) * 2.5f, mm.minimap.rectTransform.localPosition);   // 150 px for 60
        // Q must destroy bob's marker, and Unity's == reports a destroyed object as null; four
        // children remain.
        Run("key Q", "wait 0.1");
        Assert.True(marks[0] == null);
        Assert.Equal(4, mm.transform.childCount);
    }

    [Fact]
    public void AHoldButtonRaisesTouchStartAndUp()
    {
        // A bare GameObject is enough; both events are created before listening, and touching then
        // releasing must raise start and then up.
        var b = new GameObject("Hold").AddComponent<dmKeepDownButton>();
        string got = "";
        (b.onTouchStart = new dmKeepDownButton.OnTouchStartHandler()).AddListener(() => got += "down ");
        (b.onTouchUp = new dmKeepDownButton.OnTouchUpHandler()).AddListener(() => got += "up");
        Run("touch Hold 1 1", "release Hold 1 1");
        Assert.Equal("down up", got);
    }

    [Fact]
    public void ShotsPassTeammatesAndDoNoDamageBeforeTheStart()
    {
        StartDuel();
        AddCarl();
        Run("remote move carl -17 -0.7", "remote move bob -12 -0.7", "wait 3");
        // The player and carl share layer 13 and bob has 14, so the shot passes carl at -17 and
        // reaches bob.
        Assert.Equal(new[] { 13, 13, 14 }, new[] { Me.gameObject.layer, Avatar("carl").gameObject.layer, Bob.gameObject.layer });
        Aim(0.1f);
        Assert.Equal(new[] { 100, 88 }, new[] { Health(Avatar("carl")), Health(Bob) });
        Release();
        // With carl moved away and the game state put back to waiting, bob's shot leaves the
        // player at full health.
        Run("remote move carl -30 5");
        R.SetGameState(GameStateForMaster.WaitForGameStartCondition);
        Run("remote fire bob");
        Assert.Equal(100, Health(Me));
    }

    [Fact]
    public void AnAssistExpiresTenSecondsAfterTheHit()
    {
        // With an 11-second delay the hit is older than the assist window, so no assist is
        // counted.
        CarlKillsBobAfterMyHit(11);
        Assert.Equal(CharacterLifeState.Dead, Bob.charState);
        Assert.Equal(0, PlayerExtensions.GetAssist(Me.photonView));
    }

    [Fact]
    public void SpreadStaysWithinTheWeaponsLimitsAndRatesScaleTheAnimations()
    {
        StartDuel();
        Aim(3);
        Assert.InRange((float)Me.currSpread, 5f, 10f);   // M4: +1 a shot, at most 10
        Release();
        // Four seconds without firing brings the spread back to 0.
        Run("wait 4");
        Assert.Equal(0f, (float)Me.currSpread);
        Walk(50, 0.2f);
        Assert.InRange((float)Me.currSpread, 6f, 10f);   // running: at least 6
        // An extreme fire rate still leaves cooltime at 0.01 and attackSpeed at 33.
        Run("console SetFirerate 0.001");
        Assert.Equal(0.01f, (float)Me.cooltime, 3);
        Assert.Equal(33f, Me.ani.GetFloat("attackSpeed"), 3);
        Run("console SetFirerate 1");
        Assert.Equal(1f, Me.ani.GetFloat("attackSpeed"));   // never slower than the clip
        Run("console SetReloadSpeed 2", "console SetReloadSpeed 0");
        Assert.Equal(1.665f, Me.ani.GetFloat("reloadSpeed"), 3);
    }
}
