// Stand-in for Photon Chat: ChatClient over the in-process cloud (callbacks arrive on the client's next Service()).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated, DisconnectingFromNameServer,
        ConnectingToFrontEnd, ConnectedToFrontEnd, DisconnectingFromFrontEnd, QueuedComingFromFrontEnd, Disconnecting, Disconnected
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatClient
    {
        internal static readonly Dictionary<string, List<ChatClient>> channels = new Dictionary<string, List<ChatClient>>();
        internal static readonly List<ChatClient> clients = new List<ChatClient>();
        static int generation;
        static ChatClient() { EngineHost.Resetting += () => { channels.Clear(); clients.Clear(); generation++; }; }

        readonly IChatClientListener listener;
        readonly Queue<Action> pending = new Queue<Action>();
        int gen;

        /// <summary>
        /// The protocol argument is ignored in this stub, while Photon's ChatClient uses it to
        /// choose the transport.
        /// </summary>
        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol) { this.listener = listener; }

        public AuthenticationValues AuthValues { get; set; }
        public string ChatRegion { get; set; }
        public ChatState State { get; private set; }
        public string UserId => AuthValues != null ? AuthValues.UserId : null;
        bool Live => gen == generation && clients.Contains(this);
        public bool CanChat => State == ChatState.ConnectedToFrontEnd && Live;
        /// <summary>
        /// Gives only the channel names here, where Photon's ChatClient exposes a dictionary from
        /// name to a ChatChannel that also keeps the received messages.
        /// </summary>
        public List<string> PublicChannels => channels.Where(kv => kv.Value.Contains(this)).Select(kv => kv.Key).ToList();

        void SetState(ChatState s) { State = s; listener.OnChatStateChange(s); }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected) return false;
            AuthValues = authValues;
            State = ChatState.ConnectingToNameServer;
            pending.Clear();
            if (string.IsNullOrEmpty(appId) || Application.internetReachability == NetworkReachability.NotReachable)
            {
                pending.Enqueue(() => { SetState(ChatState.Disconnected); listener.OnDisconnected(); });
                return true;
            }
            pending.Enqueue(() =>
            {
                // Unlike Photon, which contacts the name server of ChatRegion and reports
                // Authenticating and ConnectingToFrontEnd too, this stub ignores appVersion and
                // ChatRegion and skips those states.
                SetState(ChatState.ConnectedToNameServer);
                SetState(ChatState.Authenticated);
                gen = generation; clients.Add(this);
                SetState(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        // Runs what arrived since the last call (callbacks queued during this call wait for the next one).
        public void Service()
        {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--) pending.Dequeue()();
        }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
            // as Photon: the client chats on until the disconnect arrives through Service(); a connect under way ends unanswered
            if (State == ChatState.ConnectingToNameServer) pending.Clear();
            pending.Enqueue(() => { Leave(); SetState(ChatState.Disconnected); listener.OnDisconnected(); });
        }

        void Leave()
        {
            foreach (var list in channels.Values) list.Remove(this);
            clients.Remove(this);
        }

        public bool Subscribe(string[] channelNames)
        {
            if (!CanChat) { listener.DebugReturn(DebugLevel.ERROR, "Subscribe called while not connected to front end server."); return false; }
            if (channelNames == null || channelNames.Length == 0) return false;
            foreach (var c in channelNames)
            {
                List<ChatClient> list;
                if (!channels.TryGetValue(c, out list)) channels[c] = list = new List<ChatClient>();
                if (!list.Contains(this)) list.Add(this);
            }
            var names = channelNames.ToArray();
            // Every channel is reported as subscribed; Photon takes each channel's result from the
            // server's answer.
            pending.Enqueue(() => listener.OnSubscribed(names, names.Select(_ => true).ToArray()));
            return true;
        }

        public bool Unsubscribe(string[] channelNames)
        {
            if (!CanChat) { listener.DebugReturn(DebugLevel.ERROR, "Unsubscribe called while not connected to front end server."); return false; }
            if (channelNames == null || channelNames.Length == 0) return false;
            foreach (var c in channelNames) { List<ChatClient> list; if (channels.TryGetValue(c, out list)) list.Remove(this); }
            var names = channelNames.ToArray();
            pending.Enqueue(() => listener.OnUnsubscribed(names));
            return true;
        }

        public bool CanChatInChannel(string channelName)
        {
            List<ChatClient> list;
            return CanChat && channelName != null && channels.TryGetValue(channelName, out list) && list.Contains(this);
        }

        /// <summary>
        /// forwardAsWebhook is ignored here, whereas Photon passes it on to the server.
        /// </summary>
        public bool PublishMessage(string channelName, object message, bool forwardAsWebhook)
        {
            if (!CanChat) { listener.DebugReturn(DebugLevel.ERROR, "PublishMessage called while not connected to front end server."); return false; }
            if (string.IsNullOrEmpty(channelName) || message == null) return false;
            Publish(UserId, channelName, message);
            return true;
        }

        // A private message to every client connected as `target` (OnPrivateMessage on its next Service()).
        internal static void Whisper(string sender, string target, object message)
        {
            string channel = sender + ":" + target;
            foreach (var c in clients.Where(c => c.UserId == target).ToArray())
                c.pending.Enqueue(() => c.listener.OnPrivateMessage(sender, message, channel));
        }

        internal static void Publish(string sender, string channelName, object message)
        {
            List<ChatClient> list;
            if (!channels.TryGetValue(channelName, out list)) return;
            foreach (var c in list.ToArray())
                c.pending.Enqueue(() => c.listener.OnGetMessages(channelName, new[] { sender }, new[] { message }));
        }
    }
}
