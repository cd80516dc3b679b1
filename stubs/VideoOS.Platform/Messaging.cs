// Stand-in of the SDK's message bus (VideoOS.Platform.Messaging): filters registered on a server's
// MessageCommunication receive, in the sender's thread, every message sent through
// EnvironmentManager.Instance.SendMessage whose id they filter on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Messaging
{
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public class Message
    {
        public Message(string messageId) { MessageId = messageId; }
        public Message(string messageId, object data) : this(messageId) { Data = data; }

        public string MessageId { get; }
        public object Data { get; set; }
    }

    public static class MessageId
    {
        public static class Server
        {
            public const string NewAlarmCommand = "Server.NewAlarmCommand";
            public const string NewAlarmIndication = "Server.NewAlarmIndication";
            public const string NewEventIndication = "Server.NewEventIndication";
        }
    }

    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string messageId) { MessageId = messageId; }
        public string MessageId { get; }
    }

    /// <summary>
    /// Unlike the SDK's class, this one has no means to transmit a message. Its filters receive
    /// messages only through Deliver, which the site's SendMessage reaches for every started
    /// server.
    /// </summary>
    public class MessageCommunication
    {
        private readonly Dictionary<object, KeyValuePair<CommunicationIdFilter, MessageReceiver>> _filters =
            new Dictionary<object, KeyValuePair<CommunicationIdFilter, MessageReceiver>>();

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            var key = new object();
            lock (_filters) _filters[key] = new KeyValuePair<CommunicationIdFilter, MessageReceiver>(filter, receiver);
            return key;
        }

        public void UnRegisterCommunicationFilter(object key)
        {
            lock (_filters) _filters.Remove(key);
        }

        internal void Deliver(Message message)
        {
            List<MessageReceiver> receivers;
            lock (_filters)
                receivers = _filters.Values.Where(f => f.Key.MessageId == message.MessageId).Select(f => f.Value).ToList();
            foreach (var receiver in receivers)
                receiver(message, null, null);
        }
    }

    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<ServerId, MessageCommunication> Started = new Dictionary<ServerId, MessageCommunication>();

        public static void Start(ServerId serverId)
        {
            lock (Started)
                if (!Started.ContainsKey(serverId)) Started[serverId] = new MessageCommunication();
        }

        /// <summary>Null for a server that was not started.</summary>
        public static MessageCommunication Get(ServerId serverId)
        {
            lock (Started) return Started.TryGetValue(serverId, out var mc) ? mc : null;
        }

        internal static void Deliver(Message message)
        {
            List<MessageCommunication> all;
            lock (Started) all = Started.Values.ToList();
            foreach (var mc in all) mc.Deliver(message);
        }
    }
}
