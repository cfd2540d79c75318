// Stand-in for Photon PUN classic 1.x: PhotonNetwork (the client API) over the in-process cloud, with its per-frame pump.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The hidden pump object: runs the callbacks queued on earlier frames.
public class PhotonMono : MonoBehaviour
{
    void LateUpdate() { PhotonNetwork.Pump(); }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    internal enum St { Disconnected, Connecting, Connected, Master, Lobby, Joining, Room, Leaving, Disconnecting }

    public const int MAX_VIEW_IDS = 1000;
    public static EventCallback OnEventCall;
    public static bool autoJoinLobby = true, automaticallySyncScene, isMessageQueueRunning = true;
    /// <summary>
    /// These are only stored in this stub; in PUN, setting them changes how often the client sends
    /// and serializes.
    /// </summary>
    public static int sendRate = 20, sendRateOnSerialize = 10;
    public static ServerSettings PhotonServerSettings = new ServerSettings();

    internal static St state;
    internal static PhotonPlayer local = new PhotonPlayer(true, -1, "");
    internal static Room current;
    internal static readonly List<Room> rooms = new List<Room>();
    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    internal static readonly List<KeyValuePair<GameObject, int>> spawned = new List<KeyValuePair<GameObject, int>>();
    static readonly Dictionary<int, int> lastViewNr = new Dictionary<int, int>();
    static readonly List<(float time, int session, Action act)> queue = new List<(float, int, Action)>();
    static int session;
    static PhotonMono pump;

    static PhotonNetwork() { EngineHost.Resetting += Clear; }

    static void Clear()
    {
        OnEventCall = null; autoJoinLobby = true; automaticallySyncScene = false; isMessageQueueRunning = true;
        sendRate = 20; sendRateOnSerialize = 10; PhotonServerSettings = new ServerSettings();
        state = St.Disconnected; local = new PhotonPlayer(true, -1, ""); current = null; session++;
        rooms.Clear(); views.Clear(); spawned.Clear(); lastViewNr.Clear(); queue.Clear();
        if (pump != null) UnityEngine.Object.Destroy(pump.gameObject);
        pump = null;
    }

    // ---- state ----
    public static bool connected => state != St.Disconnected && state != St.Connecting && state != St.Disconnecting;
    public static bool connectedAndReady => state == St.Master || state == St.Lobby || state == St.Room;
    public static bool inRoom => state == St.Room;
    public static bool insideLobby => state == St.Lobby;
    public static Room room => current;
    public static PhotonPlayer player => local;
    public static string playerName { get => local.NickName; set => local.NickName = value; }
    public static bool isMasterClient => current != null && current.masterId == local.ID && current.players.Contains(local);
    public static PhotonPlayer masterClient => current?.players.FirstOrDefault(p => p.ID == current.masterId);
    public static PhotonPlayer[] playerList => current == null ? new[] { local } : current.players.OrderBy(p => p.ID).ToArray();
    /// <summary>
    /// Local game time here, not the server timestamp PUN keeps in step across clients.
    /// </summary>
    public static double time => Time.time;
    /// <summary>
    /// A fixed value here; PUN returns the measured round-trip time.
    /// </summary>
    public static int GetPing() => 30;
    public static int countOfRooms => connected ? rooms.Count : 0;
    public static int countOfPlayers => connected ? rooms.Sum(r => r.PlayerCount) + (inRoom ? 0 : 1) : 0;
    public static RoomInfo[] GetRoomList() => connected ? rooms.Select(r => r.Listing()).ToArray() : new RoomInfo[0];

    // ---- queue and pump ----
    internal static void Later(Action act)
    {
        if (pump == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            pump = go.AddComponent<PhotonMono>();
        }
        queue.Add((Time.time, session, act));
    }

    internal static void Pump()
    {
        if (!isMessageQueueRunning) return;
        float now = Time.time;
        while (true)
        {
            // Only callbacks stamped before this frame's Time.time run, so anything queued during
            // this frame waits for a later frame, even when a callback running now queued it. In
            // PUN, a callback comes when the server's answer arrives.
            int i = queue.FindIndex(q => q.time < now);
            if (i < 0) return;
            var item = queue[i];
            queue.RemoveAt(i);
            if (item.session == session) item.act();
        }
    }

    // Callbacks by name to every active MonoBehaviour (as PUN's SendMonoMessage: a SendMessage to each object).
    internal static void Send(string method) => Send(method, null, false);
    internal static void Send(string method, object arg) => Send(method, arg, true);
    static void Send(string method, object arg, bool hasArg)
    {
        foreach (var root in EngineHost.SceneRoots()) Engine.Send(root, method, arg, hasArg, SendMessageOptions.DontRequireReceiver, true);
    }

    // ---- connection ----
    public static bool ConnectToRegion(CloudRegionCode region, string version)
    {
        if (state != St.Disconnected) { Debug.LogWarning("ConnectToRegion() failed. Can only connect while in state 'Disconnected'. Current state: " + state); return false; }
        // Region and version are ignored here. In PUN, the region picks the server, and the
        // version keeps clients of different versions apart.
        state = St.Connecting; session++;
        if (PhotonCloud.NoAnswer) return true;
        if (PhotonCloud.FailNextConnect || Application.internetReachability == NetworkReachability.NotReachable)
        {
            PhotonCloud.FailNextConnect = false;
            Later(() => { state = St.Disconnected; Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect); Send("OnDisconnectedFromPhoton"); });
            return true;
        }
        Later(() => { state = St.Connected; Send("OnConnectedToPhoton"); Later(ToMaster); });
        return true;
    }

    static void ToMaster()
    {
        if (state != St.Connected && state != St.Master) return;
        state = St.Master;
        Send("OnConnectedToMaster");
        if (autoJoinLobby) Later(() => { if (state != St.Master) return; state = St.Lobby; Send("OnJoinedLobby"); Send("OnReceivedRoomListUpdate"); });
    }

    internal static void RoomListChanged() { if (insideLobby) Later(() => { if (insideLobby) Send("OnReceivedRoomListUpdate"); }); }

    public static void Disconnect()
    {
        if (state == St.Disconnected || state == St.Disconnecting) return;
        state = St.Disconnecting; session++;
        Later(() => { LeftRoomCleanup(); state = St.Disconnected; Send("OnDisconnectedFromPhoton"); });
    }

    internal static void Drop(DisconnectCause cause)
    {
        if (!connected) return;
        state = St.Disconnecting; session++;
        Later(() => { Send("OnConnectionFail", cause); LeftRoomCleanup(); state = St.Disconnected; Send("OnDisconnectedFromPhoton"); });
    }

    // ---- rooms ----
    static bool Ready(string op)
    {
        if (connectedAndReady && !inRoom) return true;
        Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }
    static Room FindRoom(string name) => rooms.FirstOrDefault(r => r.name == name);

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // typedLobby is ignored, so all rooms share one list; PUN keeps the rooms of different
        // lobbies apart.
        if (!Ready("CreateRoom")) return false;
        var prev = state; state = St.Joining;
        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
        Later(() =>
        {
            if (FindRoom(roomName) != null) { state = prev; Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." }); return; }
            Create(roomName, roomOptions);
        });
        return true;
    }

    static void Create(string roomName, RoomOptions options)
    {
        var r = new Room(roomName, options);
        rooms.Add(r);
        Enter(r, true);
    }

    static string JoinProblem(Room r, out short code)
    {
        code = 0;
        if (r == null) { code = 32758; return "Game does not exist"; }
        if (!r.open) { code = 32764; return "Game closed"; }
        if (r.maxPlayers > 0 && r.players.Count >= r.maxPlayers) { code = 32765; return "Game full"; }
        return null;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Ready("JoinRoom")) return false;
        var prev = state; state = St.Joining;
        Later(() =>
        {
            var r = FindRoom(roomName); short code;
            var problem = JoinProblem(r, out code);
            if (problem != null) { state = prev; Send("OnPhotonJoinRoomFailed", new object[] { code, problem }); return; }
            Enter(r, false);
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Ready("JoinOrCreateRoom")) return false;
        var prev = state; state = St.Joining;
        Later(() =>
        {
            var r = FindRoom(roomName);
            if (r == null) { Create(roomName, roomOptions); return; }
            short code; var problem = JoinProblem(r, out code);
            if (problem != null) { state = prev; Send("OnPhotonJoinRoomFailed", new object[] { code, problem }); return; }
            Enter(r, false);
        });
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!Ready("JoinRandomRoom")) return false;
        var prev = state; state = St.Joining;
        Later(() =>
        {
            // Matching uses only the properties listed for the lobby, as the server does.
            var r = rooms.FirstOrDefault(x => x.open && (x.maxPlayers == 0 || x.players.Count < x.maxPlayers)
                && (expectedMaxPlayers == 0 || x.maxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => x.lobbyProps.Contains(kv.Key as string) && Equals(x.props[kv.Key], kv.Value))));
            if (r == null) { state = prev; Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }); return; }
            Enter(r, false);
        });
        return true;
    }

    static void Enter(Room r, bool created)
    {
        local.id = r.nextActor++;
        r.players.Add(local);
        if (created || r.players.Count == 1) r.masterId = local.ID;
        current = r; state = St.Room;
        if (!created && automaticallySyncScene)
        {
            var scn = r.props["curScn"]; var active = SceneManager.GetActiveScene();
            if (scn is int && (int)scn != active.buildIndex) SceneManager.LoadScene((int)scn);
        }
        RoomListChanged();
        if (!created && r.masterId != local.ID) Later(() => PhotonCloud.MasterSawJoin?.Invoke(local));
        if (created) Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    public static bool LeaveRoom()
    {
        if (current == null || state != St.Room) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room. State: " + state); return false; }
        state = St.Leaving; session++;
        Later(() => { LeftRoomCleanup(); state = St.Connected; Later(ToMaster); });
        return true;
    }

    // Leaves the current room locally: destroys every networked object, then OnLeftRoom.
    static void LeftRoomCleanup()
    {
        var r = current;
        if (r == null) return;
        foreach (var kv in spawned.ToArray()) DestroyObject(kv.Key);
        spawned.Clear();
        r.players.Remove(local);
        if (r.players.Count == 0) rooms.Remove(r);
        else if (r.masterId == local.ID) r.masterId = r.players.Min(p => p.ID);
        local.id = -1; current = null;
        Send("OnLeftRoom");
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!isMasterClient || masterClientPlayer == null || !current.players.Contains(masterClientPlayer)) return false;
        current.masterId = masterClientPlayer.ID;
        Later(() => Send("OnMasterClientSwitched", masterClientPlayer));
        return true;
    }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient) { Debug.LogError("CloseConnection: Only the masterclient can kick another player."); return false; }
        if (kickPlayer == null) return false;
        if (kickPlayer == local) Disconnect(); else PhotonCloud.RemoteLeave(kickPlayer);
        return true;
    }

    public static void LoadLevel(int levelNumber)
    {
        if (automaticallySyncScene && isMasterClient) current.props["curScn"] = levelNumber;
        SceneManager.LoadScene(levelNumber);
    }

    // ---- events ----
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!inRoom) { Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room."); return false; }
        options = options ?? new RaiseEventOptions();
        // Only Receivers is read. sendReliable and the other options are ignored, while PUN uses
        // them for reliability, target actors, caching and interest groups.
        bool toMe = options.Receivers == ReceiverGroup.All || (options.Receivers == ReceiverGroup.MasterClient && isMasterClient);
        int sender = local.ID;
        if (toMe) Later(() => Deliver(eventCode, eventContent, sender));
        if (options.Receivers != ReceiverGroup.MasterClient || !isMasterClient) Later(() => PhotonCloud.EventToRemotes?.Invoke(eventCode));
        return true;
    }

    internal static void Deliver(byte code, object content, int sender)
    {
        if (OnEventCall == null) return;
        foreach (EventCallback cb in OnEventCall.GetInvocationList())
        {
            try { cb(code, content, sender); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    // ---- instantiation ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current state: " + state); return null; }
        return Spawn(prefabName, position, rotation, local.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!inRoom) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room."); return null; }
        if (!isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
        // group is ignored here and in Instantiate, and data is dropped too. In PUN, data reaches
        // the new views as their instantiation data.
        return Spawn(prefabName, position, rotation, 0);
    }

    internal static GameObject Spawn(string path, Vector3 position, Quaternion rotation, int owner)
    {
        var prefab = Resources.Load<GameObject>(path);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + path + ". Verify the Prefab is in a Resources folder."); return null; }
        // The prefab's views get the new ids and owner before cloning, so the clone has them already in Awake.
        var pvs = prefab.transform.GetComponentsInChildren<PhotonView>(true);
        var saved = pvs.Select(v => (v.id, v.ownerActor)).ToArray();
        GameObject go;
        try
        {
            foreach (var v in pvs) { v.id = AllocateViewID(owner); v.ownerActor = owner; }
            go = UnityEngine.Object.Instantiate<GameObject>(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < pvs.Length; i++) { pvs[i].id = saved[i].id; pvs[i].ownerActor = saved[i].ownerActor; }
        }
        foreach (var v in go.transform.GetComponentsInChildren<PhotonView>(true)) v.Register();
        spawned.Add(new KeyValuePair<GameObject, int>(go, owner));
        return go;
    }

    static int AllocateViewID(int owner)
    {
        int n; lastViewNr.TryGetValue(owner, out n);
        for (int tries = 0; tries < MAX_VIEW_IDS; tries++)
        {
            n = n % (MAX_VIEW_IDS - 1) + 1;
            int id = owner * MAX_VIEW_IDS + n;
            PhotonView used;
            if (!views.TryGetValue(id, out used) || used == null) { lastViewNr[owner] = n; return id; }
        }
        Debug.LogError("AllocateViewID() failed. The player has no free view ids left.");
        return 0;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
        if (!targetView.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + targetView);
            return;
        }
        // Removes the object only on this client; PUN's Destroy removes it on the other clients in
        // the room as well.
        DestroyObject(targetView.gameObject);
    }

    internal static void DestroyObject(GameObject go)
    {
        if (go == null) return;
        foreach (var v in go.transform.GetComponentsInChildren<PhotonView>(true)) v.Unregister();
        spawned.RemoveAll(kv => kv.Key == go);
        UnityEngine.Object.Destroy(go);
    }
}
