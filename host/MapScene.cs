// The host's map scenes (build index = room MapNumber): GameManager, the in-game canvas (UIGame), spawn areas, map properties, camera, powerups.
using TanksMP;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    public static class MapScene
    {
        /// <summary>
        /// The map number picks the sizes: map 1 gets a 60 minimap and a spawn half-distance of 20,
        /// and every other value gets 80 and 28. It also names the world materials and the minimap
        /// sprite. The order matters: the canvas is built before the GameManager, which needs the
        /// UIGame and the canvas children. The buttons are hooked last, because their handlers
        /// belong to gm, console and ui.
        /// </summary>
        public static void Build(int map)
        {
            // camera first: GameManager and UIMain-like scripts read Camera.main in Awake
            var cam = MainCamera();
            // The camera starts 12 up and 10 back, the same values the FollowTarget gets as height
            // and distance.
            cam.transform.position = new Vector3(0, 12, -10);
            Go("AudioListener", cam.transform, typeof(AudioListener));
            var follow = cam.AddComponent<FollowTarget>();
            follow.distance = 10f;
            follow.height = 12f;

            var spots = Go("CameraSpotsParent");
            spots.tag = "CameraSpotsParent";
            // Three spots go at x = -10, 0 and 10 (i = 0 gives -10 and i = 2 gives 10), each at
            // the camera's starting height and depth. They are found through the tag on their
            // parent.
            for (int i = 0; i < 3; i++) Go("CameraSpot" + i, spots.transform).transform.position = new Vector3(-10 + 10 * i, 12, -10);

            // map properties: world materials, minimap, fog of war
            var mp = Go("MapProperties");
            mp.tag = "MapProperties";
            var props = mp.AddComponent<dmMapProperties>();
            // The names carry the map number, so map 2 gives "Ground2" and "Walls2".
            props.WorldMaterials = new[] { new Material("Ground" + map), new Material("Walls" + map) };
            props.MinimapSprite = new Sprite("Minimap" + map);
            // Only an exact map == 1 gets the smaller 60 by 60 minimap; maps 0, 2 or 3 all get 80.
            props.MinimapWidth = props.MinimapHeight = map == 1 ? 60 : 80;
            props.fogOfWarManager = mp.AddComponent<FogOfWarManager>();

            // spawn areas (BoxCollider bounds): teams on opposite sides, zombies in the middle
            float half = map == 1 ? 20 : 28;
            Area("SpawnPositionForTeam0", new Vector3(-half, 0, 0));
            Area("SpawnPositionForTeam1", new Vector3(half, 0, 0));
            // Two objects share the zombie tag, so the zombies have two spawn areas. They sit at z
            // = ±0.75·half: map 1 gives ±15 and map 2 gives ±21, while the teams sit at x = ±20 or
            // ±28.
            Area("SpawnPositionForZombieAI", new Vector3(0, 0, half * 0.75f));
            Area("SpawnPositionForZombieAI", new Vector3(0, 0, -half * 0.75f));

            // powerups
            Spawner("HealthSpawner", "Powerups/Health", new Vector3(0, 0, 5), 20f);
            Spawner("BulletSpawner", "Powerups/Bullet", new Vector3(-6, 0, -5), 20f);
            Spawner("ShieldSpawner", "Powerups/Shield", new Vector3(6, 0, -5), 30f);

            // The canvas comes first so that ui is set and the named children exist for the
            // FindDeep and Hook lookups below.
            var canvas = BuildCanvas(out var ui);

            var gmGo = Go("GameManager");
            var gm = gmGo.AddComponent<GameManager>();
            gm.ui = ui;
            // Index 0 is blue and index 1 is red, the same order as SpawnPositionForTeam0/1 and
            // the minimap's teamTagName and teamColor.
            gm.teams = new[] { Team("Blue", dmColor.blue), Team("Red", dmColor.red) };
            gm.bgm = new[] { new AudioClip("Battle1"), new AudioClip("Battle2"), new AudioClip("Battle3"), new AudioClip("Battle4") };
            gm.audioResources = new AudioResources
            {
                SwitchAutoModeButtonPushed = new AudioClip("SwitchAuto"),
                ZombieAttack = new AudioClip("ZombieAttack"),
                ZombieDead = new AudioClip("ZombieDead"),
            };
            gm.particleResources = new ParticleResources();
            // BuildCanvas creates the ExitGamePanel by name under the canvas; the CancelButton
            // hook below reads this reference.
            gm.exitGamePanel = FindDeep(canvas.transform, "ExitGamePanel").gameObject;
            gm.debugText = Txt("DebugText", canvas, "", false);
            var console = gmGo.AddComponent<dmGameConsoleScript>();
            var fps = gmGo.AddComponent<dmFPSCounter>();   // the game console's overlay, gone with the map
            // The counter starts disabled, and its text lives on the map canvas.
            fps.enabled = false;
            fps.fpsText = Txt("FPSText", canvas, "", false);
            var perf = gmGo.AddComponent<dmPerformanceTestManager>();
            perf.canvas = canvas.transform;
            // This uses the same Resources path that BuildCanvas loads for the minimap's point
            // prefab.
            perf.canvasObjects = new[] { Resources.Load("UI/MinimapPoint") as GameObject };
            perf.photonObjectNames = new[] { "Mine_Instantiate", "ArmorUpZone_Instantiate" };

            // buttons wired to the GameManager's handlers
            Hook(canvas, "reloadBtn", gm.DoReloading);
            Hook(canvas, "AutoButton", gm.SwitchAutoButtonPressed);
            Hook(canvas, "SwitchCameraButton", gm.SwitchCameraButtonPressed);
            Hook(canvas, "LeaveButton", gm.leaveRoom);
            Hook(canvas, "GameOverLeaveButton", gm.leaveRoom);
            // Cancel only hides the exit panel; LeaveButton and GameOverLeaveButton both call
            // leaveRoom.
            Hook(canvas, "CancelButton", () => gm.exitGamePanel.SetActive(false));
            // This only raises a flag on the GameManager; it takes no other action here.
            Hook(canvas, "InstantReviveButton", () => gm.isInstantReviveButtonPressed = true);
            Hook(canvas, "dashboardSwitchButton", ui.SwitchDashboard);
            Hook(canvas, "ConsoleButton", console.DebugConsoleButtonPressed);
            // This runs after every field and listener on the three roots has been set.
            foreach (var root in new[] { gmGo, canvas, cam }) Inspector(root);
        }

        /// <summary>
        /// This finds the named object anywhere below root and adds a listener to its Button.
        /// Listeners add up, so hooking the same name twice makes it fire twice.
        /// </summary>
        static void Hook(GameObject root, string name, UnityEngine.Events.UnityAction a) =>
            FindDeep(root.transform, name).GetComponent<Button>().onClick.AddListener(a);

        /// <summary>
        /// Each team gets its own material, named after the team and tinted with the colour
        /// dmHexColors returns.
        /// </summary>
        static Team Team(string name, dmColor color)
        {
            var m = new Material(name);
            m.color = dmHexColors.GetColor(color);
            return new Team { name = name, material = m };
        }

        /// <summary>
        /// The object is named and tagged with the same string. The 6×1×6 box centred on pos gives
        /// bounds of pos ±3 in x and z, so team 0 on map 1 covers x from -23 to -17.
        /// </summary>
        static void Area(string tag, Vector3 pos)
        {
            var go = Go(tag);
            go.tag = tag;
            go.transform.position = pos;
            var c = go.AddComponent<BoxCollider>();
            c.size = new Vector3(6, 1, 6);
            c.isTrigger = true;
            c.enabled = false;   // an area for GetSpawnPosition's bounds, not a body
        }

        /// <summary>
        /// The PhotonView is added next to the spawner. The prefab comes through Resources.Load, so
        /// the path must already be registered.
        /// </summary>
        static void Spawner(string name, string prefab, Vector3 pos, float respawn)
        {
            var go = Go(name);
            go.transform.position = pos;
            go.AddComponent<PhotonView>();
            var s = go.AddComponent<ObjectSpawner>();
            s.prefab = Resources.Load(prefab) as GameObject;
            s.respawnTime = respawn;
        }

        // the in-game canvas: objects named after UIGame's fields, wired as the inspector would
        static GameObject BuildCanvas(out UIGame ui)
        {
            // ui is assigned early through the out parameter, but its fields are only filled by
            // Wire at the end.
            var c = Node("Canvas");
            c.AddComponent<Canvas>();
            ui = c.AddComponent<UIGame>();

            var controls = Node("controllers", c);
            Stick(controls, "moveJoystick", new Vector3(90, 90, 0), false);
            Stick(controls, "attackJoystick", new Vector3(700, 90, 0), true);
            var skills = Node("skillJoystick", controls);
            // The skill sticks sit at x = 560, 630 and 700, all at y = 200, above the attack stick
            // at 700.
            for (int i = 0; i < 3; i++) Stick(skills, "Skill" + i, new Vector3(560 + 70 * i, 200, 0), true);
            Btn("reloadBtn", controls, null, "재장전").transform.localPosition = new Vector3(780, 200, 0);
            var auto = Btn("AutoButton", controls, null);
            Img("autoModeStateImage", auto.gameObject, true, "AutoOn");
            // Index 0 is AutoOn, the sprite the state image starts with, and index 1 is AutoOff.
            ui.autoModeStateSprites = new[] { new Sprite("AutoOn"), new Sprite("AutoOff") };
            var cancel = Img("skillCancelImage", c, false);
            cancel.rectTransform.anchoredPosition = new Vector2(400, 400);
            cancel.rectTransform.sizeDelta = new Vector2(80, 80);
            Btn("SwitchCameraButton", c, null, "관전 전환");

            var dash = Node("dashboard", c);
            var names = Node("name", dash);
            // This makes ten texts named team digit then slot digit: Name00 to Name04, then Name10
            // to Name14.
            for (int t = 0; t < 2; t++)
                for (int o = 0; o < 5; o++) Txt("Name" + t + o, names);
            var teamButtons = Node("teamSelectButton", dash);
            // Both team buttons get a tag equal to their name.
            Btn("BlueTeamButton", teamButtons, null, "블루 팀").gameObject.tag = "BlueTeamButton";
            Btn("RedTeamButton", teamButtons, null, "레드 팀").gameObject.tag = "RedTeamButton";
            Btn("dashboardSwitchButton", c, null, "점수판");
            Btn("ConsoleButton", c, null, "콘솔");

            var mm = Node("minimapScript", c);
            var minimap = mm.AddComponent<dmMinimapScript>();
            minimap.minimap = Img("MinimapImage", mm);
            minimap.minimap.rectTransform.sizeDelta = new Vector2(150, 150);
            minimap.point_Inst = (Resources.Load("UI/MinimapPoint") as GameObject).GetComponent<RectTransform>();
            minimap.myPoint_Inst = (Resources.Load("UI/MinimapMyPoint") as GameObject).GetComponent<RectTransform>();
            // Index order matches the teams array: 0 is Team0 in blue, 1 is Team1 in red.
            minimap.teamTagName = new[] { "Team0", "Team1" };
            minimap.teamColor = new[] { dmHexColors.GetColor(dmColor.blue), dmHexColors.GetColor(dmColor.red) };
            minimap.mySightRange = 15f;
            // The radius of 75 is half the 150 by 150 minimap image set above.
            minimap.minimapRadius = 75f;

            // Each text is a direct child of the canvas, named after the field it fills.
            foreach (var n in new[] { "startGameText", "timeText", "roundTimeText", "startTimeText", "roundWinnerText", "waveText", "waveBonusText", "leftZombiesText" })
                Txt(n, c);
            var kill = Node("KillText", c);
            kill.AddComponent<dmKillTextScript>().killText = Txt("killText", kill);

            var resp = Node("respawningPanel", c, false);
            Txt("deathText", resp);
            Txt("spawnDelayText", resp);
            Btn("InstantReviveButton", resp, null, "즉시 부활");

            var over = Node("gameOverMenu", c, false);
            Txt("gameOverText", over);
            Txt("ResultText", over);
            Btn("GameOverLeaveButton", over, null, "나가기");

            var exit = Node("ExitGamePanel", c, false);
            Txt("Text", exit, "방을 나가시겠습니까?");
            Btn("LeaveButton", exit, null, "나가기");
            Btn("CancelButton", exit, null, "취소");

            // Wire runs only after every named object exists, and before the skill loop, which
            // reads the ui.skillJoystick array that Wire fills.
            Wire(ui, c.transform);
            foreach (var s in ui.skillJoystick) s.isOn = true;   // inspector value: the skill buttons start enabled
            return c;
        }

        // a joystick: holder (shown/hidden, positioned) / btn (dmJoystick + CanvasGroup, child 0 = ball), cooltime text, icon
        static void Stick(GameObject parent, string name, Vector3 pos, bool skill)
        {
            var holder = Node(name, parent);
            holder.transform.localPosition = pos;
            var btnImg = Img("btn", holder);
            var go = btnImg.gameObject;
            // Ball is the first child created under btn, which makes it child 0 as the joystick
            // expects; adding another child before it would change that.
            Img("Ball", go);
            var j = go.AddComponent<dmJoystick>();
            j.canvasGroup = go.AddComponent<CanvasGroup>();
            // Each of the three events gets its own new handler instance.
            j.onTouchStart = new dmJoystick.OnTouchStartHandler();
            j.onTouchUp = new dmJoystick.OnTouchUpHandler();
            j.onMove = new dmJoystick.OnMoveHandler();
            // The touch zone is a sibling of btn under the holder, not a child of btn.
            j.TouchZone = Img("TouchZone", holder);
            if (skill)
            {
                Txt("cooltimeText", holder);
                Img("infoImage", holder);
            }
        }
    }
}
