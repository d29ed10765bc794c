using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace NorroFen
{
    /// <summary>
    /// Shares the high-score list over a network session while the player is on LIVE Gold. Each
    /// gamer who joins gets some of our "top" and "date" scores once, new scores go to all, and
    /// every score received goes into the tables marked as from the network.
    /// </summary>
    public class SvNetwork
    {
        /// <summary>
        /// How many of the best "top" and of the best "date" scores a joining gamer is sent.
        /// </summary>
        const int SHARE_COUNT = 10;

        public SvHighScores storage;
        public bool storageHasLoaded = false;
        public NetworkSession session;

        HashSet<NetworkGamer> gamersShared = new HashSet<NetworkGamer>();
        List<Highscore> scoresToSend = new List<Highscore>();
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();

        /// <summary>
        /// Joins an open session of this game, or else creates one, when the player is on LIVE
        /// Gold and has no session yet.
        /// </summary>
        public void ShareSomeHighscores()
        {
            if (session != null || SvPlayerStatus.GetSignedInStatus() != SvPlayerStatus.MainMenuState.SignedInLIVEGold)
            {
                return;
            }

            try
            {
                AvailableNetworkSessionCollection sessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null);
                if (sessions.Count > 0)
                {
                    session = NetworkSession.Join(sessions[0]);
                }
                else
                {
                    session = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 31);
                }
            }
            catch (Exception)
            {
                // No session this time; the next change of the sign-in state tries again.
                session = null;
            }
        }

        /// <summary>
        /// Queues two new scores of ours for the other gamers.
        /// </summary>
        public void UpdateNetworkHighscores(Highscore top, Highscore date)
        {
            if (session == null) return;

            scoresToSend.Add(top);
            scoresToSend.Add(date);
        }

        public void Update(GameTime gameTime)
        {
            if (session == null) return;

            if (session.SessionState == NetworkSessionState.Ended)
            {
                session = null;
                scoresToSend.Clear();
                return;
            }

            LocalNetworkGamer localGamer = session.LocalGamers[0];

            // Sent to all, so the gamers who already had them get copies, which the tables drop.
            if (storageHasLoaded)
            {
                foreach (NetworkGamer gamer in session.RemoteGamers)
                {
                    if (gamersShared.Add(gamer))
                    {
                        Send(localGamer, storage.QueryHighscores(null, "top", null, null, SHARE_COUNT));
                        Send(localGamer, storage.QueryHighscores(null, "date", null, null, SHARE_COUNT));
                    }
                }
            }
            Send(localGamer, scoresToSend);
            scoresToSend.Clear();

            session.Update();

            // One score a packet.
            while (localGamer.IsDataAvailable)
            {
                NetworkGamer sender;
                localGamer.ReceiveData(packetReader, out sender);
                Highscore score = new Highscore();
                score.MarshalThrough(new ReadMarshal(packetReader));
                storage.AddHighscore(score, true);
            }
        }

        void Send(LocalNetworkGamer localGamer, IEnumerable<Highscore> scores)
        {
            foreach (Highscore score in scores)
            {
                score.MarshalThrough(new WriteMarshal(packetWriter));
                localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
            }
        }
    }
}
