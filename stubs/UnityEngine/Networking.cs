// Stand-in for the game engine's networking: a NetworkClient speaking TCP to the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // Messages travel as the JSON of their public fields.
    public class MessageBase { }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public string json;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => JsonUtility.FromJson<TMsg>(json) ?? new TMsg();
    }

    public class MsgType { public const short Connect = 32, Disconnect = 33, Error = 34; }

    // A frame: short msgType, int length, the UTF-8 JSON. The server stand-in uses it too.
    public static class NetFrame
    {
        public static bool Write(Stream s, short msgType, string json)
        {
            byte[] b = Encoding.UTF8.GetBytes(json);
            byte[] f = new byte[6 + b.Length];
            BitConverter.TryWriteBytes(f.AsSpan(0), msgType);
            BitConverter.TryWriteBytes(f.AsSpan(2), b.Length);
            b.CopyTo(f, 6);
            try { lock (s) s.Write(f, 0, f.Length); return true; }
            catch (Exception) { return false; }
        }

        // Null at the end of the stream.
        public static NetworkMessage Read(Stream s)
        {
            try
            {
                BinaryReader r = new BinaryReader(s);
                NetworkMessage m = new NetworkMessage { msgType = r.ReadInt16() };
                int n = r.ReadInt32();
                byte[] b = r.ReadBytes(n);
                if (b.Length < n) return null;
                m.json = Encoding.UTF8.GetString(b);
                return m;
            }
            catch (Exception) { return null; }
        }
    }

    public class NetworkClient
    {
        // Received messages and events wait here for the frame loop (main thread).
        static readonly Queue<(NetworkClient, TcpClient, NetworkMessage)> queue = new Queue<(NetworkClient, TcpClient, NetworkMessage)>();
        static readonly List<NetworkClient> all = new List<NetworkClient>();

        static NetworkClient()
        {
            EngineLoop.NetworkPoll += Poll;
            EngineLoop.OnReset += () =>
            {
                foreach (NetworkClient c in all.ToArray()) c.Disconnect();
                lock (queue) queue.Clear();
            };
        }

        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        TcpClient tcp;
        Stream stream;
        public bool isConnected;

        public void Connect(string address, int port)
        {
            Disconnect();
            TcpClient t = tcp = new TcpClient();
            all.Add(this);
            Task.Run(async () =>
            {
                try { await t.ConnectAsync(address, port); }
                catch (Exception) { Post(t, MsgType.Error); return; }
                Post(t, MsgType.Connect);
                NetworkMessage m;
                while ((m = NetFrame.Read(t.GetStream())) != null) Post(t, m);
                Post(t, MsgType.Disconnect);
            });
        }

        void Post(TcpClient t, short type) => Post(t, new NetworkMessage { msgType = type });

        void Post(TcpClient t, NetworkMessage m)
        {
            lock (queue) queue.Enqueue((this, t, m));
        }

        static void Poll()
        {
            while (true)
            {
                (NetworkClient c, TcpClient t, NetworkMessage m) e;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    e = queue.Dequeue();
                }
                if (e.t != e.c.tcp) continue;
                if (e.m.msgType == MsgType.Connect)
                {
                    e.c.stream = e.t.GetStream();
                    e.c.isConnected = true;
                }
                else if (e.m.msgType == MsgType.Disconnect || e.m.msgType == MsgType.Error)
                {
                    e.c.Disconnect();
                }
                if (e.c.handlers.TryGetValue(e.m.msgType, out NetworkMessageDelegate h)) h(e.m);
            }
        }

        public bool Send(short msgType, MessageBase msg)
        {
            return stream != null && NetFrame.Write(stream, msgType, JsonUtility.ToJson(msg));
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        // Closes the connection; no Disconnect message follows.
        public void Disconnect()
        {
            tcp?.Close();
            tcp = null;
            stream = null;
            isConnected = false;
            all.Remove(this);
        }
    }
}
