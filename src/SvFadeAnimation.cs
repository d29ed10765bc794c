using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    /// <summary>
    /// A texture, and a text if one is given, drawn over a screen. While AnimState is 2 and Timer
    /// has run out, Alpha moves toward StartValue by FadeSpeed a second; reaching it ends the fade.
    /// </summary>
    public class SvFadeAnimation
    {
        public float StartValue;
        public float ActivateValue;
        public float FadeSpeed;
        public TimeSpan Timer;
        public float Scale;
        public float Alpha;
        public int AnimState;

        Texture2D texture;
        SpriteFont font;
        string text;
        Vector2 position;

        public void LoadContent(ContentManager content, string textureName, string text, Vector2 position)
        {
            texture = content.Load<Texture2D>(textureName);
            if (text.Length > 0)
            {
                font = content.Load<SpriteFont>("Fonts/Font26");
            }
            this.text = text;
            this.position = position;
        }

        /// <summary>
        /// Returns false once the fade has ended.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            if (AnimState != 2) return false;

            if (Timer > TimeSpan.Zero)
            {
                Timer -= gameTime.ElapsedGameTime;
                return true;
            }

            float step = FadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Math.Abs(StartValue - Alpha) <= step)
            {
                Alpha = StartValue;
                AnimState = 0;
                return false;
            }
            Alpha += (StartValue > Alpha) ? step : -step;
            return true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(texture, position, null, Color.White * Alpha, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
            if (font != null)
            {
                spriteBatch.DrawString(font, text, position, Color.White * Alpha);
            }
            spriteBatch.End();
        }
    }
}
