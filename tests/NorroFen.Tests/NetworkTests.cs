/*
 * Checks how high scores are shared over a network session between the game and a second SvNetwork
 * built in the same process. That second console is signed in under another profile and given a
 * storage that only records what reaches it. ShareSomeHighscores makes it join, and its Update
 * calls together with the game's frames then carry scores both ways. Only a signed-in gold profile
 * gets a session, and the other side drops a session once its host has ended it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using NorroFen;
using Xunit;

namespace NorroFen.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// The tables of a second console, which only notes what it is given.
        /// </summary>
        class ReceivedScores : SvHighScores
        {
            /// <summary>
            /// Each entry holds a score and whether it arrived from the network.
            /// </summary>
            public readonly List<KeyValuePair<Highscore, bool>> Received = new List<KeyValuePair<Highscore, bool>>();

            public override bool AddHighscore(Highscore highScore, bool fromNet)
            {
                Received.Add(new KeyValuePair<Highscore, bool>(highScore, fromNet));
                // Returns true without storing anything, so this console's own tables stay empty.
                return true;
            }
        }

        static SvNetwork SecondConsole(string profile)
        {
            // The profile is set before ShowSignIn so that this sign-in takes it.
            Environment.SetEnvironmentVariable("NORROFEN_PROFILE", profile);
            Guide.ShowSignIn(1, false);
            SvNetwork console = new SvNetwork();
            console.storage = new ReceivedScores();
            // Marked as loaded so it shares without waiting for a load of its own.
            console.storageHasLoaded = true;
            console.ShareSomeHighscores();
            return console;
        }

        [Fact]
        public void ShowNetworkSessionListsTheGamersOfTheSession()
        {
            TestGame game = TestGame.StartAtMenu("Fenrabex:gold");
            game.Select("Sign In");
            game.Select("Show Network Session");
            Assert.Equal("ShowSession", TestGame.MenuPanel);
            NetworkGamer gamer = Assert.Single(SvScores.highScores.network.session.AllGamers);
            Assert.Equal("Fenrabex", gamer.Gamertag);
            game.Close();
        }

        [Fact]
        public void ScoresGoBothWaysBetweenTwoConsolesMarkedAsFromTheNetwork()
        {
            TestGame game = TestGame.StartAtMenu("Fenrabex:gold");
            Guide.IsTrialMode = false;
            game.Select("Sign In");
            game.StartLevel();
            SvScores.playerScore = 1500;
            game.Press(Buttons.Start, 1);
            game.Press(Buttons.Back, 2);
            game.FramesUntil(() => SvScores.highScores.QueryHighscores("Fenrabex", "date", null, null, 10).Length == 1);

            SvNetwork other = SecondConsole("Other:gold");
            // Both sides see the same gamer object, so they are in one session.
            Assert.Same(SvScores.highScores.network.session.AllGamers[0], other.session.RemoteGamers[0]);
            // Two Updates around one game frame give the scores time to cross both ways.
            other.Update(new GameTime());
            game.Frames(1);
            other.Update(new GameTime());
            List<KeyValuePair<Highscore, bool>> received = ((ReceivedScores)other.storage).Received;
            // The 1500 score arrives twice, first as top and then as date, and both are flagged as
            // from the network.
            Assert.Equal(2, received.Count);
            Assert.All(received, score => Assert.True(score.Value));
            Assert.All(received, score => Assert.Equal(1500, score.Key.Score));
            Assert.Equal(new[] { "top", "date" }, received.ConvertAll(score => score.Key.Gametype));

            // The second console's own pair of scores goes back to the game, which shows them in
            // its top table.
            other.UpdateNetworkHighscores(new Highscore("Other", 2500, "top", 4), new Highscore("Other", 2500, "date", 4));
            other.Update(new GameTime());
            game.FramesUntil(() => SvScores.highScores.QueryHighscores("Other", "top", null, null, 10).Length == 1);
            Assert.Equal(2500, SvScores.highScores.QueryHighscores(null, "top", null, null, 10)[0].Score);
            other.session.Dispose();
            game.Close();
        }

        [Fact]
        public void OnlyLiveGoldOpensOneSessionAndAnEndedSessionIsDropped()
        {
            Gamer.SignedInGamers.SignOutAll();
            // No one is signed in, so sharing opens no session.
            SvNetwork signedOut = new SvNetwork();
            signedOut.ShareSomeHighscores();
            Assert.Null(signedOut.session);

            SvNetwork silver = SecondConsole("Sam:silver");
            Assert.Null(silver.session);

            SvNetwork host = SecondConsole("Hal:gold");
            NetworkSession session = host.session;
            // A second call keeps the session already open.
            host.ShareSomeHighscores();
            Assert.Same(session, host.session);

            SvNetwork guest = SecondConsole("Gus:gold");
            // Host and guest are both in the session.
            Assert.Equal(2, guest.session.AllGamers.Count);
            host.session.Dispose();
            // After the host ends the session, the guest's next Update clears its reference.
            guest.Update(new GameTime());
            Assert.Null(guest.session);
            Gamer.SignedInGamers.SignOutAll();
        }
    }
}
