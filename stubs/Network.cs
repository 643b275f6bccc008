// Stand-in for the Unity engine (UnityEngine): legacy networking (Network, NetworkView, RPCs, state sync) over TCP on
// this machine, and a MasterServer kept in a file, written from how the game calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }

    public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

    public struct NetworkPlayer
    {
        internal int index;

        internal NetworkPlayer(int index) { this.index = index; }

        public string ipAddress { get { return Network.ipAddressOf(this); } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override string ToString() { return index.ToString(); }
    }

    // Allocated ids are positive and unique per owner; scene views get a negative id from their path in the scene.
    public struct NetworkViewID
    {
        internal int id;
        internal NetworkPlayer owner;

        internal NetworkViewID(int id, NetworkPlayer owner) { this.id = id; this.owner = owner; }

        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.owner == b.owner; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
        public override string ToString() { return id < 0 ? "SceneID: " + -id + " Level Prefix: 0" : "AllocatedID: " + id; }
    }

    public struct NetworkMessageInfo
    {
        public double timestamp { get; internal set; }
        public NetworkPlayer sender { get; internal set; }
    }

    /// <summary>
    /// In this stub only float, Vector3 and Quaternion can be serialized, and there is no
    /// isReading; Unity's BitStream also takes bool, char, short, int, NetworkPlayer and
    /// NetworkViewID.
    /// </summary>
    public class BitStream
    {
        private readonly BinaryWriter writer;
        private readonly BinaryReader reader;

        internal BitStream(BinaryWriter writer, BinaryReader reader) { this.writer = writer; this.reader = reader; }

        public bool isWriting { get { return writer != null; } }

        public void Serialize(ref float value)
        {
            if (writer != null) writer.Write(value);
            else value = reader.ReadSingle();
        }

        public void Serialize(ref Vector3 value)
        {
            Serialize(ref value.x);
            Serialize(ref value.y);
            Serialize(ref value.z);
        }

        public void Serialize(ref Quaternion value)
        {
            Serialize(ref value.x);
            Serialize(ref value.y);
            Serialize(ref value.z);
            Serialize(ref value.w);
        }
    }

    public class NetworkView : Behaviour
    {
        [NonSerialized] private NetworkViewID id;

        public NetworkViewID viewID
        {
            get
            {
                if (id.id == 0) id.id = Network.sceneId(gameObject);
                return id;
            }
        }

        public NetworkPlayer owner { get { return viewID.owner; } }
        public bool isMine { get { return !Network.connected || owner == Network.player; } }

        internal override void onAdded()
        {
            if (gameObject.isPrefab) return;
            Network.views.Add(this);
            if (Network.pendingIds.Count > 0) id = Network.pendingIds.Dequeue();
        }

        internal override void onDestroyed() { Network.views.Remove(this); }

        public static NetworkView Find(NetworkViewID viewID)
        {
            foreach (NetworkView view in Network.views)
                if (!view.destroyed && view.viewID == viewID) return view;
            return null;
        }

        public void RPC(string name, RPCMode mode, params object[] args) { Network.sendRpc(this, name, mode, args); }
    }

    public static class Network
    {
        private const byte helloMsg = 1, instantiateMsg = 2, rpcMsg = 3, stateMsg = 4, destroyMsg = 5;

        private class Peer
        {
            internal Socket socket;
            internal NetworkPlayer player;
            internal List<byte> inbox = new List<byte>();

            // Messages go out at once; a peer that stops reading is dropped after a while rather than stalling this process.
            internal Peer(Socket socket, NetworkPlayer player)
            {
                this.socket = socket;
                this.player = player;
                socket.NoDelay = true;
                socket.SendTimeout = 5000;
            }
        }

        private class Buffered
        {
            internal byte[] data;
            internal NetworkViewID[] ids;
        }

        internal static readonly List<NetworkView> views = new List<NetworkView>();
        internal static readonly Queue<NetworkViewID> pendingIds = new Queue<NetworkViewID>();
        private static readonly List<Peer> peers = new List<Peer>(); // the server's clients, or a client's server
        private static readonly List<Buffered> buffer = new List<Buffered>();
        private static readonly List<KeyValuePair<string, object[]>> queued = new List<KeyValuePair<string, object[]>>();
        private static TcpListener listener;
        private static TcpClient connectingClient;
        private static Task connecting;
        private static int nextPlayer = 1, nextViewId = 1;
        internal static int serverPort;

        public static bool isServer { get; private set; }
        public static bool isClient { get; private set; }
        public static NetworkPlayer player { get; private set; }
        internal static bool connected { get { return isServer || isClient; } }

        // The server listens on the address it registers with the master server (whose file is on this machine).
        public static void InitializeServer(int connections, int port, bool useNat)
        {
            try
            {
                listener = new TcpListener(IPAddress.Parse(MasterServer.ipAddress), port);
                listener.Start(connections);
            }
            catch (SocketException e)
            {
                listener = null;
                Debug.Log("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
                return;
            }
            isServer = true;
            player = new NetworkPlayer(0);
            serverPort = port;
            queue("OnServerInitialized");
        }

        /// <summary>
        /// Unlike Unity, this returns nothing instead of a NetworkConnectionError and only starts
        /// the connection; poll finishes it in a later frame.
        /// </summary>
        public static void Connect(HostData hostData)
        {
            connectingClient = new TcpClient();
            connecting = connectingClient.ConnectAsync(hostData.ip[0], hostData.port);
        }

        /// <summary>
        /// The group argument is ignored here, whereas Unity assigns the instantiated object to
        /// that network group.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            GameObject source = prefab as GameObject ?? ((Component)prefab).gameObject;
            NetworkViewID[] ids = new NetworkViewID[source.GetComponentsInChildren<NetworkView>().Length];
            for (int i = 0; i < ids.Length; i++) ids[i] = new NetworkViewID(nextViewId++, player);
            BinaryWriter w = message(instantiateMsg);
            w.Write(source.name);
            write(w, position);
            write(w, rotation);
            writeIds(w, ids);
            distribute(bytes(w), null, ids);
            return spawn(prefab, position, rotation, ids);
        }

        public static void Destroy(GameObject go)
        {
            NetworkView[] found = go.GetComponentsInChildren<NetworkView>();
            NetworkViewID[] ids = Array.ConvertAll(found, v => v.viewID);
            if (ids.Length > 0)
            {
                BinaryWriter w = message(destroyMsg);
                writeIds(w, ids);
                distribute(bytes(w), null, null);
                forget(ids);
            }
            Object.Destroy(go);
        }

        private static Object spawn(Object original, Vector3 position, Quaternion rotation, NetworkViewID[] ids)
        {
            foreach (NetworkViewID id in ids) pendingIds.Enqueue(id);
            try { return Object.Instantiate(original, position, rotation); }
            finally { pendingIds.Clear(); }
        }

        internal static void sendRpc(NetworkView view, string name, RPCMode mode, object[] args)
        {
            bool all = mode == RPCMode.All || mode == RPCMode.AllBuffered;
            if (connected && !(isServer && mode == RPCMode.Server))
            {
                BinaryWriter w = message(rpcMsg);
                write(w, view.viewID);
                w.Write(name);
                w.Write((byte)mode);
                w.Write(args.Length);
                foreach (object arg in args) writeArg(w, arg);
                distribute(bytes(w), null, mode >= RPCMode.OthersBuffered ? new[] { view.viewID } : null);
            }
            if ((connected && all) || (isServer && mode == RPCMode.Server)) invoke(view, name, args);
        }

        private static void invoke(NetworkView view, string name, object[] args)
        {
            bool found = false;
            foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = rpcMethod(b.GetType(), name);
                if (method == null) continue;
                found = true;
                try { method.Invoke(b, args); }
                catch (Exception e) { EngineLoop.logException("RPC " + b.GetType().Name + "." + name, e is TargetInvocationException ? e.InnerException : e); }
            }
            if (!found) Debug.Log("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + view.gameObject.name + "'");
        }

        private static MethodInfo rpcMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.IsDefined(typeof(RPC), false)) return m;
            return null;
        }

        // The object's scripts serialize its state; where none does, the view syncs its Rigidbody, or else its Transform.
        private static void serialize(NetworkView view, BitStream stream)
        {
            NetworkMessageInfo info = new NetworkMessageInfo { timestamp = Time.time, sender = view.owner };
            bool scripted = false;
            foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>()) scripted |= EngineLoop.send(b, "OnSerializeNetworkView", stream, info);
            if (scripted) return;
            Rigidbody body = view.GetComponent<Rigidbody>();
            if (body == null)
            {
                Vector3 localPosition = view.transform.localPosition;
                Quaternion localRotation = view.transform.localRotation;
                stream.Serialize(ref localPosition);
                stream.Serialize(ref localRotation);
                if (stream.isWriting) return;
                view.transform.localPosition = localPosition;
                view.transform.localRotation = localRotation;
                return;
            }
            Vector3 position = body.position, velocity = body.velocity;
            Quaternion rotation = body.rotation;
            stream.Serialize(ref position);
            stream.Serialize(ref rotation);
            stream.Serialize(ref velocity);
            if (stream.isWriting) return;
            body.position = position;
            body.rotation = rotation;
            body.velocity = velocity;
        }

        internal static int sceneId(GameObject go)
        {
            string path = "";
            for (Transform t = go.transform; t != null; t = t.parent) path = t.name + "/" + path;
            uint hash = 2166136261;
            foreach (char c in path) hash = (hash ^ c) * 16777619;
            return -(int)(hash & 0x3fffffff) - 1;
        }

        internal static string ipAddressOf(NetworkPlayer p)
        {
            foreach (Peer peer in peers)
            {
                if (peer.player == p) return ((IPEndPoint)peer.socket.RemoteEndPoint).Address.ToString();
                if (p == player) return ((IPEndPoint)peer.socket.LocalEndPoint).Address.ToString();
            }
            return "";
        }

        internal static void queue(string message, params object[] args) { queued.Add(new KeyValuePair<string, object[]>(message, args)); }

        // Start of each frame: queued messages, connecting, new clients, incoming messages, state sync.
        internal static void poll()
        {
            KeyValuePair<string, object[]>[] due = queued.ToArray();
            queued.Clear();
            foreach (KeyValuePair<string, object[]> m in due) EngineLoop.sendToAll(m.Key, m.Value);
            if (connecting != null && connecting.IsCompleted)
            {
                // A failed connect is only logged; no OnFailedToConnect message reaches scripts,
                // as it would in Unity.
                if (connecting.IsFaulted) Debug.Log("Failed to connect: " + connecting.Exception.InnerException.Message);
                else peers.Add(new Peer(connectingClient.Client, new NetworkPlayer(0)));
                connecting = null;
            }
            while (listener != null && listener.Pending())
            {
                // The server's scripts get no OnPlayerConnected message for the new client here,
                // unlike Unity.
                Peer p = new Peer(listener.AcceptSocket(), new NetworkPlayer(nextPlayer++));
                peers.Add(p);
                BinaryWriter w = message(helloMsg);
                w.Write(p.player.index);
                sendTo(p, bytes(w));
                foreach (Buffered b in buffer.ToArray()) sendTo(p, b.data);
            }
            foreach (Peer p in peers.ToArray()) read(p);
            // Each owned view's state goes out every fifth frame, regardless of Network.sendRate,
            // and there is no per-view synchronization mode or delta compression as in Unity.
            if (!connected || Time.frameCount % 5 != 0) return;
            foreach (NetworkView view in views.ToArray())
            {
                if (view.destroyed || !view.enabled || !view.gameObject.activeInHierarchy || !view.isMine) continue;
                BinaryWriter w = message(stateMsg);
                write(w, view.viewID);
                long start = w.BaseStream.Length;
                serialize(view, new BitStream(w, null));
                if (w.BaseStream.Length > start) distribute(bytes(w), null, null);
            }
        }

        private static void read(Peer p)
        {
            try
            {
                int available = p.socket.Available;
                if (available == 0)
                {
                    // Readable with nothing to read is a closed connection; data arriving in between is read next frame.
                    if (p.socket.Poll(0, SelectMode.SelectRead) && p.socket.Available == 0) drop(p);
                    return;
                }
                byte[] chunk = new byte[available];
                int n = p.socket.Receive(chunk);
                for (int i = 0; i < n; i++) p.inbox.Add(chunk[i]);
            }
            catch (SocketException)
            {
                drop(p);
                return;
            }
            while (p.inbox.Count >= 4)
            {
                int length = p.inbox[0] | p.inbox[1] << 8 | p.inbox[2] << 16 | p.inbox[3] << 24;
                if (p.inbox.Count < 4 + length) break;
                byte[] data = p.inbox.GetRange(4, length).ToArray();
                p.inbox.RemoveRange(0, 4 + length);
                receive(p, data);
            }
        }

        private static void receive(Peer from, byte[] data)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            byte kind = r.ReadByte();
            if (kind == helloMsg)
            {
                player = new NetworkPlayer(r.ReadInt32());
                isClient = true;
                EngineLoop.sendToAll("OnConnectedToServer");
            }
            else if (kind == instantiateMsg)
            {
                string name = r.ReadString();
                Vector3 position = readVector3(r);
                Quaternion rotation = readQuaternion(r);
                NetworkViewID[] ids = readIds(r);
                relay(from, data, ids);
                GameObject prefab = EngineLoop.findPrefab(name);
                if (prefab == null) Debug.Log("Network.Instantiate: no prefab named '" + name + "'");
                else spawn(prefab, position, rotation, ids);
            }
            else if (kind == destroyMsg)
            {
                NetworkViewID[] ids = readIds(r);
                relay(from, data, null);
                forget(ids);
                NetworkView view = NetworkView.Find(ids[0]);
                if (view != null) Object.Destroy(view.gameObject);
            }
            else if (kind == rpcMsg)
            {
                NetworkViewID id = readId(r);
                string name = r.ReadString();
                RPCMode mode = (RPCMode)r.ReadByte();
                object[] args = new object[r.ReadInt32()];
                for (int i = 0; i < args.Length; i++) args[i] = readArg(r);
                if (mode != RPCMode.Server) relay(from, data, mode >= RPCMode.OthersBuffered ? new[] { id } : null);
                NetworkView view = NetworkView.Find(id);
                if (view == null) Debug.Log("Couldn't invoke RPC function '" + name + "' because the networkView '" + id + "' doesn't exist");
                else invoke(view, name, args);
            }
            else if (kind == stateMsg)
            {
                NetworkView view = NetworkView.Find(readId(r));
                relay(from, data, null);
                if (view != null) serialize(view, new BitStream(null, r));
            }
        }

        // The server passes what a client sent on to the other clients (and keeps it for later ones when ids are given).
        private static void relay(Peer from, byte[] data, NetworkViewID[] bufferIds)
        {
            if (isServer) distribute(data, from, bufferIds);
        }

        private static void distribute(byte[] data, Peer except, NetworkViewID[] bufferIds)
        {
            if (isServer && bufferIds != null) buffer.Add(new Buffered { data = data, ids = bufferIds });
            foreach (Peer p in peers.ToArray())
                if (p != except) sendTo(p, data);
        }

        private static void forget(NetworkViewID[] ids)
        {
            buffer.RemoveAll(b => Array.Exists(b.ids, id => Array.IndexOf(ids, id) >= 0));
        }

        private static void sendTo(Peer p, byte[] data)
        {
            byte[] frame = new byte[data.Length + 4];
            for (int i = 0; i < 4; i++) frame[i] = (byte)(data.Length >> (8 * i));
            data.CopyTo(frame, 4);
            try { p.socket.Send(frame); }
            catch (SocketException) { drop(p); }
        }

        private static void drop(Peer p)
        {
            if (!peers.Remove(p)) return;
            p.socket.Close();
            // Disconnects are only logged; Unity would also send OnPlayerDisconnected on the
            // server and OnDisconnectedFromServer on the client.
            if (isServer) Debug.Log("Player " + p.player + " disconnected");
            else
            {
                isClient = false;
                player = new NetworkPlayer(0);
                Debug.Log("Disconnected from server");
            }
        }

        internal static void reset()
        {
            foreach (Peer p in peers) p.socket.Close();
            peers.Clear();
            if (listener != null) listener.Stop();
            if (connectingClient != null) connectingClient.Close();
            listener = null;
            connectingClient = null;
            connecting = null;
            views.Clear();
            pendingIds.Clear();
            buffer.Clear();
            queued.Clear();
            isServer = isClient = false;
            player = new NetworkPlayer(0);
            nextPlayer = nextViewId = 1;
            serverPort = 0;
            MasterServer.reset();
        }

        private static BinaryWriter message(byte kind)
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            w.Write(kind);
            return w;
        }

        private static byte[] bytes(BinaryWriter w) { return ((MemoryStream)w.BaseStream).ToArray(); }

        private static void write(BinaryWriter w, Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
        private static void write(BinaryWriter w, Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
        private static void write(BinaryWriter w, NetworkViewID id) { w.Write(id.id); w.Write(id.owner.index); }
        private static Vector3 readVector3(BinaryReader r) { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        private static Quaternion readQuaternion(BinaryReader r) { return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        private static NetworkViewID readId(BinaryReader r) { return new NetworkViewID(r.ReadInt32(), new NetworkPlayer(r.ReadInt32())); }

        private static void writeIds(BinaryWriter w, NetworkViewID[] ids)
        {
            w.Write(ids.Length);
            foreach (NetworkViewID id in ids) write(w, id);
        }

        private static NetworkViewID[] readIds(BinaryReader r)
        {
            NetworkViewID[] ids = new NetworkViewID[r.ReadInt32()];
            for (int i = 0; i < ids.Length; i++) ids[i] = readId(r);
            return ids;
        }

        private static void writeArg(BinaryWriter w, object arg)
        {
            if (arg is int) { w.Write((byte)0); w.Write((int)arg); }
            else if (arg is float) { w.Write((byte)1); w.Write((float)arg); }
            else if (arg is bool) { w.Write((byte)2); w.Write((bool)arg); }
            else if (arg is string) { w.Write((byte)3); w.Write((string)arg); }
            else if (arg is Vector3) { w.Write((byte)4); write(w, (Vector3)arg); }
            else if (arg is Quaternion) { w.Write((byte)5); write(w, (Quaternion)arg); }
            else if (arg is NetworkPlayer) { w.Write((byte)6); w.Write(((NetworkPlayer)arg).index); }
            else if (arg is NetworkViewID) { w.Write((byte)7); write(w, (NetworkViewID)arg); }
            else throw new ArgumentException("RPC argument of type " + (arg == null ? "null" : arg.GetType().Name) + " can't be sent");
        }

        private static object readArg(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return r.ReadInt32();
                case 1: return r.ReadSingle();
                case 2: return r.ReadBoolean();
                case 3: return r.ReadString();
                case 4: return readVector3(r);
                case 5: return readQuaternion(r);
                case 6: return new NetworkPlayer(r.ReadInt32());
                default: return readId(r);
            }
        }
    }

    public class HostData
    {
        public string gameType;
        public string gameName;
        public string[] ip;
        public int port;
        public string comment = "";
        public int connectedPlayers;
    }

    // The master server is a file listing, a line each, the hosts of live processes: pid, type, name, ip, port, players.
    public static class MasterServer
    {
        public static string ipAddress;
        public static int port = 23466;
        private static HostData[] hosts = new HostData[0];
        private static bool registered;

        private static string path
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("CAVA_MASTERSERVER");
                return string.IsNullOrEmpty(configured) ? Path.Combine(Path.GetTempPath(), "cava-masterserver.txt") : configured;
            }
        }

        public static void RegisterHost(string gameType, string gameName)
        {
            if (!Network.isServer)
            {
                Network.queue("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer);
                return;
            }
            List<string[]> lines = otherHosts();
            // The player count is written as a fixed 1, however many clients are connected, while
            // Unity's master server reports the host's real player count.
            lines.Add(new[] { Environment.ProcessId.ToString(), gameType, gameName, ipAddress, Network.serverPort.ToString(), "1" });
            save(lines);
            registered = true;
            Network.queue("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
        }

        public static void RequestHostList(string gameType)
        {
            List<HostData> found = new List<HostData>();
            foreach (string[] f in liveHosts())
                if (f[1] == gameType)
                    found.Add(new HostData { gameType = f[1], gameName = f[2], ip = new[] { f[3] }, port = int.Parse(f[4]), connectedPlayers = int.Parse(f[5]) });
            hosts = found.ToArray();
            Network.queue("OnMasterServerEvent", MasterServerEvent.HostListReceived);
        }

        public static HostData[] PollHostList() { return hosts; }

        // The lines of live processes; lines of ended processes are dropped from the file.
        private static List<string[]> liveHosts()
        {
            List<string[]> lines = new List<string[]>();
            if (!File.Exists(path)) return lines;
            string[] all = File.ReadAllLines(path);
            foreach (string line in all)
            {
                string[] f = line.Split('\t');
                int pid;
                if (f.Length == 6 && int.TryParse(f[0], out pid) && alive(pid)) lines.Add(f);
            }
            if (lines.Count < all.Length) save(lines);
            return lines;
        }

        private static List<string[]> otherHosts()
        {
            List<string[]> lines = liveHosts();
            lines.RemoveAll(f => f[0] == Environment.ProcessId.ToString());
            return lines;
        }

        private static bool alive(int pid)
        {
            try
            {
                System.Diagnostics.Process.GetProcessById(pid).Dispose();
                return true;
            }
            catch (ArgumentException) { return false; }
        }

        private static void save(List<string[]> lines) { File.WriteAllLines(path, lines.ConvertAll(f => string.Join("\t", f))); }

        internal static void reset()
        {
            if (registered) save(otherHosts());
            registered = false;
            hosts = new HostData[0];
        }
    }

    public static partial class EngineLoop
    {
        static partial void networkPoll() { Network.poll(); }

        static partial void resetNetwork() { Network.reset(); }

        internal static GameObject findPrefab(string name)
        {
            GameObject found;
            return prefabs.TryGetValue(name, out found) ? found : null;
        }
    }
}
