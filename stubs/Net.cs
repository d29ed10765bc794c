// Stand-in for Xbox LIVE network sessions (XNA's Microsoft.Xna.Framework.Net), which MonoGame does
// not have. Its sessions live inside this process: a session created is found by a later Find and
// joined by Join. Each Create or Join is one console, whose local gamers are the gamers signed in
// at that moment. What a local gamer sends reaches every other gamer of the session when the
// sender's console calls Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        PlayerMatch
    }

    public enum NetworkSessionState
    {
        Lobby,
        Ended
    }

    public enum SendDataOptions
    {
        ReliableInOrder
    }

    public class NetworkSessionProperties
    {
    }

    public class AvailableNetworkSession
    {
        internal readonly NetworkSession host;

        internal AvailableNetworkSession(NetworkSession host)
        {
            this.host = host;
        }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions)
        {
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers) : base(gamers)
        {
        }
    }

    public sealed class NetworkSession : IDisposable
    {
        /// <summary>
        /// The sessions created here whose host has not left: what Find offers.
        /// </summary>
        private static readonly List<NetworkSession> hostedSessions = new List<NetworkSession>();

        /// <summary>
        /// Every console of a session holds the same list.
        /// </summary>
        private readonly List<NetworkSession> consoles;
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();

        private NetworkSession(List<NetworkSession> consoles)
        {
            this.consoles = consoles;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                localGamers.Add(new LocalNetworkGamer(gamer.Gamertag));
            }
            consoles.Add(this);
        }

        public NetworkSessionState SessionState { get; private set; }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return new GamerCollection<LocalNetworkGamer>(localGamers); }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return new GamerCollection<NetworkGamer>(Gamers(true)); }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { return new GamerCollection<NetworkGamer>(Gamers(false)); }
        }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            NetworkSession session = new NetworkSession(new List<NetworkSession>());
            hostedSessions.Add(session);
            return session;
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection(hostedSessions.ConvertAll(host => new AvailableNetworkSession(host)));
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            return new NetworkSession(availableSession.host.consoles);
        }

        /// <summary>
        /// Sends what this console's gamers have queued.
        /// </summary>
        public void Update()
        {
            List<NetworkGamer> gamers = Gamers(true);
            foreach (LocalNetworkGamer gamer in localGamers)
            {
                gamer.SendQueued(gamers);
            }
        }

        /// <summary>
        /// Leaving ends the session for this console; the host leaving ends it for all of them.
        /// </summary>
        public void Dispose()
        {
            if (hostedSessions.Remove(this))
            {
                foreach (NetworkSession console in consoles)
                {
                    console.SessionState = NetworkSessionState.Ended;
                }
            }
            consoles.Remove(this);
            SessionState = NetworkSessionState.Ended;
        }

        private List<NetworkGamer> Gamers(bool withLocal)
        {
            List<NetworkGamer> gamers = new List<NetworkGamer>();
            foreach (NetworkSession console in consoles)
            {
                if (withLocal || console != this) gamers.AddRange(console.localGamers);
            }
            return gamers;
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();
        private readonly List<byte[]> queued = new List<byte[]>();

        internal LocalNetworkGamer(string gamertag) : base(gamertag)
        {
        }

        public bool IsDataAvailable
        {
            get { return received.Count > 0; }
        }

        /// <summary>
        /// Takes the writer's packet for every other gamer and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            queued.Add(data.TakePacket());
        }

        /// <summary>
        /// Puts the oldest packet received into the reader, returning its length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
            sender = packet.Key;
            data.SetPacket(packet.Value);
            return packet.Value.Length;
        }

        internal void SendQueued(List<NetworkGamer> gamers)
        {
            foreach (byte[] packet in queued)
            {
                foreach (NetworkGamer gamer in gamers)
                {
                    if (gamer != this) ((LocalNetworkGamer)gamer).received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, packet));
                }
            }
            queued.Clear();
        }
    }

    /// <summary>
    /// As in XNA, a BinaryWriter over the packet being written.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream())
        {
        }

        internal byte[] TakePacket()
        {
            Flush();
            MemoryStream packet = (MemoryStream)BaseStream;
            byte[] data = packet.ToArray();
            packet.SetLength(0);
            return data;
        }
    }

    /// <summary>
    /// As in XNA, a BinaryReader over the packet last received.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream())
        {
        }

        internal void SetPacket(byte[] data)
        {
            MemoryStream packet = (MemoryStream)BaseStream;
            packet.SetLength(0);
            packet.Write(data, 0, data.Length);
            packet.Position = 0;
        }
    }
}
