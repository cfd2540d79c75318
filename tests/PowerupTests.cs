/*
 * Checks powerups and the Pool class. A shot's effects come from pools and go back after their
 * duration. A taken powerup hides and shows again after the spawner's respawnTime. Each powerup's
 * Apply accepts or refuses by its own rule. Pool is checked for preload, limit, despawn and
 * destroy. Most tests run in a started game with bob, while PoolRules builds its own pool without
 * a game.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using Xunit;

// Powerups on the map and pooled effects, in a started team-deathmatch game against the remote player bob.
public class PowerupTests : HostTest
{
    /// <summary>
    /// Bob is the Player that is not the local one.
    /// </summary>
    static Player Bob => Object.FindObjectsOfType<Player>().First(p => p != Me);
    static ObjectSpawner Spawner(string name) => Obj(name).GetComponent<ObjectSpawner>();

    [Fact]
    public void AShotSpawnsPooledEffectsThatReturnAfterTheirDuration()
    {
        StartGameWithBob();
        // Moving bob to x -12 on the player's z lines up his shot.
        Run("remote move bob -12 " + GM.localPlayer.transform.position.z, "remote fire bob");
        var pools = Object.FindObjectsOfType<Pool>();
        Assert.NotEmpty(pools);
        var pool = pools.First(p => p.active.Count > 0);
        var fx = pool.active[0];
        Assert.True(fx.activeInHierarchy);
        Run("wait 1.1");   // the effect's longest particle duration is 1 s
        Assert.Empty(pool.active);
        Assert.False(fx.activeInHierarchy);
        Run("remote fire bob");
        Assert.Same(fx, pool.active[0]);   // reused, not a new instance
    }

    [Fact]
    public void WalkingOverAPowerupAppliesIt_ItHidesAndRespawnsAfterTheDelay()
    {
        StartGameWithBob();
        var s = Spawner("BulletSpawner");
        var bullet = s.obj.GetComponent<PowerupBullet>();
        // Moving bob onto the bullet spawner takes the powerup, so his ammo and bullet kind come
        // from its fields.
        Run("remote move bob -6 -5", "wait 0.1");
        Assert.Equal(bullet.amount, Bob.photonView.GetAmmo());
        Assert.Equal(bullet.bulletIndex, Bob.photonView.GetBullet());
        Assert.False(s.obj.activeInHierarchy);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip == bullet.useClip);
        // Moves bob away so he cannot take it again; it stays hidden until respawnTime has passed.
        Run("remote move bob 20 0", "wait " + (s.respawnTime - 1));
        Assert.False(s.obj.activeInHierarchy);
        Run("wait 1.1");
        Assert.True(s.obj.activeInHierarchy);
    }

    [Fact]
    public void EachPowerupsRefusalRule()
    {
        StartGameWithBob();
        var health = Spawner("HealthSpawner").obj.GetComponent<PowerupHealth>();
        var bullet = Spawner("BulletSpawner").obj.GetComponent<PowerupBullet>();
        var shield = Spawner("ShieldSpawner").obj.GetComponent<PowerupShield>();
        var v = Bob.photonView;
        Run("remote move bob 0 5", "wait 0.1");
        Assert.True(health.gameObject.activeInHierarchy);   // refused at full health
        // Five below max: the 20 % gain is capped at max.
        v.SetHealth(Bob.maxHealth - 5);
        Assert.True(health.Apply(Bob));
        Assert.Equal((int)Bob.maxHealth, v.GetHealth());   // +20 % of max, up to max
        v.SetHealth(10);
        health.Apply(Bob);
        // From 10 health the gain is 20 % of max, so with a max of 100 the result is 30.
        Assert.Equal(10 + (int)(Bob.maxHealth * 0.2f), v.GetHealth());
        Assert.True(bullet.Apply(Bob));
        Assert.False(bullet.Apply(Bob));   // already the same kind and amount
        // A shield is accepted again while one is already held.
        Assert.True(shield.Apply(Bob) && shield.Apply(Bob));
    }

    [Fact]
    public void PoolRules()
    {
        var prefab = new GameObject("Fx");
        var pool = new GameObject("FxPool").AddComponent<Pool>();
        pool.prefab = prefab;
        pool.preLoad = 2;
        pool.PreLoad();
        pool.PreLoad();
        Assert.Equal(2, pool.inactive.Count);   // tops up to preLoad, no more
        var first = pool.inactive[0];
        var a = pool.Spawn(Vector3.zero, Quaternion.identity);
        Assert.Same(first, a);   // oldest inactive first
        pool.limit = true;
        pool.maxCount = 2;
        // With maxCount 2, a and b fill the pool, so a third spawn returns null.
        var b = pool.Spawn(Vector3.zero, Quaternion.identity);
        Assert.Null(pool.Spawn(Vector3.zero, Quaternion.identity));   // at the limit
        pool.Despawn(a);
        pool.Despawn(a);   // a second despawn changes nothing
        Assert.Equal(new[] { a }, pool.inactive);
        Assert.Equal(new[] { b }, pool.active);
        pool.Despawn(b);
        pool.DestroyCount(1);   // the most recently despawned
        Assert.Equal(new[] { a }, pool.inactive);
        // Refills to the preLoad of 2; DestroyUnused(true) then trims to the new preLoad of 1, and
        // false removes every inactive object.
        pool.PreLoad();
        pool.preLoad = 1;
        pool.DestroyUnused(true);
        Assert.Single(pool.inactive);
        pool.DestroyUnused(false);
        Assert.Empty(pool.inactive);
    }
}
