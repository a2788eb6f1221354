// Stand-in for the BestHTTP plug-in: HTTPUrlEncodedForm.EscapeString, and the Socket.IO client
// (SocketManager, Socket, Packet, SocketOptions, transports) handing on to the SocketIOClient
// package with Engine.IO v3. Events arrive on the engine's main thread, at a frame's start.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace BestHTTP.Forms
{
    public class HTTPUrlEncodedForm
    {
        public static string EscapeString(string originalString) => Uri.EscapeDataString(originalString ?? "");
    }
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes { Polling = 0, WebSocket = 1 }
}

namespace BestHTTP.SocketIO.Events
{
    public enum SocketIOEventTypes { Unknown = -1, Connect = 0, Disconnect = 1, Event = 2, Ack = 3, Error = 4 }
}

namespace BestHTTP.SocketIO
{
    using BestHTTP.SocketIO.Transports;

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    public class SocketOptions
    {
        public bool AutoConnect { get; set; } = true;
        public TransportTypes ConnectWith { get; set; } = TransportTypes.Polling;
        public bool Reconnection { get; set; } = true;
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);
    }

    public class Packet
    {
        readonly string payload;
        internal Packet(string eventName, string argsJson)
        {
            EventName = eventName;
            string inner = argsJson.Trim();
            inner = inner.Length >= 2 ? inner.Substring(1, inner.Length - 2) : "";
            payload = "[" + JsonSerializer.Serialize(eventName) + (inner.Length > 0 ? "," + inner : "") + "]";
        }
        public string EventName { get; }
        public override string ToString() => payload;
    }

    public class Socket
    {
        readonly SocketManager manager;
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager) { this.manager = manager; }

        public SocketManager Manager => manager;
        public bool IsOpen => manager.Client != null && manager.Client.Connected;

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!handlers.TryGetValue(eventName, out List<SocketIOCallback> list)) handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void Off(string eventName) => handlers.Remove(eventName);

        public Socket Emit(string eventName, params object[] args)
        {
            if (manager.Client == null || !manager.Client.Connected)
            {
                Debug.LogWarning("Socket.IO: '" + eventName + "' not sent, the socket is not open");
                return this;
            }
            manager.Client.EmitAsync(eventName, args ?? new object[0]);
            return this;
        }

        public void Disconnect() => manager.Close();

        internal void Dispatch(string eventName, string argsJson, object[] args)
        {
            if (!handlers.TryGetValue(eventName, out List<SocketIOCallback> list)) return;
            Packet packet = new Packet(eventName, argsJson);
            foreach (SocketIOCallback cb in list.ToArray())
            {
                try { cb(this, packet, args); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class SocketManager
    {
        readonly Uri uri;
        readonly SocketOptions options;
        readonly ConcurrentQueue<(string name, string json, object[] args)> inbox = new ConcurrentQueue<(string, string, object[])>();
        bool wasConnected;

        internal SocketIOClient.SocketIO Client;

        public SocketManager(Uri uri) : this(uri, new SocketOptions()) { }

        public SocketManager(Uri uri, SocketOptions options)
        {
            this.uri = uri;
            this.options = options;
            Socket = new Socket(this);
            Engine.BeforeFrame += Pump;
            if (options.AutoConnect) Open();
        }

        public Socket Socket { get; }
        /// <summary>
        /// Every namespace gives the same root socket in this stub, unlike BestHTTP, which keeps a
        /// separate Socket for each namespace.
        /// </summary>
        public Socket this[string nsp] => Socket;
        public SocketOptions Options => options;

        public void Open()
        {
            if (Client != null) return;
            string path = uri.AbsolutePath.TrimEnd('/');
            string server = uri.GetLeftPart(UriPartial.Authority);
            Client = new SocketIOClient.SocketIO(server, new SocketIOClient.SocketIOOptions
            {
                EIO = global::SocketIO.Core.EngineIO.V3,
                Path = string.IsNullOrEmpty(path) ? "/socket.io" : path,
                Transport = options.ConnectWith == TransportTypes.WebSocket ? SocketIOClient.Transport.TransportProtocol.WebSocket : SocketIOClient.Transport.TransportProtocol.Polling,
                AutoUpgrade = false,
                Reconnection = options.Reconnection,
                ConnectionTimeout = options.Timeout
            });
            Client.OnAny((name, response) => inbox.Enqueue((name, ResponseJson(response), Decode(response))));
            Client.OnConnected += (s, e) => inbox.Enqueue(("connect", "[]", new object[0]));
            Client.OnDisconnected += (s, reason) => inbox.Enqueue(("disconnect", "[" + JsonSerializer.Serialize(reason) + "]", new object[] { reason }));
            Client.OnReconnected += (s, n) => inbox.Enqueue(("reconnect", "[" + n + "]", new object[] { (double)n }));
            Client.OnError += (s, err) => inbox.Enqueue(("error", "[" + JsonSerializer.Serialize(err) + "]", new object[] { err }));
            Engine.PendingIO++;
            Client.ConnectAsync().ContinueWith(t =>
            {
                if (t.IsFaulted) inbox.Enqueue(("connect_error", "[]", new object[0]));
                inbox.Enqueue(("__connect_done", "[]", null));
            });
        }

        public void Close()
        {
            SocketIOClient.SocketIO c = Client;
            Client = null;
            c?.DisconnectAsync();
        }

        void Pump()
        {
            while (inbox.TryDequeue(out var item))
            {
                if (item.name == "__connect_done") { Engine.PendingIO--; continue; }
                if (item.name == "connect") { if (wasConnected) continue; wasConnected = true; }
                Socket.Dispatch(item.name, item.json, item.args);
            }
        }

        static string ResponseJson(SocketIOClient.SocketIOResponse response)
        {
            string text = response.ToString();
            return text.TrimStart().StartsWith("[") ? text : "[" + text + "]";
        }

        static object[] Decode(SocketIOClient.SocketIOResponse response)
        {
            using JsonDocument doc = JsonDocument.Parse(ResponseJson(response));
            return doc.RootElement.EnumerateArray().Select(Convert).ToArray();
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                default: return null;
            }
        }
    }
}
