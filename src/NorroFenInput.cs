/*
 * Reads the gamepad and keyboard once per call to ReadInputStatus and keeps the previous reading
 * of each, so the button members can report edges: a press counts only on the reading where a
 * button goes from up to down. Movement queries use the gamepad while it is connected and fall
 * back to the arrow keys otherwise, while the menu properties accept either device. The static
 * vibration members are a separate controller. SetVibration starts motor strengths and durations,
 * UpdateVibration must run each frame to count them down, fade them and push changes to the pad,
 * and StopVibration or PauseVibration silence the motors.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NorroFen
{
    public class NorroFenInput
    {
        /// <summary>
        /// Each ReadInputStatus shifts the current snapshot into the old one, so every edge test
        /// compares two consecutive calls. Calling it twice in one frame makes the second call see
        /// old equal to new, and every new press is lost.
        /// </summary>
        GamePadState padState;
        GamePadState padStateOld;
        KeyboardState keyState;
        KeyboardState keyStateOld;

        /// <summary>
        /// Vibration state is static and shared by all instances. For each motor it holds a
        /// strength, the milliseconds left, a per-millisecond fade amount and a fade flag. The two
        /// *Set fields remember what was last sent to the pad.
        /// </summary>
        static PlayerIndex vibratePlayerIx;
        static float vibrateLowFreqMotor;
        static long vibrateMilliSecTimeLow;
        static float vibrateMilliSecDecreaseLow;
        static bool vibrateDecreaseLow;
        static float vibrateHighFreqMotor;
        static long vibrateMilliSecTimeHigh;
        static float vibrateMilliSecDecreaseHigh;
        static bool vibrateDecreaseHigh;
        static int vibrateUpdateTimer;
        static float vibrateLowFreqMotorSet;
        static float vibrateHighFreqMotorSet;


        /// <summary>
        /// Reads once so the first snapshot holds data; the old snapshots keep their default values
        /// until the next read.
        /// </summary>
        public NorroFenInput()
        {
            ReadInputStatus();
        }


        /// <summary>
        /// The player index is fetched on every call, so the pad that is read follows
        /// SvPlayerStatus.
        /// </summary>
        public void ReadInputStatus()
        {
            PlayerIndex playerIx = SvPlayerStatus.GetCurrentPlayerIndex();

            padStateOld = padState;
            padState = GamePad.GetState(playerIx);

            keyStateOld = keyState;
            keyState = Keyboard.GetState();
        }


        public bool btPressedExit
        {
            get { return (IsNewPadButtonPress(Buttons.Back) || IsNewKeyPress(Keys.Escape)); }
        }


        public bool btPressedStart
        {
            get { return (IsNewPadButtonPress(Buttons.Start) || IsNewKeyPress(Keys.Space)); }
        }


        /// <summary>
        /// The stick counts as a new press only when Y rises above 0.85 from a previous value at or
        /// below 0.75. The gap between the thresholds stops small wobble from retriggering. For
        /// example, old 0.7 and new 0.9 give true, but old 0.8 and new 0.9 give false.
        /// </summary>
        public bool btMenuUp
        {
            get { return (padState.DPad.Up     == ButtonState.Pressed  && padStateOld.DPad.Up     == ButtonState.Released ||
                          padState.ThumbSticks.Left.Y > 0.85f  && padStateOld.ThumbSticks.Left.Y <= 0.75f ||
                          IsNewKeyPress(Keys.Up)); }
        }


        /// <summary>
        /// Mirror of btMenuUp: Y must fall below -0.85 from a previous value at or above -0.75.
        /// </summary>
        public bool btMenuDown
        {
            get { return (padState.DPad.Down   == ButtonState.Pressed  && padStateOld.DPad.Down   == ButtonState.Released ||
                          padState.ThumbSticks.Left.Y < -0.85f  &&  padStateOld.ThumbSticks.Left.Y >= -0.75f ||
                          IsNewKeyPress(Keys.Down)); }
        }


        /// <summary>
        /// These inputs overlap with other properties. Start is also pause and start, Space is also
        /// start, and Back or Escape is both exit and cancel. One press can therefore read true
        /// from several properties in the same frame.
        /// </summary>
        public bool btMenuSelect
        {
            get { return (IsNewPadButtonPress(Buttons.A) ||
                          IsNewPadButtonPress(Buttons.Start) ||
                          IsNewKeyPress(Keys.Space) ||
                          IsNewKeyPress(Keys.Enter)); }
        }


        public bool btMenuCancel
        {
            get { return (IsNewPadButtonPress(Buttons.Back) ||
                          IsNewKeyPress(Keys.Escape)); }
        }
        

        public bool btPauseGame
        {
            get { return (IsNewPadButtonPress(Buttons.Start) ||
                          IsNewKeyPress(Keys.P)); }
        }


        /// <summary>
        /// Returns a direction vector in which positive Y means up. A connected pad takes priority,
        /// and the keys are then ignored even when the stick is idle. On the keyboard, Left wins
        /// over Right and Up over Down. Diagonals are normalised, so Left+Up gives about (-0.707,
        /// 0.707).
        /// </summary>
        public Vector2 PlayerMoveAcc()
        {
            float orgValue;
            Vector2 retAcc = new Vector2(0.0f, 0.0f);
            if (padState.IsConnected)
            {
                orgValue = padState.ThumbSticks.Left.Length();
                // Below a stick length of 0.2 the result stays zero. Above it, the returned vector
                // ends up as the raw stick X and Y, because those are assigned last.
                if (orgValue > 0.2f)
                {
                    retAcc = padState.ThumbSticks.Left;
                    Vector2 retAccNormalise = retAcc;
                    retAccNormalise.Normalize();
                    if (orgValue > 0.9)
                    {
                        retAcc.Normalize();
                        retAcc -= retAccNormalise * 0.7f;
                    }
                    else
                    {
                        retAcc -= retAccNormalise * 0.2f;
                    }
                    retAcc *= 1.43f;
                    retAcc.X = padState.ThumbSticks.Left.X;
                    retAcc.Y = padState.ThumbSticks.Left.Y;
                }
            }
            else if (keyState.IsKeyDown(Keys.Left))
            {
                if (keyState.IsKeyDown(Keys.Up))
                {
                    retAcc.Y = 1.0f;
                    retAcc.X = -1.0f;
                    retAcc.Normalize();
                }
                else if (keyState.IsKeyDown(Keys.Down))
                {
                    retAcc.Y = -1.0f;
                    retAcc.X = -1.0f;
                    retAcc.Normalize();
                }
                else
                {
                    retAcc.X = -1.0f;
                }
            }
            else if (keyState.IsKeyDown(Keys.Right))
            {
                if (keyState.IsKeyDown(Keys.Up))
                {
                    retAcc.Y = 1.0f;
                    retAcc.X = 1.0f;
                    retAcc.Normalize();
                }
                else if (keyState.IsKeyDown(Keys.Down))
                {
                    retAcc.Y = -1.0f;
                    retAcc.X = 1.0f;
                    retAcc.Normalize();
                }
                else
                {
                    retAcc.X = 1.0f;
                }
            }
            else if (keyState.IsKeyDown(Keys.Up))
            {
                retAcc.Y = 1.0f;
            }
            else if (keyState.IsKeyDown(Keys.Down))
            {
                retAcc.Y = -1.0f;
            }
            return retAcc;
        }


        /// <summary>
        /// Reports a held state, not an edge. With a pad connected, only the pad's own
        /// stick-direction button is checked; the keyboard is read only when no pad is connected.
        /// </summary>
        public bool btMoveLeft()
        {
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickLeft)) return true;
            }
            else
            {
                if (keyState.IsKeyDown (Keys.Left)) return true;
            }
            return false;
        }


        public bool btMoveRight()
        {
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickRight)) return true;
            }
            else
            {
                if (keyState.IsKeyDown (Keys.Right)) return true;
            }
            return false;
        }


        public bool btMoveUp()
        {
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickUp)) return true;
            }
            else
            {
                if (keyState.IsKeyDown (Keys.Up)) return true;
            }
            return false;
        }


        public bool btMoveDown()
        {
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickDown)) return true;
            }
            else
            {
                if (keyState.IsKeyDown (Keys.Down)) return true;
            }
            return false;
        }


        /// <summary>
        /// Edge test on A, or on Space when no pad is connected. Unlike the menu properties, the
        /// key is never consulted while a pad is present.
        /// </summary>
        public bool btPressedButtonA()
        {
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.A) &&
                    padState.IsButtonDown(Buttons.A)) return true;
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.Space) &&
                    keyState.IsKeyDown(Keys.Space)) return true;
            }
            return false;
        }


        public bool btPressedButtonB()
        {
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.B) &&
                    padState.IsButtonDown(Buttons.B)) return true;
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.B) &&
                    keyState.IsKeyDown(Keys.B)) return true;
            }
            return false;
        }


        public bool btPressedButtonX()
        {
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.X) &&
                    padState.IsButtonDown(Buttons.X)) return true;
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.X) &&
                    keyState.IsKeyDown(Keys.X)) return true;
            }
            return false;
        }


        public bool btPressedButtonY()
        {
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.Y) &&
                    padState.IsButtonDown(Buttons.Y)) return true;
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.Y) &&
                    keyState.IsKeyDown(Keys.Y)) return true;
            }
            return false;
        }


        /// <summary>
        /// Always false while the pad is disconnected, whatever the snapshots hold.
        /// </summary>
        public bool IsNewPadButtonPress(Buttons button)
        {
            if (padState.IsConnected &&
                 padStateOld.IsButtonUp(button) &&
                 padState.IsButtonDown(button)) return true;
            return false;
        }


        /// <summary>
        /// Has no device check, so keys work alongside a connected pad.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            if (keyState.IsKeyDown(key) &&
                 keyStateOld.IsKeyUp(key)) return true;
            return false;
        }


        /// <summary>
        /// A motor given zero or a negative strength keeps its running vibration, so one motor can
        /// be retriggered alone. The fade rate is strength divided by duration: 0.8 over 400 ms
        /// gives 0.002 per ms, reaching zero as the time runs out. The values are sent at once, and
        /// the player index is stored for later updates.
        /// </summary>
        public static void SetVibration(float lowFreqMotor, float highFreqMotor, long vibrateMilliSec, bool slowDown)
        {
            if (lowFreqMotor > 0.0f)
            {
                vibrateLowFreqMotor = lowFreqMotor;
                vibrateMilliSecTimeLow = vibrateMilliSec;
                vibrateMilliSecDecreaseLow = lowFreqMotor / vibrateMilliSec;
                vibrateDecreaseLow = slowDown;
            }
            if (highFreqMotor > 0.0f)
            {
                vibrateHighFreqMotor = highFreqMotor;
                vibrateMilliSecTimeHigh = vibrateMilliSec;
                vibrateMilliSecDecreaseHigh = highFreqMotor / vibrateMilliSec;
                vibrateDecreaseHigh = slowDown;
            }

            vibratePlayerIx = SvPlayerStatus.GetCurrentPlayerIndex();
            GamePad.SetVibration(vibratePlayerIx, vibrateLowFreqMotor, vibrateHighFreqMotor);
        }


        public static void UpdateVibration(GameTime gameTime)
        {
            // ElapsedGameTime.Milliseconds is the millisecond component of the TimeSpan, so each
            // frame counts in whole milliseconds.
            if (vibrateMilliSecTimeLow > 0)
            {
                // The motor stops once its time is used up.
                vibrateMilliSecTimeLow -= gameTime.ElapsedGameTime.Milliseconds;
                if (vibrateMilliSecTimeLow <= 0)
                {
                    vibrateLowFreqMotor = 0.0f;
                    vibrateMilliSecTimeLow = 0;
                    vibrateDecreaseLow = false;
                }
                // The fade runs after the time check. A frame that uses up the time has already
                // cleared the flag, so that frame does no further fade step.
                if (vibrateDecreaseLow == true)
                {
                    vibrateLowFreqMotor -= (gameTime.ElapsedGameTime.Milliseconds * vibrateMilliSecDecreaseLow);
                    if (vibrateLowFreqMotor < 0.0f)
                    {
                        vibrateLowFreqMotor = 0.0f;
                        vibrateDecreaseLow = false;
                    }
                }
            }

            if (vibrateMilliSecTimeHigh > 0)
            {
                vibrateMilliSecTimeHigh -= gameTime.ElapsedGameTime.Milliseconds;
                if (vibrateMilliSecTimeHigh <= 0)
                {
                    vibrateHighFreqMotor = 0.0f;
                    vibrateMilliSecTimeHigh = 0;
                    vibrateDecreaseHigh = false;
                }
                if (vibrateDecreaseHigh == true)
                {
                    vibrateHighFreqMotor -= (gameTime.ElapsedGameTime.Milliseconds * vibrateMilliSecDecreaseHigh);
                    if (vibrateHighFreqMotor < 0.0f)
                    {
                        vibrateHighFreqMotor = 0.0f;
                        vibrateDecreaseHigh = false;
                    }
                }
            }

            // update not every run, because vibration changes...
            if (vibrateUpdateTimer > 0)
            {
                vibrateUpdateTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (vibrateUpdateTimer <= 0) vibrateUpdateTimer = 0;
                else return;
            }

            // The pad is written only when a strength differs from what was last sent.
            if (vibrateLowFreqMotor != vibrateLowFreqMotorSet || vibrateHighFreqMotor != vibrateHighFreqMotorSet)
            {
                GamePad.SetVibration(vibratePlayerIx, vibrateLowFreqMotor, vibrateHighFreqMotor);
                vibrateLowFreqMotorSet = vibrateLowFreqMotor;
                vibrateHighFreqMotorSet = vibrateHighFreqMotor;
                vibrateUpdateTimer = 100;
            }
        }


        /// <summary>
        /// Sends 0.1 and then 0 back to back, leaving the motors off. The stored strengths, timers
        /// and *Set fields are untouched, so UpdateVibration sends nothing until a strength changes
        /// through fading or expiry.
        /// </summary>
        public static void PauseVibration()
        {
            GamePad.SetVibration(vibratePlayerIx, 0.1f, 0.1f);
            GamePad.SetVibration(vibratePlayerIx, 0.0f, 0.0f);
        }


        /// <summary>
        /// Zeroes the strengths but leaves the timers counting. The *Set fields still hold the last
        /// values sent, so UpdateVibration sends zero again once the throttle allows.
        /// </summary>
        public static void StopVibration()
        {
            vibrateLowFreqMotor = 0.0f;
            vibrateHighFreqMotor = 0.0f;
            GamePad.SetVibration(vibratePlayerIx, 0.0f, 0.0f);
        }
    }
}
