using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace NorroFen
{
    /// <summary>
    /// Static-only helper that tracks which local controller is playing and that controller's
    /// sign-in state; all state is shared process-wide.
    /// </summary>
    public class SvPlayerStatus
    {
        /// <summary>
        /// Set of states that reflect the detailed status of the currently
        /// local game player, if any.
        /// </summary>
        public enum MainMenuState
        {
            /// <summary>
            /// Empty.
            /// </summary>
            Empty,

            /// <summary>
            /// No signed in player at all.
            /// </summary>
            SignedOut,

            /// <summary>
            /// The local player, or one of the local players is signed in.
            /// </summary>
            SignedInLocal,

            /// <summary>
            /// One of the local players is signed in, and profile on Live Silver.
            /// </summary>
            SignedInLIVESilver,

            /// <summary>
            /// One of the local players is signed in, and profile on Live Gold.
            /// </summary>
            SignedInLIVEGold
        }


        //  Controls whether the player can use controller of connected players,
        //  or if they're stuck with the player who started the game
        private static bool playerLockedToController = false;

        //  The player index that the game is requesting input from.
        //  This is normally PlayerIndex.One.
        private static PlayerIndex playerIndex = PlayerIndex.One;

        /// <summary>
        /// sign in gamer currently playing.
        /// </summary>
        public static SignedInGamer signedInGamer;

        /// <summary>
        /// Get the currently first gamer signed in.
        /// </summary>
        /// <returns></returns>
        private static SignedInGamer GetFirstSignedGamer()
        {
            // Returns the first entry enumerated from the signed-in collection, or null when
            // nobody is signed in; the count check avoids entering the loop on an empty
            // collection.
            if (Gamer.SignedInGamers.Count > 0)
            {
                foreach (SignedInGamer UniqueGamer in Gamer.SignedInGamers)
                {
                    return UniqueGamer;
                }
            }
            return null;
        }

        /// <summary>
        /// Check for input paus request from current gamer.
        /// </summary>
        /// <returns></returns>
        public static bool PauseGame()
        {
            // Guide.IsVisible can throw where gamer services are not available, so the exception
            // is swallowed and the controller check still runs.
            try
            {
                if (Guide.IsVisible == true)
                    return true;
            }
            catch (Exception)
            {
            }

            // A disconnected controller for the active index counts as a pause request, so pulling
            // the pad pauses play.
            if (GamePad.GetState(playerIndex).IsConnected == false)
                return true;

            return false;
        }

        /// <summary>
        /// Return the status of the player, signed out/offline, signed in,
        /// and signed in with access to silver or gold live.
        /// </summary>
        /// <returns></returns>
        public static MainMenuState GetSignedInStatus()
        {
            // Unless locked, the active index moves to the lowest-numbered pad currently giving
            // input; if no pad gives input, the previous index is kept.
            if (playerLockedToController == false)
            {
                if (IsCurrentPlayerIndexActive(PlayerIndex.One) == true)
                    playerIndex = PlayerIndex.One;
                else if (IsCurrentPlayerIndexActive(PlayerIndex.Two) == true)
                    playerIndex = PlayerIndex.Two;
                else if (IsCurrentPlayerIndexActive(PlayerIndex.Three) == true)
                    playerIndex = PlayerIndex.Three;
                else if (IsCurrentPlayerIndexActive(PlayerIndex.Four) == true)
                    playerIndex = PlayerIndex.Four;
            }

            // Lookup is by the chosen pad index, not the first signed-in gamer, so a profile
            // signed in on another pad yields SignedOut here.
            signedInGamer = Gamer.SignedInGamers[playerIndex];
            if (signedInGamer != null)
            {
                if (signedInGamer.IsSignedInToLive == true)
                {
                    // Gold is inferred from the online-sessions privilege; a Live profile without
                    // it is reported as Silver.
                    if (signedInGamer.Privileges.AllowOnlineSessions == true)
                    {
                        return MainMenuState.SignedInLIVEGold;
                    }
                    else
                    {
                        return MainMenuState.SignedInLIVESilver;
                    }
                }
                else
                {
                    return MainMenuState.SignedInLocal;
                }
            }
            return MainMenuState.SignedOut;
        }

        /// <summary>
        /// Lock the player to the current controller.
        /// </summary>
        /// <param name="btLockController"></param>
        public static void LockPlayerController(bool btLockController)
        {
            // When true, GetSignedInStatus stops reassigning the index from pad activity and keeps
            // the current one.
            playerLockedToController = btLockController;
        }

        public static PlayerIndex GetCurrentPlayerIndex()
        {
            return playerIndex;
        }

        /// <summary>
        /// Return the single player tag
        /// </summary>
        /// <returns>string</returns>
        public static string GetSignedInGamerTag()
        {
            // Reflects the gamer cached by the last GetSignedInStatus call, not a fresh lookup.
            if (signedInGamer != null)
            {
                return signedInGamer.Gamertag;
            }
            return "Guest";
        }


        /// <summary>
        /// Checks for controller input buttons of the player
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        private static bool IsCurrentPlayerIndexActive(PlayerIndex playerIndex)
        {
            // Any of Start, Back, A, a D-pad direction, or a left stick pushed past 0.85 of full
            // deflection marks the pad as active.
            GamePadState gamePadState = GamePad.GetState(playerIndex);
            if (gamePadState.IsConnected)
            {
                if (gamePadState.IsButtonDown(Buttons.Start))
                    return true;

                if (gamePadState.IsButtonDown(Buttons.Back))
                    return true;

                if (gamePadState.IsButtonDown(Buttons.A))
                    return true;

                if (gamePadState.DPad.Down == ButtonState.Pressed)
                    return true;

                if (gamePadState.DPad.Left == ButtonState.Pressed)
                    return true;

                if (gamePadState.DPad.Right == ButtonState.Pressed)
                    return true;

                if (gamePadState.DPad.Up == ButtonState.Pressed)
                    return true;

                // The 0.85 threshold ignores small stick drift so a resting pad does not take over
                // the player index.
                if (gamePadState.ThumbSticks.Left.Length() > 0.85f)
                    return true;
            }            

            return false;
        }

    }
}
