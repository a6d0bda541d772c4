// Stand-in for the game's network server: keeps tables and seats in memory and plays no rounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace GameServer
{
    public class Server
    {
        class Table
        {
            public int id;
            public string name, password;
            public RuleSet ruleSet;
            public bool isDefault;
            public List<Client> seats = new List<Client>();
        }

        class Client
        {
            public TcpClient tcp;
            public Stream stream;
            public int gameType = -1;
            public Table table;
        }

        [Serializable]
        public class TableEntry
        {
            public string tableName, password;
            public RuleSet ruleSet;
        }

        [Serializable]
        public class TableFile
        {
            public List<TableEntry> tables;
        }

        readonly List<Table> tables = new List<Table>();
        readonly List<Client> clients = new List<Client>();
        readonly float minVersion, timeout;
        TcpListener listener;
        int lastId;

        // A default table for every game type; types 20 and 21 both list under type 2.
        public Server(float minVersion, float timeout)
        {
            this.minVersion = minVersion;
            this.timeout = timeout;
            foreach (int type in new[] { 0, 1, 20, 21 })
                AddTable("", "", DefaultRules.Get(type), true);
        }

        // Port 0 takes a free port; returns the port listened on.
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Accept);
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
            lock (this)
                foreach (Client c in clients.ToArray()) c.tcp.Close();
        }

        public void AddTable(string name, string password, RuleSet ruleSet, bool isDefault = false)
        {
            lock (this)
                tables.Add(new Table { id = ++lastId, name = name ?? "", password = password ?? "", ruleSet = ruleSet, isDefault = isDefault });
        }

        // {"tables":[{"tableName":"...","password":"","ruleSet":{RuleSet's fields}}]}
        public void AddTables(string json)
        {
            foreach (TableEntry e in JsonUtility.FromJson<TableFile>(json).tables)
                AddTable(e.tableName, e.password, e.ruleSet);
        }

        async Task Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = await listener.AcceptTcpClientAsync();
                    tcp.NoDelay = true;
                    Client c = new Client { tcp = tcp, stream = tcp.GetStream() };
                    lock (this) clients.Add(c);
                    new Thread(() => Receive(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Receive(Client c)
        {
            NetworkMessage m;
            while ((m = NetFrame.Read(c.stream)) != null)
                lock (this) Handle(c, m);
            lock (this)
            {
                Leave(c);
                clients.Remove(c);
            }
        }

        void Handle(Client c, NetworkMessage m)
        {
            if (m.msgType == ClientMessage.OPEN_LOBBY)
            {
                ClientMessage.OpenLobby msg = m.ReadMessage<ClientMessage.OpenLobby>();
                if (msg.clientVersion < minVersion)
                {
                    Send(c, ServerMessage.WRONG_VERSION, new ServerMessage.Empty());
                    return;
                }
                c.gameType = DefaultRules.Get(msg.gameType).gameType;
                foreach (Table t in tables)
                    if (t.ruleSet.gameType == c.gameType) Send(c, ServerMessage.TABLE_LIST, List(t));
            }
            else if (m.msgType == ClientMessage.JOIN_TABLE)
            {
                Leave(c);
                Table t = tables.Find(x => x.id == m.ReadMessage<ClientMessage.JoinTable>().tableId);
                if (t == null || t.seats.Count >= t.ruleSet.nPlayers)
                {
                    Send(c, ServerMessage.JOIN_ERROR, new ServerMessage.Empty());
                    return;
                }
                Sit(c, t);
                Changed(t);
            }
            else if (m.msgType == ClientMessage.CREATE_TABLE)
            {
                Leave(c);
                ClientMessage.CreateTable msg = m.ReadMessage<ClientMessage.CreateTable>();
                AddTable(msg.tableName, msg.password, JsonUtility.FromJson<RuleSet>(msg.ruleSet));
                Table t = tables[tables.Count - 1];
                Sit(c, t);
                foreach (Client l in clients)
                    if (l.gameType == t.ruleSet.gameType) Send(l, ServerMessage.TABLE_LIST, List(t));
                Changed(t);
            }
            else if (m.msgType == ClientMessage.LEAVE_TABLE)
            {
                Leave(c);
            }
            else if (m.msgType == ClientMessage.START_CUSTOM_GAME && c.table != null)
            {
                // Nobody can make a move here, so the seated players are removed after the timeout.
                Table t = c.table;
                Client[] seated = t.seats.ToArray();
                Task.Delay(TimeSpan.FromSeconds(timeout)).ContinueWith(_ =>
                {
                    lock (this)
                        foreach (Client s in seated)
                            if (s.table == t)
                            {
                                Send(s, ServerMessage.DISCONNECT_BY_TIMEOUT, new ServerMessage.Empty());
                                Leave(s);
                            }
                });
            }
        }

        void Sit(Client c, Table t)
        {
            c.table = t;
            t.seats.Add(c);
        }

        void Leave(Client c)
        {
            Table t = c.table;
            if (t == null) return;
            t.seats.Remove(c);
            c.table = null;
            Changed(t);
        }

        // Tells lobby clients the seat count (or that a created table closed once empty) and the
        // seated players the waiting count.
        void Changed(Table t)
        {
            bool isClosed = !t.isDefault && t.seats.Count == 0;
            if (isClosed) tables.Remove(t);
            ServerMessage.TableState state = new ServerMessage.TableState { tableId = t.id, isClosed = isClosed, nActivePlayers = t.seats.Count };
            foreach (Client l in clients)
                if (l.gameType == t.ruleSet.gameType) Send(l, ServerMessage.TABLE_STATE, state);
            foreach (Client s in t.seats)
                Send(s, ServerMessage.WAITING_OPPONENTS, new ServerMessage.WaitingOpponents { nActivePlayers = t.seats.Count, nPlayers = t.ruleSet.nPlayers });
        }

        static ServerMessage.TableList List(Table t)
        {
            return new ServerMessage.TableList { tableId = t.id, tableName = t.name, ruleSet = JsonUtility.ToJson(t.ruleSet), nCurrentPlayers = t.seats.Count, password = t.password, isDefault = t.isDefault };
        }

        static void Send(Client c, short msgType, MessageBase msg)
        {
            NetFrame.Write(c.stream, msgType, JsonUtility.ToJson(msg));
        }
    }
}
