// Replacement of the SocketIOSharp client, with the members the plug-in calls; it hands each call on
// to the SocketIOClient package (Socket.IO 4 protocol). Event data reaches handlers as JSON tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineIOSharp.Common.Enum;
using Newtonsoft.Json.Linq;
using Upstream = global::SocketIOClient;

namespace EngineIOSharp.Common.Enum
{
    public enum EngineIOScheme { http, https }

    public enum EngineIOReadyState { OPENING, OPEN, CLOSING, CLOSED }
}

namespace SocketIOSharp.Common
{
    /// <summary>Names of the connection events.</summary>
    public static class SocketIOEvent
    {
        public const string CONNECTION = "connection";
        public const string DISCONNECT = "disconnect";
    }
}

namespace SocketIOSharp.Client
{
    public class SocketIOClientOption
    {
        public SocketIOClientOption(EngineIOScheme scheme, string host, ushort port, IDictionary<string, string> query = null)
        {
            Scheme = scheme;
            Host = host;
            Port = port;
            Query = query ?? new Dictionary<string, string>();
        }

        public EngineIOScheme Scheme { get; }
        public string Host { get; }
        public ushort Port { get; }
        public IDictionary<string, string> Query { get; }
    }

    public class SocketIOClient : IDisposable
    {
        private readonly Upstream.SocketIO _socket;
        private bool _closed;

        public SocketIOClient(SocketIOClientOption option)
        {
            _socket = new Upstream.SocketIO($"{option.Scheme}://{option.Host}:{option.Port}/", new Upstream.SocketIOOptions
            {
                Query = option.Query.ToList(),
                Reconnection = false
            });
            _socket.OnConnected += (s, e) =>
            {
                // A connection that completes after Close is closed at once.
                if (_closed) _socket.DisconnectAsync();
                else ReadyState = EngineIOReadyState.OPEN;
            };
            _socket.OnDisconnected += (s, e) => ReadyState = EngineIOReadyState.CLOSED;
            _socket.OnError += (s, e) => ReadyState = EngineIOReadyState.CLOSED;
        }

        public EngineIOReadyState ReadyState { get; private set; } = EngineIOReadyState.CLOSED;

        /// <summary>A connection event: CONNECTION or DISCONNECT.</summary>
        public void On(string eventName, Action callback)
        {
            switch (eventName)
            {
                case Common.SocketIOEvent.CONNECTION:
                    _socket.OnConnected += (s, e) => callback();
                    break;
                case Common.SocketIOEvent.DISCONNECT:
                    _socket.OnDisconnected += (s, e) => callback();
                    break;
                default:
                    _socket.On(eventName, response => callback());
                    break;
            }
        }

        /// <summary>A named event; the handler gets the event's arguments.</summary>
        public void On(string eventName, Action<JToken[]> callback)
        {
            _socket.On(eventName, response => callback(JArray.Parse(response.ToString()).ToArray()));
        }

        public void Connect()
        {
            ReadyState = EngineIOReadyState.OPENING;
            _socket.ConnectAsync().ContinueWith(t => { if (t.IsFaulted) ReadyState = EngineIOReadyState.CLOSED; });
        }

        public void Close()
        {
            _closed = true;
            ReadyState = EngineIOReadyState.CLOSING;
            if (_socket.Connected) _socket.DisconnectAsync().Wait();
            ReadyState = EngineIOReadyState.CLOSED;
        }

        /// <summary>The package's client can be disposed only once it has connected.</summary>
        public void Dispose()
        {
            if (_socket.Connected) _socket.Dispose();
        }
    }
}
