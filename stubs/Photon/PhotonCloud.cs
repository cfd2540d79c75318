// Stand-in for the Photon cloud itself (no such class in PUN): remote players, rooms and chat senders the host acts for.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonCloud
{
    public static bool FailNextConnect;     // the next ConnectToRegion fails (OnFailedToConnectToPhoton)
    public static bool NoAnswer;            // the cloud does not answer a ConnectToRegion

    static PhotonCloud() { EngineHost.Resetting += () => FailNextConnect = NoAnswer = false; }

    // What reaches the remote players' clients (the host acts for them): the local player entering a room a remote master
    // owns (its OnPhotonPlayerConnected), RPCs and events sent to them.
    public static System.Action<PhotonPlayer> MasterSawJoin;
    public static System.Action<PhotonView, string> RpcToRemotes;
    public static System.Action<byte> EventToRemotes;

    // The connection breaks: OnConnectionFail, OnLeftRoom (in a room), OnDisconnectedFromPhoton on the next frame.
    public static void DropConnection() => PhotonNetwork.Drop(DisconnectCause.DisconnectByServerTimeout);

    // A room owned by one remote player (its master, whose own client sets it up in `asMaster`), listed in the lobby.
    public static Room AddRemoteRoom(string name, Hashtable props, int maxPlayers, string[] lobbyProps, System.Action<PhotonPlayer> asMaster = null)
    {
        if (PhotonNetwork.rooms.Any(r => r.name == name)) { Debug.LogWarning("AddRemoteRoom: a room named " + name + " exists"); return null; }
        var room = new Room(name, new RoomOptions { MaxPlayers = (byte)maxPlayers, CustomRoomProperties = props, CustomRoomPropertiesForLobby = lobbyProps });
        var master = new PhotonPlayer(false, room.nextActor++, "Remote1");
        room.players.Add(master); room.masterId = master.ID;
        asMaster?.Invoke(master);
        PhotonNetwork.rooms.Add(room);
        PhotonNetwork.RoomListChanged();
        return room;
    }

    // Another client joins the local player's room (null when the local player is in no room, or it is closed or full).
    public static PhotonPlayer RemoteJoin(string nickName, Hashtable props)
    {
        var room = PhotonNetwork.room;
        if (room == null || !PhotonNetwork.inRoom || !room.open || (room.maxPlayers > 0 && room.players.Count >= room.maxPlayers)) return null;
        var p = new PhotonPlayer(false, room.nextActor++, nickName);
        p.CustomProperties.MergeFrom(props);
        room.players.Add(p);
        PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonPlayerConnected", p));
        return p;
    }

    public static GameObject RemoteInstantiate(PhotonPlayer owner, string prefabPath, Vector3 position, Quaternion rotation)
    {
        if (owner == null || PhotonNetwork.room == null || !PhotonNetwork.room.players.Contains(owner)) return null;
        return PhotonNetwork.Spawn(prefabPath, position, rotation, owner.ID);
    }

    // As if the view's owner had sent this RPC to All (here and on the remote clients).
    public static void RemoteRpc(PhotonView view, string method, params object[] args) { view.Execute(method, args); RpcToRemotes?.Invoke(view, method); }

    // An event the remote player's client raises to all (OnEventCall on the next frame).
    public static void RemoteRaiseEvent(PhotonPlayer sender, byte code, object content) => PhotonNetwork.Later(() => PhotonNetwork.Deliver(code, content, sender.ID));

    // The remote player leaves: its objects are destroyed, OnPhotonPlayerDisconnected (and OnMasterClientSwitched) next frame.
    public static void RemoteLeave(PhotonPlayer player)
    {
        var room = PhotonNetwork.room;
        if (player == null || player.IsLocal || room == null || !room.players.Remove(player)) return;
        foreach (var kv in PhotonNetwork.spawned.Where(kv => kv.Value == player.ID).ToArray()) PhotonNetwork.DestroyObject(kv.Key);
        bool wasMaster = room.masterId == player.ID;
        if (wasMaster && room.players.Count > 0) room.masterId = room.players.Min(p => p.ID);
        PhotonNetwork.Later(() =>
        {
            PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
            if (wasMaster && PhotonNetwork.masterClient != null) PhotonNetwork.Send("OnMasterClientSwitched", PhotonNetwork.masterClient);
        });
    }

    // A chat message from a remote user, delivered to the channel's subscribers on their next Service().
    public static void RemoteChat(string sender, string channel, string text) => ChatClient.Publish(sender, channel, text);

    // A private message from a remote user to the chat user `target`, delivered on its next Service().
    public static void RemotePrivateChat(string sender, string target, string message) => ChatClient.Whisper(sender, target, message);
}
