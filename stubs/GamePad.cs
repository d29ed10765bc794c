// Stand-in for the Xbox 360 controller, in the place of MonoGame's GamePad for this game. Player
// one's pad is always connected and is read from the keyboard: the arrow keys are the left stick
// and the D-pad, Space is A, B is B, X is X, Y is Y, P is Start and Escape is Back. The other
// pads are not connected. The motor levels last set can be read back.
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        private static GamePadState? givenState;

        public static float LeftMotor { get; private set; }

        public static float RightMotor { get; private set; }

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One) return GamePadState.Default;
            if (givenState.HasValue) return givenState.Value;

            KeyboardState keys = Keyboard.GetState();
            Buttons buttons = 0;
            if (keys.IsKeyDown(Keys.Up)) buttons |= Buttons.DPadUp;
            if (keys.IsKeyDown(Keys.Down)) buttons |= Buttons.DPadDown;
            if (keys.IsKeyDown(Keys.Left)) buttons |= Buttons.DPadLeft;
            if (keys.IsKeyDown(Keys.Right)) buttons |= Buttons.DPadRight;
            if (keys.IsKeyDown(Keys.Space)) buttons |= Buttons.A;
            if (keys.IsKeyDown(Keys.B)) buttons |= Buttons.B;
            if (keys.IsKeyDown(Keys.X)) buttons |= Buttons.X;
            if (keys.IsKeyDown(Keys.Y)) buttons |= Buttons.Y;
            if (keys.IsKeyDown(Keys.P)) buttons |= Buttons.Start;
            if (keys.IsKeyDown(Keys.Escape)) buttons |= Buttons.Back;

            // A full push on two keys is a diagonal, no longer than one as on a real stick.
            Vector2 stick = new Vector2((keys.IsKeyDown(Keys.Right) ? 1 : 0) - (keys.IsKeyDown(Keys.Left) ? 1 : 0),
                                        (keys.IsKeyDown(Keys.Up) ? 1 : 0) - (keys.IsKeyDown(Keys.Down) ? 1 : 0));
            if (stick.Length() > 1) stick.Normalize();

            return new GamePadState(stick, Vector2.Zero, 0, 0, buttons);
        }

        /// <summary>
        /// A test's own call: player one's pad reports this state until it is given null.
        /// </summary>
        public static void SetState(GamePadState? state)
        {
            givenState = state;
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            if (playerIndex != PlayerIndex.One) return false;
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
            return true;
        }
    }
}
