// Stand-in for Photon PUN classic 1.x: the plain data types (Hashtable, enums, options, players, rooms, stream, settings).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    // A missing key reads as null (no exception), as Photon's Hashtable does.
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }
        public new object this[object key]
        {
            get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
        internal Hashtable Copy() { var h = new Hashtable(); foreach (var kv in this) h[kv.Key] = kv.Value; return h; }
        // Merge: a null value removes the key.
        internal void MergeFrom(Hashtable props)
        {
            if (props == null) return;
            foreach (var kv in props) { if (kv.Value == null) Remove(kv.Key); else base[kv.Key] = kv.Value; }
        }
        public override string ToString() => "{" + string.Join(", ", this.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }

    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1, WebSocket = 4, WebSocketSecure = 5 }
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, none = 4 }
public enum DisconnectCause { DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic, Exception, InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect, DisconnectByClientTimeout, InternalReceiveException, AuthenticationTicketExpired }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum EventCaching : byte { DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4, AddToRoomCacheGlobal = 5, RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7 }
public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }
public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, Oculus = 3, PlayStation = 4, Xbox = 5, None = byte.MaxValue }

// Global, as PUN classic declares it; ChatClient takes this same type (dmPhotonChat.cs is a global-namespace file).
public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string UserId { get; set; }
    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class ServerSettings
{
    public string ChatAppID = "chat-standin-app";
}

public class TypedLobby
{
    public string Name;
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true, IsVisible = true, CleanupCacheOnLeave = true;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RaiseEventOptions
{
    public static RaiseEventOptions Default => new RaiseEventOptions();
    public EventCaching CachingOption;
    public int[] TargetActors;
    public ReceiverGroup Receivers;
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;
    public PhotonMessageInfo(PhotonPlayer player, double time, PhotonView view) { sender = player; timestamp = time; photonView = view; }
}

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int read;
    public PhotonStream(bool write, object[] incoming) { isWriting = write; if (incoming != null) data.AddRange(incoming); }
    public bool isWriting { get; private set; }
    public int Count => data.Count;
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => read < data.Count ? data[read++] : null;
    public object[] ToArray() => data.ToArray();
}

public class PhotonPlayer
{
    internal int id;
    public readonly bool IsLocal;
    public PhotonPlayer(bool isLocal, int actorID, string nickName) { IsLocal = isLocal; id = actorID; NickName = nickName; }
    public int ID => id;
    public string NickName { get; set; }
    public string UserId { get; set; }
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        CustomProperties.MergeFrom(propertiesToSet);
        var room = PhotonNetwork.room;
        if (room != null && room.players.Contains(this))
        {
            var changed = propertiesToSet.Copy();
            PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }));
        }
    }

    public static PhotonPlayer Find(int ID) => PhotonNetwork.room?.players.FirstOrDefault(p => p.id == ID);
    public override string ToString() => "#" + id.ToString("00") + " '" + NickName + "'";
}

public class RoomInfo
{
    internal string name;
    internal ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
    internal int maxPlayers, playerCount;
    internal bool open = true, visible = true;
    public string Name => name;
    public virtual int PlayerCount => playerCount;
    public int MaxPlayers => maxPlayers;
    public bool IsOpen => open;
    public bool IsVisible => visible;
    public ExitGames.Client.Photon.Hashtable CustomProperties => props;
    public override string ToString() => "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + PlayerCount + "/" + maxPlayers + " players.";
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId, nextActor = 1;
    internal string[] lobbyProps = new string[0];

    internal Room(string roomName, RoomOptions options)
    {
        name = roomName;
        options = options ?? new RoomOptions();
        maxPlayers = options.MaxPlayers; open = options.IsOpen; visible = options.IsVisible;
        props.MergeFrom(options.CustomRoomProperties);
        lobbyProps = options.CustomRoomPropertiesForLobby ?? new string[0];
    }
    public override int PlayerCount => players.Count;
    public new int MaxPlayers { get => maxPlayers; set => maxPlayers = value; }
    public new bool IsOpen { get => open; set => open = value; }
    public new bool IsVisible { get => visible; set => visible = value; }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        props.MergeFrom(propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            var changed = propertiesToSet.Copy();
            PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed));
        }
    }

    // What the lobby lists: only the properties named for the lobby.
    internal RoomInfo Listing()
    {
        var info = new RoomInfo { name = name, maxPlayers = maxPlayers, playerCount = players.Count, open = open, visible = visible };
        foreach (var key in lobbyProps) if (props.ContainsKey(key)) info.props[key] = props[key];
        return info;
    }
}
