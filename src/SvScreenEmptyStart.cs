/*
 * Startup screen that fills the screen with a black texture. On each Update it builds a full-width
 * fade animation and passes it, with a new SvScreenSplash, to SvScreenManager.Instance.AddScreen.
 * LoadContent must run first, because Update loads the fade through the content manager that
 * LoadContent creates and sizes the fade from the stored screen rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NorroFen
{
    internal class SvScreenEmptyStart : SvScreenBase
    {
        Texture2D   bkgTexture;
        Rectangle   rectScreen;

        SvFadeAnimation fade;


        public override void LoadContent(ContentManager Content, Rectangle screenSize)
        {
            base.LoadContent(Content, screenSize);

            bkgTexture = content.Load<Texture2D>("Misc/PixelBlack");

            rectScreen = screenSize;
       }


       public override void UnLoadContent()
        {
                base.UnLoadContent();

        }


        public override void Update(GameTime gameTime, NorroFenInput gameInput)
        {
            fade = new SvFadeAnimation(); 
            fade.LoadContent(content, @"Misc/PixelBlack", "", Vector2.Zero);
            fade.StartValue = 0.0f;
            fade.ActivateValue = 1.0f;
            fade.FadeSpeed = 1.0f;
            fade.Timer = new TimeSpan(0, 0, 0);
            // The pixel texture is scaled to the screen width, for example 1280.
            fade.Scale = rectScreen.Width;
            fade.Alpha = 1.0f;
            fade.AnimState = 2; // Activating Blinking
            
            SvScreenManager.Instance.AddScreen(new SvScreenSplash(), fade);
        }


        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(bkgTexture, rectScreen, Color.White);

			// The base Draw is empty, so nothing else is drawn between Begin and End.
			base.Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }
    }
}
