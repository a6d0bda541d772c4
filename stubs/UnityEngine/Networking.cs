// Stand-in for the game engine's networking: a NetworkClient speaking TCP to the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    // Messages travel as the JSON of their public fields.
    public class MessageBase { }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public string json;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => JsonUtility.FromJson<TMsg>(json);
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
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<NetworkClient> all = new List<NetworkClient>();
        static bool isAwaiting;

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
            isAwaiting = true;
            TcpClient t = tcp = new TcpClient { NoDelay = true };
            all.Add(this);
            // A thread of its own: blocking reads on pool threads would starve the pool.
            new Thread(() =>
            {
                try { t.Connect(address, port); }
                catch (Exception) { Post(t, MsgType.Error, null); return; }
                Post(t, MsgType.Connect, null);
                NetworkMessage m;
                while ((m = NetFrame.Read(t.GetStream())) != null) Post(t, m.msgType, m);
                Post(t, MsgType.Disconnect, null);
            }) { IsBackground = true }.Start();
        }

        // Handled only while the connection it came from is still this client's.
        void Post(TcpClient t, short type, NetworkMessage m)
        {
            lock (queue)
            {
                queue.Enqueue(() =>
                {
                    if (t != tcp) return;
                    if (type == MsgType.Connect)
                    {
                        stream = t.GetStream();
                        isConnected = true;
                    }
                    else if (m == null) Disconnect();
                    if (handlers.TryGetValue(type, out NetworkMessageDelegate h)) h(m ?? new NetworkMessage { msgType = type });
                });
                Monitor.PulseAll(queue);
            }
        }

        // Game time costs no waiting, but the server answers in real time: the first frame after a
        // connect or a send waits for the answer, until no more comes for 20 ms.
        static void Poll()
        {
            lock (queue)
                if (isAwaiting && (queue.Count > 0 || Monitor.Wait(queue, 200)))
                    while (Monitor.Wait(queue, 20)) { }
            isAwaiting = false;
            while (true)
            {
                Action a;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    a = queue.Dequeue();
                }
                a();
            }
        }

        public bool Send(short msgType, MessageBase msg)
        {
            isAwaiting |= stream != null;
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
