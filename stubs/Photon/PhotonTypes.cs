// Stand-in for Photon PUN classic 1.x: the plain data types (Hashtable, enums, options, players, rooms, stream, settings).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    // A missing key reads as null (no exception), as Photon's Hashtable does.
    public class Hashtable : Dictionary<object, object>
    {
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

    public enum ConnectionProtocol : byte { Udp = 0 }
    public enum DebugLevel : byte { ERROR = 1, WARNING = 2 }
}

public enum CloudRegionCode { kr = 9 }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }
public enum PhotonTargets { All, Others, MasterClient, AllViaServer, AllBufferedViaServer }
public enum EventCaching : byte { ReplaceCache = 2 }
public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }
public enum CustomAuthenticationType : byte { None = byte.MaxValue }

// Global, as PUN classic declares it; ChatClient takes this same type (dmPhotonChat.cs is a global-namespace file).
public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string UserId { get; set; }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class ServerSettings
{
    public string ChatAppID = "chat-standin-app";
}

public class TypedLobby { }

public class RoomOptions
{
    public byte MaxPlayers;
    public bool CleanupCacheOnLeave = true;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RaiseEventOptions
{
    public static RaiseEventOptions Default => new RaiseEventOptions();
    public EventCaching CachingOption;
    public ReceiverGroup Receivers;
}

// OnPhotonSerializeView's parameters (the stand-in streams nothing, so it never calls it).
public struct PhotonMessageInfo { }

public class PhotonStream
{
    readonly Queue<object> data = new Queue<object>();
    public PhotonStream(bool write) { isWriting = write; }
    public bool isWriting { get; }
    public void SendNext(object obj) => data.Enqueue(obj);
    public object ReceiveNext() => data.Count > 0 ? data.Dequeue() : null;
}

public class PhotonPlayer
{
    internal int id;
    public readonly bool IsLocal;
    public PhotonPlayer(bool isLocal, int actorID, string nickName) { IsLocal = isLocal; id = actorID; NickName = nickName; }
    public int ID => id;
    public string NickName { get; set; }
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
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
    internal bool open = true;
    public string Name => name;
    public virtual int PlayerCount => playerCount;
    public int MaxPlayers => maxPlayers;
    public bool IsOpen => open;
    public ExitGames.Client.Photon.Hashtable CustomProperties => props;
    public override string ToString() => "Room: '" + name + "' " + (open ? "open" : "closed") + " " + PlayerCount + "/" + maxPlayers + " players.";
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId, nextActor = 1;
    internal string[] lobbyProps;

    internal Room(string roomName, RoomOptions options)
    {
        name = roomName;
        maxPlayers = options.MaxPlayers;
        props.MergeFrom(options.CustomRoomProperties);
        lobbyProps = options.CustomRoomPropertiesForLobby;
    }
    public override int PlayerCount => players.Count;
    public new int MaxPlayers { get => maxPlayers; set => maxPlayers = value; }
    public new bool IsOpen { get => open; set => open = value; }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet) => props.MergeFrom(propertiesToSet);

    // What the lobby lists: only the properties named for the lobby.
    internal RoomInfo Listing()
    {
        var info = new RoomInfo { name = name, maxPlayers = maxPlayers, playerCount = players.Count, open = open };
        foreach (var key in lobbyProps) if (props.ContainsKey(key)) info.props[key] = props[key];
        return info;
    }
}
