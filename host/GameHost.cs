// The host: starts the game server stand-in, registers scenes and prefabs, loads the intro, and runs typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using Opencoding.CommandHandlerSystem;
using TanksMP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class GameHost
    {
        // settings (Program reads them from the environment; tests set them directly)
        public static int ServerPort;
        public static string ServerVersion;
        public static string PrefsFile;
        public static bool NoInternet;
        public static string GoogleAccount;
        public static string FacebookAccount;

        public static bool Quit { get; private set; }
        /// <summary>
        /// Index into EngineHost.Errors of the first error that no command reply has reported yet.
        /// </summary>
        static int errorsSeen;

        public static void ReadEnvironment()
        {
            // An unset or non-numeric variable leaves ServerPort at 0, because TryParse writes 0
            // when it fails.
            int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out ServerPort);
            ServerVersion = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION");
            PrefsFile = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
            // Only the exact value "1" turns the no-internet mode on.
            NoInternet = Environment.GetEnvironmentVariable("GAME_NO_INTERNET") == "1";
            GoogleAccount = Environment.GetEnvironmentVariable("GOOGLE_ACCOUNT");
            FacebookAccount = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT");
        }

        public static void Start()
        {
            Quit = false;
            // These hooks are installed before any scene loads, so the cloud can call them from
            // the first join, RPC or event on.
            PhotonCloud.MasterSawJoin = RemoteMasterSawJoin;
            PhotonCloud.RpcToRemotes = RemoteOwnerGotRpc;
            PhotonCloud.EventToRemotes = RemoteClientsGotEvent;
            Application.version = "1.0";
            Application.internetReachability = NoInternet ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            // An empty string counts the same as no prefs file.
            EngineHost.PrefsFile = string.IsNullOrEmpty(PrefsFile) ? null : PrefsFile;
            GooglePlayConnection.AccountSetting = GoogleAccount;
            Facebook.Unity.FB.AccountSetting = FacebookAccount;
            // The default comes from Application.version, so that value has to be set above before
            // this line runs.
            GameServer.Server.Version = string.IsNullOrEmpty(ServerVersion) ? Application.version : ServerVersion;
            // The server starts before the intro scene builds, because BuildManagers copies
            // GameServer.Server.Url into HttpMgr.
            GameServer.Server.Start(ServerPort);
            Physics.queriesHitTriggers = false;   // project setting: shots pass through triggers (powerups, mines, zones)

            // Prefabs are registered before any scene is built, because the builders load them by
            // resource path, for example Prefabs/Player.
            Prefabs.RegisterAll();
            // Each scene is registered with its name, build index and builder; index 0 is the one
            // loaded below.
            EngineHost.RegisterScene("Intro", 0, IntroScene.Build);
            EngineHost.RegisterScene("Map1", 1, () => MapScene.Build(1));
            EngineHost.RegisterScene("Map2", 2, () => MapScene.Build(2));
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            // The error count is taken after this Step, so anything logged while the intro builds
            // is not reported by the first command.
            EngineHost.Step();
            errorsSeen = EngineHost.Errors.Count;
        }

        public static void Stop() => GameServer.Server.Stop();

        /// <summary>
        /// Runs one command line and returns the reply text. Blank lines and lines starting with
        /// '#' return "". Any exception becomes "error: CMD: MESSAGE", using the inner exception's
        /// message when there is one.
        /// </summary>
        public static string Run(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0].ToLowerInvariant(), result;
            try
            {
                result = Dispatch(cmd, parts, line);
            }
            catch (Exception e)
            {
                result = "error: " + cmd + ": " + (e.InnerException ?? e).Message;
            }
            var sb = new StringBuilder(result);
            if (!EngineHost.LogToOutput)
                for (; errorsSeen < EngineHost.Errors.Count; errorsSeen++) sb.Append("\nerror logged: ").Append(EngineHost.Errors[errorsSeen]);
            // The index moves to the end either way, so errors that were already written to the
            // output are never reported again later.
            errorsSeen = EngineHost.Errors.Count;
            // Only a quit that the game asked for adds this note; the quit command sets Quit
            // itself and replies "bye".
            if (EngineHost.QuitRequested && cmd != "quit") { Quit = true; sb.Append("\nthe game quit"); }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the text after the first `words` words. For "type A  hi" with words 2, i stops
        /// at index 6, just after "A", and Substring(7) gives " hi", so only the first separating
        /// space is dropped. A line with exactly `words` words gives "".
        /// </summary>
        static string Rest(string line, int words)
        {
            int i = 0;
            for (int w = 0; w < words; w++)
            {
                while (i < line.Length && line[i] == ' ') i++;
                while (i < line.Length && line[i] != ' ') i++;
            }
            return i < line.Length ? line.Substring(i + 1) : "";
        }

        /// <summary>
        /// Invariant culture means "1.5" parses the same on every machine; malformed input throws,
        /// and Run turns that into an error reply.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// p[0] is the lowercased command. Handlers that change the game call EngineHost.Step
        /// before replying, so the reply and the next command see the game after it has reacted.
        /// </summary>
        static string Dispatch(string cmd, string[] p, string line)
        {
            switch (cmd)
            {
                case "wait":
                    {
                        if (p.Length < 2) return "usage: wait SECONDS";
                        // Advances game time by the given seconds; the reply then shows Time.time
                        // after the run.
                        EngineHost.Run(F(p[1]));
                        return "waited " + p[1] + " s (time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ")";
                    }
                case "click":
                    {
                        // need 2 counts the command word and the path.
                        var b = Find<Button>(p, 2, out var err);
                        if (b == null) return err;
                        // A button that is not interactable is refused, and its onClick is not
                        // invoked.
                        if (!b.interactable) return "not interactable: " + p[1];
                        b.onClick.Invoke();
                        EngineHost.Step();
                        return "clicked " + p[1];
                    }
                case "type":
                    {
                        var f = Find<InputField>(p, 2, out var err);
                        if (f == null) return err;
                        // The text is everything after the path with inner spaces kept, so "type
                        // A/B hello world" types "hello world".
                        string text = Rest(line, 2);
                        f.text = text;
                        // The end-of-edit listeners receive the same text that was just written
                        // into the field.
                        f.onEndEdit.Invoke(text);
                        EngineHost.Step();
                        return "typed \"" + text + "\" into " + p[1];
                    }
                case "toggle":
                    {
                        var t = Find<Toggle>(p, 3, out var err);
                        if (t == null) return err;
                        if (!t.interactable) return "not interactable: " + p[1];
                        // "on" and "true" in any case, or "1", switch the toggle on; any other
                        // word switches it off.
                        t.isOn = p[2].ToLowerInvariant() == "on" || p[2] == "1" || p[2].ToLowerInvariant() == "true";
                        EngineHost.Step();
                        return p[1] + " is " + (t.isOn ? "on" : "off");
                    }
                case "select":
                    {
                        var d = Find<Dropdown>(p, 3, out var err);
                        if (d == null) return err;
                        if (!d.interactable) return "not interactable: " + p[1];
                        // A non-numeric index throws and comes back as an error reply; a number
                        // outside 0 to Count-1 is refused without changing the value.
                        int v = int.Parse(p[2]);
                        if (v < 0 || v >= d.options.Count) return "no option " + v + " in " + p[1];
                        d.value = v;
                        EngineHost.Step();
                        return p[1] + " = " + v + " (" + d.options[v].text + ")";
                    }
                case "slide":
                    {
                        var s = Find<Slider>(p, 3, out var err);
                        if (s == null) return err;
                        s.value = F(p[2]);
                        EngineHost.Step();
                        // The reply reads the value back from the slider instead of echoing the
                        // argument.
                        return p[1] + " = " + s.value.ToString(CultureInfo.InvariantCulture);
                    }
                case "touch":
                case "drag":
                case "release":
                    return Pointer(cmd, p);
                case "key":
                    {
                        // Key names match KeyCode names case-insensitively, so "escape" presses
                        // KeyCode.Escape.
                        if (p.Length < 2 || !Enum.TryParse<KeyCode>(p[1], true, out var key)) return "error: unknown key " + (p.Length > 1 ? p[1] : "");
                        EngineHost.PressKey(key);
                        EngineHost.Step();
                        return "pressed " + key;
                    }
                case "console":
                    {
                        // Everything after "console" goes to the command handlers; an empty result
                        // is replaced by an echo of the command.
                        string r = CommandHandlers.Run(Rest(line, 1));
                        EngineHost.Step();
                        return string.IsNullOrEmpty(r) ? "console: " + Rest(line, 1) : r;
                    }
                case "remote": return Remote(p, line);
                case "screen": return Screen();
                case "log":
                    // Nothing in this class switches this back off, so every later reply leaves
                    // out the logged errors.
                    EngineHost.LogToOutput = true;
                    return "log on";
                case "quit":
                    Application.Quit();   // as the engine does when the program is closed
                    // Setting Quit here is what stops Run from adding its "the game quit" note for
                    // this command.
                    Quit = true;
                    return "bye";
                case "help":
                    return "commands: wait S | click PATH | type PATH TEXT | toggle PATH on|off | select PATH N | slide PATH V | touch|drag|release PATH X Y | key NAME | console COMMAND ARGS | remote join|team|spawn|move|fire|leave|say|whisper|room|drop ... | screen | log | quit";
                default:
                    return "error: unknown command: " + line;
            }
        }

        // ---- finding objects by path from a scene root (inactive ones too, to say why not) ----
        public static GameObject FindPath(string path)
        {
            // A path such as Canvas/MainPanel/QuickPlayButton starts with a scene root's name, and
            // every later segment picks a child by exact name.
            var names = path.Split('/');
            foreach (var root in EngineHost.SceneRoots())
            {
                // Several roots may share the first name; each one is tried in turn until a root
                // resolves the whole path.
                if (root == null || root.name != names[0]) continue;
                var t = root.transform;
                for (int i = 1; i < names.Length && t != null; i++)
                {
                    // NAME[N]: the Nth (from 0) of the children named NAME, e.g. RoomList/RoomItem(Clone)[1]
                    string want = names[i]; int nth = 0, open = want.LastIndexOf('[');
                    // open > 0 keeps a name that begins with '[' whole. If the text between the
                    // brackets is not a number, TryParse leaves nth at 0 and the segment is used
                    // unchanged as a name.
                    if (open > 0 && want.EndsWith("]") && int.TryParse(want.Substring(open + 1, want.Length - open - 2), out nth)) want = want.Substring(0, open);
                    Transform next = null;
                    // nth counts down once per matching child, so with nth 1 the first match only
                    // lowers it to 0 and the second match is taken.
                    for (int c = 0; c < t.childCount && next == null; c++) if (t.GetChild(c).name == want && nth-- == 0) next = t.GetChild(c);
                    // A segment with no match sets t to null, which ends the loop, and the search
                    // moves on to the next root.
                    t = next;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// need counts the command word, so "toggle" needs 3 words. The checks run in a fixed
        /// order, so an inactive object that has the component is reported as "not active" rather
        /// than "not found".
        /// </summary>
        static T Find<T>(string[] p, int need, out string err) where T : Component
        {
            err = null;
            if (p.Length < need) { err = "error: missing arguments"; return null; }
            var go = FindPath(p[1]);
            if (go == null) { err = "not found: " + p[1]; return null; }
            var c = go.GetComponent<T>();
            if (c == null) { err = "no " + typeof(T).Name + " at " + p[1]; return null; }
            if (!go.activeInHierarchy) { err = "not active: " + p[1]; return null; }
            return c;
        }

        static string Pointer(string cmd, string[] p)
        {
            if (p.Length < 4) return "usage: " + cmd + " PATH X Y";
            var go = FindPath(p[1]);
            if (go == null) return "not found: " + p[1];
            if (!go.activeInHierarchy) return "not active: " + p[1];
            // One event carries the X and Y given on the command line.
            var e = new PointerEventData(new Vector2(F(p[2]), F(p[3])));
            int n = 0;
            // Only components on the object itself are called, never its parents or children, and
            // disabled ones are skipped.
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (!mb.enabled) continue;
                if (cmd == "touch" && mb is IPointerDownHandler d) { d.OnPointerDown(e); n++; }
                if (cmd == "drag" && mb is IDragHandler g) { g.OnDrag(e); n++; }
                if (cmd == "release" && mb is IPointerUpHandler u) { u.OnPointerUp(e); n++; }
            }
            // When no component takes the event, no Step runs and the game is left as it was.
            if (n == 0) return "nothing at " + p[1] + " takes " + cmd;
            EngineHost.Step();
            return cmd + " " + p[1] + " at " + p[2] + "," + p[3];
        }

        // ---- screen: active panels/windows and every active non-empty Text ----
        static string Screen()
        {
            var panels = new List<string>();
            var texts = new List<string>();
            foreach (var root in EngineHost.SceneRoots())
                if (root != null && root.activeInHierarchy) Walk(root.transform, panels, texts);
            var sb = new StringBuilder("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            sb.Append("\npanels: ").Append(panels.Count == 0 ? "(none)" : string.Join(", ", panels));
            foreach (var t in texts) sb.Append('\n').Append(t);
            foreach (var go in GameObject.FindGameObjectsWithTag("Player"))
            {
                var pl = go.GetComponent<Player>();
                if (pl == null || pl.photonView == null) continue;
                var pos = go.transform.position;
                // Each avatar shows its team, health, state, x and z position with one decimal,
                // ammo and bullet; "hidden by fog" appears only when it has a HideObject that is
                // itself inactive.
                sb.Append("\navatar ").Append(go.name).Append(": team ").Append(PlayerExtensions.GetTeam(pl.photonView))
                  .Append(", health ").Append(PlayerExtensions.GetHealth(pl.photonView)).Append(", ").Append(pl.charState)
                  .Append(", at ").Append(pos.x.ToString("0.0", CultureInfo.InvariantCulture)).Append(',').Append(pos.z.ToString("0.0", CultureInfo.InvariantCulture))
                  .Append(", ammo ").Append(PlayerExtensions.GetAmmo(pl.photonView)).Append(" of bullet ").Append(PlayerExtensions.GetBullet(pl.photonView))
                  .Append(pl.HideObject != null && !pl.HideObject.activeSelf ? ", hidden by fog" : "");
            }
            foreach (var s in UnityEngine.Object.FindObjectsOfType<ObjectSpawner>())
                sb.Append("\npowerup ").Append(s.obj.name).Append(s.obj.activeInHierarchy ? ": ready" : ": respawning");
            return sb.ToString();
        }

        static void Walk(Transform t, List<string> panels, List<string> texts)
        {
            // An inactive object ends the walk, so nothing in its subtree is listed.
            if (!t.gameObject.activeSelf) return;
            string n = t.name;
            // Children of shop item buttons are left out of the panel list, so names like
            // periodPanel and pricePanel inside every item do not flood it.
            bool inItem = t.parent != null && t.parent.GetComponent<dmShopButtonScript>() != null;
            if (!inItem && (n.EndsWith("Panel") || n.EndsWith("Window") || n.EndsWith("MessageBox") || n.EndsWith("Menu") || n == "dashboard"))
                panels.Add(Ui.PathOf(t));
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                texts.Add(Ui.PathOf(t) + ": " + text.text.Replace("\n", "\\n"));
            var toggle = t.GetComponent<Toggle>();
            // Toggles and sliders are listed even when they have no text.
            if (toggle != null) texts.Add(Ui.PathOf(t) + ": " + (toggle.isOn ? "on" : "off"));
            var slider = t.GetComponent<Slider>();
            // With "0.##", 0.5 prints as "0.5" and 1 prints as "1".
            if (slider != null) texts.Add(Ui.PathOf(t) + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), panels, texts);
        }

        // ---- remote: act as another player's client in the stand-in cloud ----
        static PhotonPlayer Remote(string name, out string err)
        {
            // a remote player in the room by name (a remote room's own master, Remote1, is there without a `remote join`)
            var pl = PhotonNetwork.playerList.FirstOrDefault(o => !o.IsLocal && o.NickName == name);
            // The first non-local player with that nickname wins.
            err = pl != null ? null : "no remote player " + name + " (remote join " + name + " first)";
            return pl;
        }

        static string Remote(string[] p, string line)
        {
            // "drop" takes no name and must be the only word after "remote".
            if (p.Length == 2 && p[1].ToLowerInvariant() == "drop")
            {
                PhotonCloud.DropConnection();
                EngineHost.Step();
                return "remote: the cloud dropped the connection";
            }
            if (p.Length < 3) return "usage: remote join|team|spawn|move|fire|leave|say|whisper|room NAME ... | remote drop";
            string sub = p[1].ToLowerInvariant(), name = p[2], err;
            switch (sub)
            {
                case "room":
                    {
                        // The mode is matched to a GameMode name without regard to case; an
                        // unknown name throws and becomes an error reply. Without it, mode 0 is
                        // used.
                        int mode = p.Length > 3 ? (int)Enum.Parse(typeof(GameMode), p[3], true) : 0;
                        // "@None" means no password; the reply mentions a password only when
                        // another value was given.
                        string pw = p.Length > 4 ? p[4] : "@None";
                        // what its master's CreateRoom and OnCreatedRoom leave, in map 1 (only the properties the game reads)
                        var props = new Hashtable
                        {
                            ["time"] = 300, ["roundtime"] = dmTimeCode.hideAndStopTime, ["starttime"] = dmTimeCode.hideAndStopTime,
                            ["wave"] = 1, ["zsState"] = 0, ["size"] = new int[2], ["score"] = new int[2], ["isAutoTeam"] = true, ["masterName"] = "Remote1", ["MapNumber"] = 1, ["curScn"] = 1,
                            ["GameMode"] = (GameMode)mode, ["isStartConditionReady"] = false, ["HasStarted"] = false,
                            ["GameState"] = GameStateForMaster.WaitForGameStartCondition, ["PassWord"] = pw,
                        };
                        PhotonCloud.AddRemoteRoom(name, props, 10, new[] { "PassWord", "GameMode", "MapNumber" }, PlayerExtensions.Clear);   // what the room list and quick play read; OnCreatedRoom's Clear of the master
                        EngineHost.Step();
                        return "remote room " + name + " (" + (GameMode)mode + (pw != "@None" ? ", password" : "") + ", master Remote1)";
                    }
                case "join":
                    {
                        // A name that is already in the room is refused, so two remote players
                        // never share a nickname.
                        if (Remote(name, out err) != null) return "remote " + name + " already joined";
                        var pl = PhotonCloud.RemoteJoin(name, new Hashtable());
                        // A null result means the join failed.
                        if (pl == null) return "remote " + name + " could not join (no room?)";
                        PlayerExtensions.SetPerformanceScore(pl, 100);   // character and weapons: unset reads as 0, the first ones
                        EngineHost.Step();
                        return "remote " + name + " joined (id " + pl.ID + ")";
                    }
                case "team":
                    {
                        var pl = Remote(name, out err);
                        if (pl == null) return err;
                        // A missing team argument throws here, and Run reports it as an error.
                        int team = int.Parse(p[3]);
                        // what TeamButtonPusshed does on that client
                        PlayerExtensions.SetTeam(pl, team);
                        PlayerExtensions.SetTimeForOrder(pl);
                        var nmc = NetworkManagerCustom.GetInstance();
                        RoomExtensions.SetSize(PhotonNetwork.room, team, nmc.GetSizeOfTeam(team));
                        // The order starts at 1 and grows by one for each other player on the same
                        // team whose order time is set (not -1) and earlier than this one's; two
                        // such players give order 3.
                        int order = 1;
                        float mine = PlayerExtensions.GetTimeForOrder(pl);
                        foreach (var o in PhotonNetwork.playerList)
                            if (o != pl && PlayerExtensions.GetActualTeam(o) == team && PlayerExtensions.GetTimeForOrder(o) != -1 && mine > PlayerExtensions.GetTimeForOrder(o)) order++;
                        PlayerExtensions.SetOrder(pl, order);
                        PhotonCloud.RemoteRpc(nmc.photonView, "updateDashBoard", pl);
                        EngineHost.Step();
                        return "remote " + name + " chose team " + team + " (order " + order + ")";
                    }
                case "spawn":
                    {
                        var pl = Remote(name, out err);
                        if (pl == null) return err;
                        var gm = GameManager.GetInstance();
                        if (gm == null) return "no game scene";
                        // A player whose team property is missing reads as -1 and is refused.
                        if (Convert.ToInt32(pl.CustomProperties[PlayerExtensions.team] ?? -1) < 0) return "remote " + name + " has no team yet: remote team " + name + " T first";   // a client spawns once it has a team
                        // The spawn point is named after the team, for example
                        // SpawnPositionForTeam0 for team 0.
                        var pos = gm.GetSpawnPosition("SpawnPositionForTeam" + PlayerExtensions.GetTeam(pl));
                        var go = PhotonCloud.RemoteInstantiate(pl, "Prefabs/" + IntroScene.PlayerPrefabName, pos, Quaternion.identity);
                        // The player's ID is appended to the name, so that two remote avatars of
                        // the same prefab stay apart in the screen listing.
                        go.name = go.name + "_" + pl.ID;
                        var av = go.GetComponent<Player>();   // what the owner's client sets for its avatar (ResetCharValues)
                        PlayerExtensions.SetHealth(av.photonView, (int)av.maxHealth);
                        PlayerExtensions.SetHasInstantiate(av.photonView, true);
                        PhotonCloud.RemoteRaiseEvent(pl, (byte)RaiseEventCode.PlayerEnterOrExitEvent, null);   // as its Player.Awake does
                        EngineHost.Step();
                        return "remote " + name + " spawned " + go.name + " at " + pos;
                    }
                case "fire":
                    {
                        var pl = Remote(name, out err);
                        if (pl == null) return err;
                        var av = Avatar(pl);
                        if (av == null) return "remote " + name + " has no avatar";
                        // A fourth word names another remote player's avatar as the target;
                        // without it the local player's avatar is the target.
                        Player target = p.Length > 3 ? Avatar(p[3]) : GameManager.GetInstance()?.localPlayer;
                        if (target != null)
                        {
                            var dir = target.transform.position - av.transform.position;
                            dir.y = 0;
                            // The aim direction is flattened, and a zero direction is skipped so
                            // LookRotation never gets a zero vector.
                            if (dir.sqrMagnitude > 0) av.turret.rotation = Quaternion.LookRotation(dir);
                        }
                        // Without a target the shot is aimed at the shooter's own position.
                        var tp = (target != null ? target.transform : av.transform).position;
                        // Positions are sent as tenths in shorts, so x = 12.34 becomes 123; the
                        // damage is read as a float and cut to an int.
                        PhotonCloud.RemoteRpc(av.photonView, "CmdShoot", new short[] { (short)(tp.x * 10), (short)(tp.z * 10) },
                            (short)av.turret.eulerAngles.y, MissileType.normal, (int)(float)av.damage);
                        av.ShootRayCast(MissileType.normal);   // the shooter's client runs the raycast and the damage
                        EngineHost.Step();
                        return "remote " + name + " fired" + (target != null ? " at " + target.name + " (health " + PlayerExtensions.GetHealth(target.photonView) + ")" : "");
                    }
                case "move":
                    {
                        var av = Avatar(name);
                        // Only a remote player's spawned avatar can be moved this way.
                        if (av == null || p.Length < 5) return "usage: remote move NAME X Z (a spawned avatar)";
                        // Only x and z change; the avatar keeps its height.
                        av.transform.position = new Vector3(F(p[3]), av.transform.position.y, F(p[4]));
                        EngineHost.Step();
                        return "remote " + name + " moved to " + p[3] + "," + p[4];
                    }
                case "leave":
                    {
                        var pl = Remote(name, out err);
                        if (pl == null) return err;
                        PhotonCloud.RemoteLeave(pl);
                        EngineHost.Step();
                        return "remote " + name + " left";
                    }
                case "say":
                    {
                        if (p.Length < 5) return "usage: remote say NAME CHANNEL TEXT";
                        // The chat text starts at the fifth word, after "remote say NAME CHANNEL".
                        PhotonCloud.RemoteChat(name, p[3], Rest(line, 4));
                        EngineHost.Step();
                        return "remote " + name + " said on " + p[3] + ": " + Rest(line, 4);
                    }
                case "whisper":
                    {
                        // as the sender's client writes it: "sender,target,text" (what dmPhotonChat.OnPrivateMessage reads)
                        if (p.Length < 4 || dmPhotonChat.instance == null) return "usage: remote whisper NAME TEXT (to this player)";
                        // The whisper always goes to this client's own chat user id.
                        string to = dmPhotonChat.instance.chatClient.UserId;
                        PhotonCloud.RemotePrivateChat(name, to, name + "," + to + "," + Rest(line, 3));
                        EngineHost.Step();
                        return "remote " + name + " whispered to " + to + ": " + Rest(line, 3);
                    }
                default:
                    return "error: unknown remote command: " + sub;
            }
        }

        /// <summary>
        /// Returns the first Player-tagged avatar whose view is owned by pl, or null when that
        /// player has none.
        /// </summary>
        static Player Avatar(PhotonPlayer pl)
        {
            foreach (var go in GameObject.FindGameObjectsWithTag("Player"))
            {
                var pp = go.GetComponent<Player>();
                if (pp != null && pp.photonView != null && pp.photonView.owner == pl) return pp;
            }
            return null;
        }

        /// <summary>
        /// A name without a remote player, or a remote player without an avatar, gives null.
        /// </summary>
        static Player Avatar(string name) { var pl = Remote(name, out _); return pl != null ? Avatar(pl) : null; }

        // ---- what the remote players' clients do on their own when the cloud reaches them ----
        // the remote master's NetworkManagerCustom.OnPhotonPlayerConnected for the local player
        static void RemoteMasterSawJoin(PhotonPlayer player)
        {
            // The player's properties are cleared before RPC_StartFunc is sent to that player.
            PlayerExtensions.Clear(player);
            NetworkManagerCustom.GetInstance().photonView.RPC("RPC_StartFunc", player);
        }

        // each remote client's NetworkManagerCustom._ResetZombieModeRound for its own avatar (the master's part stays with the local master)
        static void RemoteClientsGotEvent(byte code)
        {
            // Every event code except the zombie-round reset is ignored.
            if (code != (byte)RaiseEventCode.ResetZombieModeRound) return;
            foreach (var pl in PhotonNetwork.playerList)
            {
                // The local player's avatar is left out; only remote avatars get the two RPCs, in
                // this order.
                var av = pl.IsLocal ? null : Avatar(pl);
                if (av == null) continue;
                PhotonCloud.RemoteRpc(av.photonView, "RPC_ZombieModeReset");   // it sets the avatar human first
                PhotonCloud.RemoteRpc(av.photonView, "RPC_RemoveAllMineOfThisView");
            }
        }

        // the owner's part (photonView.isMine) of Player.ResetCharValues and RPC_ZombieModeReset on a remote avatar's own client
        static void RemoteOwnerGotRpc(PhotonView view, string method)
        {
            // Only views owned by a remote player and carrying a Player component are handled, and
            // only the two reset RPCs.
            var av = view.owner == null || view.owner.IsLocal ? null : view.GetComponent<Player>();
            if (av == null || (method != "RPC_ResetCharValues" && method != "RPC_ZombieModeReset")) return;
            PlayerExtensions.SetHealth(view, (int)av.maxHealth);
            // Only the zombie reset also moves the avatar back to its team's spawn point; both
            // RPCs restore health to the maximum.
            if (method == "RPC_ZombieModeReset") av.transform.position = GameManager.GetInstance().GetSpawnPosition("SpawnPositionForTeam" + PlayerExtensions.GetTeam(view));
        }
    }
}
