// Stand-in for Photon PUN classic 1.x: PhotonView (ids, ownership, RPC by name), Photon.MonoBehaviour/PunBehaviour, Extensions, sync views.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    // The callbacks PUN sends by name; declared virtual so the game's classes override them.
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    internal int id, ownerActor;

    public int viewID
    {
        get => id;
        set { Unregister(); id = value; ownerActor = value / PhotonNetwork.MAX_VIEW_IDS; Register(); }
    }
    public PhotonPlayer owner => PhotonPlayer.Find(ownerActor);
    bool isOwnerActive => ownerActor != 0 && owner != null;
    public bool isMine => (ownerActor != 0 && ownerActor == PhotonNetwork.player.ID && PhotonNetwork.inRoom) || (!isOwnerActive && PhotonNetwork.isMasterClient);

    void Awake() { Register(); }
    void OnDestroy() { Unregister(); }

    internal void Register() { if (id != 0) PhotonNetwork.views[id] = this; }
    internal void Unregister()
    {
        PhotonView v;
        if (id != 0 && PhotonNetwork.views.TryGetValue(id, out v) && ReferenceEquals(v, this)) PhotonNetwork.views.Remove(id);
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView v;
        return PhotonNetwork.views.TryGetValue(viewID, out v) && v != null ? v : null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom) Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        bool here = target == PhotonTargets.All || target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer
            || (target == PhotonTargets.MasterClient && (PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom));
        if (here) Execute(methodName, parameters);
        if (PhotonNetwork.inRoom && !(here && target == PhotonTargets.MasterClient)) PhotonCloud.RpcToRemotes?.Invoke(this, methodName);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == PhotonNetwork.player) Execute(methodName, parameters);
    }

    // Runs the [PunRPC] methods of that name on this GameObject's components whose parameters match the arguments exactly.
    internal void Execute(string methodName, object[] args)
    {
        bool named = false, ran = false;
        foreach (var mb in GetComponentsInChildren<UnityEngine.MonoBehaviour>())
        {
            if (mb == null || mb.gameObject != gameObject) continue;
            foreach (var m in RpcMethods(mb.GetType(), methodName))
            {
                named = true;
                var call = Match(m.GetParameters(), args);
                if (call == null) continue;
                ran = true;
                try { m.Invoke(mb, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }
        if (ran) return;
        string types = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
        if (named) Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + types);
        else Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + types);
    }

    static readonly Dictionary<(Type, string), MethodInfo[]> rpcCache = new Dictionary<(Type, string), MethodInfo[]>();
    static MethodInfo[] RpcMethods(Type type, string name)
    {
        MethodInfo[] ms;
        if (rpcCache.TryGetValue((type, name), out ms)) return ms;
        var list = new List<MethodInfo>();
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
        return rpcCache[(type, name)] = list.ToArray();
    }

    static object[] Match(ParameterInfo[] ps, object[] args)
    {
        if (ps.Length != args.Length) return null;
        var call = new object[ps.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type p = ps[i].ParameterType; object a = args[i];
            if (a == null) { if (p.IsValueType) return null; }
            else if (!p.IsAssignableFrom(a.GetType()))
            {
                if (p.IsEnum && Enum.GetUnderlyingType(p) == a.GetType()) a = Enum.ToObject(p, a);
                else return null;
            }
            call[i] = a;
        }
        return call;
    }

    public override string ToString() => string.Format("View ({0}){1} on {2} {3}", id, ownerActor, gameObject != null ? gameObject.name : "GO==null", ownerActor == 0 ? "(scene)" : "");
}

public static class Extensions
{
    public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
}

// Synchronisation components: present and switchable; the stand-in does not stream their values.
public class PhotonAnimatorView : UnityEngine.MonoBehaviour { }
public class PhotonTransformView : UnityEngine.MonoBehaviour { }
