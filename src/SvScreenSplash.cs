using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    /// <summary>
    /// The logo over the menu background while the intro sound plays once. When the intro has
    /// ended, or Start is pressed, it hands over to the main menu.
    /// </summary>
    internal class SvScreenSplash : SvScreenBase
    {
        Texture2D bkgTexture;
        Texture2D bactoTexture;

        public override void LoadContent(ContentManager Content, Rectangle screenSize)
        {
            base.LoadContent(Content, screenSize);

            bkgTexture = content.Load<Texture2D>("Background/MenuBackground");
            bactoTexture = content.Load<Texture2D>("Misc/Bacto");

            NorroFenPlayList.PlaySoundBackgroundNotLooped("title_bkg");
        }

        public override void Update(GameTime gameTime, NorroFenInput gameInput)
        {
            if (!NorroFenPlayList.soundBackground.SoundPlaying() || gameInput.btPressedStart)
            {
                NorroFenPlayList.soundBackground.StopSound();
                SvScreenManager.Instance.AddScreen(new SvScreenMenu(), null);
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(bkgTexture, bkgRectangle, Color.White);
            spriteBatch.Draw(bactoTexture, new Vector2((bkgRectangle.Width - bactoTexture.Width) / 2, (bkgRectangle.Height - bactoTexture.Height) / 2), Color.White);
            base.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }
    }
}
