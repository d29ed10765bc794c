// Stand-in for the Xbox sign-in, trial and marketplace services (XNA's
// Microsoft.Xna.Framework.GamerServices), which MonoGame does not have. It shows no guide, its
// marketplace sells nothing, so the game stays a trial, and sign-in takes the profile that the
// NORROFEN_PROFILE setting names.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// The game is unpaid here. Only a test's own call sets it otherwise.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Signs in on player one the profile NORROFEN_PROFILE names, as "gamertag" or
        /// "gamertag:local", "gamertag:silver" or "gamertag:gold". Without it, a local profile.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            string[] profile = (Environment.GetEnvironmentVariable("NORROFEN_PROFILE") ?? "Player").Split(':');
            string kind = profile.Length > 1 ? profile[1].ToLowerInvariant() : "local";
            Gamer.SignedInGamers.SignIn(new SignedInGamer(profile[0], PlayerIndex.One, kind != "local", kind == "gold"));
        }

        /// <summary>
        /// The marketplace stand-in never sells, so trial mode stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex, bool isSignedInToLive, bool allowOnlineSessions)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            IsSignedInToLive = isSignedInToLive;
            Privileges = new GamerPrivileges { AllowOnlineSessions = allowOnlineSessions };
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive { get; private set; }

        public GamerPrivileges Privileges { get; private set; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; internal set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() : base(new List<SignedInGamer>())
        {
        }

        /// <summary>
        /// The gamer signed in on that controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in Items)
                {
                    if (gamer.PlayerIndex == index) return gamer;
                }
                return null;
            }
        }

        internal void SignIn(SignedInGamer gamer)
        {
            Items.Remove(this[gamer.PlayerIndex]);
            Items.Add(gamer);
        }

        /// <summary>
        /// For tests, which start from nobody signed in.
        /// </summary>
        internal void SignOutAll()
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// The component that runs the Xbox services; here there is nothing for it to run.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
