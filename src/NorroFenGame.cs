/*
 * Drives the game loop: LoadContent creates the screen manager, high scores, play list and input,
 * then queues the first screen. Each Update reads input once, advances vibration, music and high
 * scores, and hands that input to the screen manager. Draw clears to black before the screens
 * draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    /// <summary>
    /// The game: a 1280x720 window whose screens the screen manager runs, starting with the black
    /// start screen. High scores are opened at start and closed on exit.
    /// </summary>
    public class NorroFenGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        NorroFenInput gameInput;

        public NorroFenGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Seeding comes before base.Initialize, which calls LoadContent, so the seed is set
            // before any screen is created.
            SvRandom.InitRamdomSeed();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The screen manager must exist before a screen is queued or Update reaches Instance.
            // It takes the viewport bounds.
            SvScreenManager.Instance = new SvScreenManager(this, Content, GraphicsDevice.Viewport.Bounds);

            SvScores.highScores = new SvHighScores();
            SvScores.highScores.OpenHighScores(this);

            NorroFenPlayList.LoadContent(Content);

            gameInput = new NorroFenInput();

            SvScreenManager.Instance.AddScreen(new SvScreenEmptyStart(), null);
        }

        protected override void Update(GameTime gameTime)
        {
            // Input is read once per frame, before the screen manager updates, so every screen
            // sees the same state.
            gameInput.ReadInputStatus();
            NorroFenInput.UpdateVibration(gameTime);
            NorroFenPlayList.Update(gameTime);
            SvScores.highScores.Update(gameTime);

            SvScreenManager.Instance.Update(gameTime, gameInput);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            SvScreenManager.Instance.Draw(gameTime, spriteBatch);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Ends the storage worker thread, so the process can end.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            SvScores.highScores.CloseHighScores();

            base.OnExiting(sender, args);
        }
    }
}
