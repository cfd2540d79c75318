// The host's prefabs (Resources paths): the player avatar, skill objects, AI zombies, pooled effects, powerups, the room item.
using TanksMP;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Maps Resources paths to builder functions that create each prefab in code.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Each call pairs a path with a builder. Other code then gets the object with
        /// Resources.Load on that path, as MapScene and Fx do.
        /// </summary>
        public static void RegisterAll()
        {
            // effects first: the data file and the other prefabs refer to them
            foreach (var n in new[] { "ShotFX", "MuzzleFX", "BulletFX", "HitFX", "ExplosionFX", "SpawnFX", "ZombieFX", "HealingHitFX", "RunFX", "ShieldFX", "EnergyBallFX", "LaserFX", "MineFX", "HealFX", "ArmorFX", "DashFX", "ReloadFX", "PowerFX" })
                EngineHost.RegisterPrefab("Effects/" + n, () => Effect(n));
            // This is a normal pooled effect with a dmDummyProjectile added.
            EngineHost.RegisterPrefab("Effects/HealingDummyMissile", () =>
            {
                var go = Effect("HealingDummyMissile");
                go.AddComponent<dmDummyProjectile>();
                return go;
            });
            EngineHost.RegisterPrefab("UI/RoomItem", RoomItemPrefab.Build);
            foreach (var n in new[] { "MinimapPoint", "MinimapMyPoint" })
                EngineHost.RegisterPrefab("UI/" + n, () => { var g = Node(n); g.AddComponent<Image>(); return g; });
            EngineHost.RegisterPrefab("Prefabs/" + IntroScene.PlayerPrefabName, PlayerPrefab);
            EngineHost.RegisterPrefab("Prefabs/Shield_Instantiate", Shield);
            EngineHost.RegisterPrefab("Prefabs/Mine_Instantiate", Mine);
            EngineHost.RegisterPrefab("Prefabs/ArmorUpZone_Instantiate", ArmorZone);
            // i is copied to k because a for loop shares one variable across passes. Without the
            // copy, every closure would see ZombieNames.Length when it runs.
            for (int i = 0; i < IntroScene.ZombieNames.Length; i++)
            {
                int k = i;
                EngineHost.RegisterPrefab("Prefabs/" + IntroScene.ZombieNames[k], () => Zombie(k));
            }
            // These paths are the ones MapScene's spawners load.
            EngineHost.RegisterPrefab("Powerups/Health", () => Powerup<PowerupHealth>("Health"));
            EngineHost.RegisterPrefab("Powerups/Bullet", () => Powerup<PowerupBullet>("Bullet"));
            EngineHost.RegisterPrefab("Powerups/Shield", () => Powerup<PowerupShield>("Shield"));
        }

        /// <summary>
        /// The effect comes back through Resources.Load, so its path must be registered first. If
        /// the loaded object is not a GameObject, the as cast gives null.
        /// </summary>
        static GameObject Fx(string name) => Resources.Load("Effects/" + name) as GameObject;

        // a pooled particle effect: PoolParticle over one ParticleSystem, in team colour through ParticleColor
        static GameObject Effect(string name)
        {
            var go = Go(name);
            var ps = go.AddComponent<ParticleSystem>();
            var main = ps.main;
            // Each particle system runs for one second.
            main.duration = 1f;
            go.AddComponent<PoolParticle>();
            go.AddComponent<ParticleColor>().particles = new[] { ps };
            return go;
        }

        /// <summary>
        /// This makes a child object with a renderer and a new material named by the given string.
        /// </summary>
        static MeshRenderer Mesh(string name, GameObject parent, string material)
        {
            var r = Go(name, parent.transform).AddComponent<MeshRenderer>();
            r.material = new Material(material);
            return r;
        }

        /// <summary>
        /// The centre is lifted by half the height so the box sits on the origin: a height of 2
        /// puts the centre at y 1 and spans 0 to 2.
        /// </summary>
        static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
        {
            var c = go.AddComponent<BoxCollider>();
            c.size = size;
            c.center = new Vector3(0, size.y / 2, 0);
            c.isTrigger = trigger;
            return c;
        }

        // character models: Character<i>/Weapon<j>/ShotPosition, Character<i>/BodyRotatePosition, Zombie (dmCharacterManager)
        public static dmCharacterManager CharacterModels(GameObject parent)
        {
            var models = Go("Models", parent.transform);
            var m = models.AddComponent<dmCharacterManager>();
            var data = GameData.Section("gameData");
            m.characters = new GameObject[data.GetProperty("characterList").GetArrayLength()];
            int weapons = data.GetProperty("weapons")[0].GetProperty("weapon").GetArrayLength();
            for (int i = 0; i < m.characters.Length; i++)
            {
                var c = m.characters[i] = Go("Character" + i, models.transform);
                for (int j = 0; j < weapons; j++)
                {
                    var w = Go("Weapon" + j, c.transform);
                    Go("ShotPosition", w.transform).transform.localPosition = new Vector3(0, 1.5f, 1f);
                }
                Go("BodyRotatePosition", c.transform);
            }
            // The zombie model sits beside the characters and has its own BodyRotatePosition.
            m.zombie = Go("Zombie", models.transform);
            Go("BodyRotatePosition", m.zombie.transform);
            return m;
        }

        static GameObject PlayerPrefab()
        {
            var go = Go(IntroScene.PlayerPrefabName);
            go.tag = "Player";
            go.layer = 20;
            go.AddComponent<PhotonView>();
            var ani = go.AddComponent<Animator>();
            // the tiny controller: layer 0 movement, layer 1 firing (FireReady while isFireReady), events by name
            ani.AddLayerState(0, "Idle", null);
            ani.AddLayerState(0, "Dead", "isDead");
            // the reload clip lasts 3.33 s (Player.ChangeReloadSpeed's default), its end event refills
            ani.AddLayerState(0, "Reload", "isReloading", 3.33f, "ReloadComplete", 3.33f, "reloadSpeed");
            ani.AddLayerState(0, "UltimateAttack", "isUltimateAttack", 1f);
            ani.AddLayerState(0, "Mine", "mine", 1f);
            ani.AddLayerState(1, "Idle", null);
            // The event fires at 0.15 s, halfway through the 0.3 s clip.
            ani.AddLayerState(1, "FireReady", "isFireReady", 0.3f, "Ani_Fire_Event", 0.15f, "attackSpeed", "isZombie");   // the attack event: zombie clip only
            // All speed parameters start at 1, so clips run at their set length: the reload takes
            // 3.33 s at reloadSpeed 1.
            ani.SetFloat("reloadSpeed", 1f);
            ani.SetFloat("attackSpeed", 1f);
            ani.SetFloat("Speed", 1f);
            go.AddComponent<PhotonAnimatorView>();
            go.AddComponent<PhotonTransformView>();
            go.AddComponent<Rigidbody>().useGravity = false;
            // A solid 1×2×1 body that stands on the origin.
            Box(go, new Vector3(1f, 2f, 1f));

            var p = go.AddComponent<Player>();
            var billboard = go.AddComponent<UIBillboard>();
            // Three entries, one for each of the three skill joysticks on the map canvas.
            p.skillData = new[] { new SkillData(), new SkillData(), new SkillData() };
            p.characterManager = CharacterModels(go);
            p.characterRenderers = new[] { Go("Body", go.transform).AddComponent<SkinnedMeshRenderer>() };
            p.characterRenderers[0].material = new Material("Character");
            p.turret = Go("Turret", go.transform).transform;
            p.rotatePoint = Go("RotatePoint", p.turret).transform;
            p.shotPos = Go("ShotPos", p.turret).transform;
            // This is the same offset as every weapon's ShotPosition: 1.5 up and 1 forward.
            p.shotPos.localPosition = new Vector3(0, 1.5f, 1f);
            p.skillTurret = Go("SkillTurret", go.transform).transform;
            p.turretArrow = Mesh("TurretArrow", p.skillTurret.gameObject, "Arrow");
            p.turretArrow.enabled = false;
            p.HideObject = Go("HideObject", go.transform);
            p.blobShadow = Go("BlobShadow", go.transform);
            var zc = Go("ZombieAttackCollider", go.transform);
            // A 1.5×2×1.5 trigger, 1 unit in front of the body and disabled at start.
            p.colliderForZombieAttack = Box(zc, new Vector3(1.5f, 2f, 1.5f), true);
            zc.transform.localPosition = new Vector3(0, 0, 1f);
            p.colliderForZombieAttack.enabled = false;
            p.zombieBreath = go.AddComponent<AudioSource>();
            p.zombieBreath.clip = new AudioClip("ZombieBreath");

            // labels over the avatar: name, health bar, ammo, aim canvas
            var labels = Node("Labels", go);
            labels.AddComponent<Canvas>();
            p.label = Txt("Label", labels);
            p.DebugLabel = Txt("DebugLabel", labels);
            p.ammoText = Txt("AmmoText", labels);
            var hs = Node("HealthSlider", labels);
            p.healthSlider = hs.AddComponent<dmSlider>();
            p.healthSlider.slider = hs.AddComponent<Slider>();
            // The health bar starts full.
            p.healthSlider.slider.value = 1f;
            p.healthSlider.barImage = Img("Bar", hs);
            // The billboard turns only the labels canvas.
            billboard.trans = new[] { labels.transform };
            var aimHolder = Go("AimHolder", go.transform);
            var aim = Node("TargetCanvas", aimHolder);
            p.targetCanvas = aim.AddComponent<Canvas>();
            p.targetCanvas.enabled = false;
            p.crossHairImage = Img("CrossHair", aim);
            // The aim holder and the skill turret are the objects kept for the owner.
            p.targetObjectForOwner = new[] { aimHolder, p.skillTurret.gameObject };

            p.shotSound = new AudioClip("Shot");
            p.explosionClip = new AudioClip("Explosion");
            p.reloadSound = new AudioClip("Reload");
            p.effectSound = new[] { new AudioClip("SpawnEffect") };
            p.effectParticle = new[] { Fx("SpawnFX") };
            p.shotFX = new[] { Fx("ShotFX"), Fx("MuzzleFX"), Fx("BulletFX"), Fx("HitFX") };
            p.explosionFX = Fx("ExplosionFX");
            p.footStep = new[] { new AudioClip("Step1"), new AudioClip("Step2") };
            // Empty arrays are used here rather than null.
            p.bullets = new GameObject[0];
            p.projectiles = new GameObject[0];
            p.ShotParticles = new[] { Fx("MuzzleFX") };
            p.vibrationDuration = 50;
            // This runs once every field of the player is set.
            Inspector(go);
            return go;
        }

        static GameObject Shield()
        {
            var go = Go("Shield_Instantiate");
            go.tag = "Shield";
            go.AddComponent<PhotonView>();
            Mesh("ShieldMesh", go, "Shield");
            // A solid wall 3 wide, 2 tall and 0.5 deep.
            Box(go, new Vector3(3f, 2f, 0.5f));
            var s = go.AddComponent<ShieldScript>();
            s.explosionClip = new AudioClip("ShieldBreak");
            s.explosionFX = Fx("ShieldFX");
            return go;
        }

        static GameObject Mine()
        {
            var go = Go("Mine_Instantiate");
            go.tag = "Mine";
            go.AddComponent<PhotonView>();
            Mesh("MineMesh", go, "Mine");
            Box(go, new Vector3(1f, 0.5f, 1f), true);
            // In Unity, trigger events need a rigidbody on one side; making it kinematic stops
            // physics from moving the mine.
            go.AddComponent<Rigidbody>().isKinematic = true;
            var m = go.AddComponent<dmProjectileMine>();
            m.explosionFX = Fx("ExplosionFX");
            m.explosionClip = new AudioClip("MineExplosion");
            return go;
        }

        static GameObject ArmorZone()
        {
            var go = Go("ArmorUpZone_Instantiate");
            go.AddComponent<PhotonView>();
            Mesh("ZoneMesh", go, "ArmorZone");
            go.AddComponent<dmArmorZoneScript>();
            return go;
        }

        // the four AI zombie kinds: normal, fast, tank, boss
        static GameObject Zombie(int kind)
        {
            var go = Go(IntroScene.ZombieNames[kind]);
            go.tag = "ZombieAI";
            go.AddComponent<PhotonView>();
            go.AddComponent<Rigidbody>().useGravity = false;
            Box(go, new Vector3(1f, 2f, 1f));
            Mesh("Body", go, "Zombie");
            var ai = go.AddComponent<AIPathCustom>();
            ai.maxHealth = new[] { 100f, 60f, 250f, 600f }[kind];
            ai.speed = new[] { 3f, 5f, 2f, 2.5f }[kind];
            ai.attackDamage = new[] { 10, 8, 20, 30 }[kind];
            return go;
        }

        /// <summary>
        /// The name feeds the object name, the material and the clip, so "Health" gives
        /// PowerupHealth. T is the pickup component.
        /// </summary>
        static GameObject Powerup<T>(string name) where T : Powerup
        {
            var go = Go("Powerup" + name);
            Mesh("Mesh", go, "Powerup" + name);
            Box(go, new Vector3(1f, 1f, 1f), true);
            // Like the mine, this is a trigger with a kinematic rigidbody, so the pickup stays in
            // place and still reports overlaps.
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<T>().useClip = new AudioClip("Powerup" + name);
            return go;
        }
    }
}
