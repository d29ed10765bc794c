using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    /// <summary>
    /// Runs one screen at a time. A screen added is queued and replaces the current one at the
    /// next Update; a fade given with it is drawn over the new screen until it ends.
    /// </summary>
    public class SvScreenManager
    {
        public static SvScreenManager Instance;

        public Game gameInstance;
        public Rectangle screenSize;
        public SvScreenBase currentScreen;

        /// <summary>
        /// X is the side margin; width, height, Y and the scale follow from it in
        /// CalculateTitleSafeAreaHeightFromWidth.
        /// </summary>
        public Rectangle titleSafeArea;
        public float titleSafeAreaScale;

        ContentManager content;
        SvScreenBase nextScreen;
        SvFadeAnimation nextFade;
        SvFadeAnimation fade;

        public SvScreenManager(Game gameInstance, ContentManager content, Rectangle screenSize)
        {
            this.gameInstance = gameInstance;
            this.content = content;
            this.screenSize = screenSize;

            // The largest margin the Screen Area page allows, a tenth of the screen width.
            titleSafeArea.X = screenSize.Width / 10;
            CalculateTitleSafeAreaHeightFromWidth();
        }

        /// <summary>
        /// A screen queued earlier and not yet shown is replaced by this one.
        /// </summary>
        public void AddScreen(SvScreenBase screen, SvFadeAnimation fade)
        {
            nextScreen = screen;
            nextFade = fade;
        }

        /// <summary>
        /// The area keeps the screen's aspect and is centred.
        /// </summary>
        public void CalculateTitleSafeAreaHeightFromWidth()
        {
            titleSafeArea.Width = screenSize.Width - titleSafeArea.X * 2;
            titleSafeArea.Height = titleSafeArea.Width * screenSize.Height / screenSize.Width;
            titleSafeArea.Y = (screenSize.Height - titleSafeArea.Height) / 2;
            titleSafeAreaScale = (float)titleSafeArea.Width / screenSize.Width;
        }

        public void Update(GameTime gameTime, NorroFenInput gameInput)
        {
            if (nextScreen != null)
            {
                if (currentScreen != null)
                {
                    currentScreen.UnLoadContent();
                }
                currentScreen = nextScreen;
                fade = nextFade;
                nextScreen = null;
                nextFade = null;

                currentScreen.Initialize();
                currentScreen.LoadContent(content, screenSize);
            }

            if (currentScreen != null)
            {
                currentScreen.Update(gameTime, gameInput);
            }

            if (fade != null && !fade.Update(gameTime))
            {
                fade = null;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (currentScreen != null)
            {
                currentScreen.Draw(gameTime, spriteBatch);
            }

            if (fade != null)
            {
                fade.Draw(spriteBatch);
            }
        }
    }
}
