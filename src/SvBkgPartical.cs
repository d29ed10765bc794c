/*
 * Moves one drifting, spinning background sprite across a wrapping play area and draws it relative
 * to a camera rectangle. The constructor picks one of seven texture slots and a random position,
 * velocity and spin. Update advances position and rotation by elapsed time and folds the position
 * back into the play area. Draw and DrawLevelTransition turn the world position into a screen
 * position, shifting by a full play-area width or height when the camera sits near one edge and
 * the particle near the opposite one. The texture array is passed in on every draw call, so
 * whatever texture sits in the chosen slot at that moment is the one drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NorroFen
{
    public class SvBkgPartical
    {
        /// <summary>
        /// Each velocity component is drawn from [-MAXSPEED/2, MAXSPEED/2), that is -3.5 to just
        /// under 3.5. MOVERESPONSE scales it per elapsed millisecond, so a speed of 3.5 over a 16
        /// ms frame moves 0.56 units.
        /// </summary>
        const float MAXSPEED = 7.0f;
        const float MOVERESPONSE = 0.01f;

        Rectangle _playRect;

        int particalIndex;
        Rectangle particalRect;
        Vector2 particalBkgPos;
        Vector2 particalSpeed;
        float particalRotation;
        float particalRotationAcc;
        float particalSize;

        public SvBkgPartical(Texture2D[] particalTextureArray, Rectangle playRect)
        {
            _playRect = playRect;

            // The index 0-6 selects a slot of the shared array, so that slot must already hold a
            // texture here. The rectangle's size is read from that texture once and later serves
            // only as the rotation origin.
            particalIndex = SvRandom.random.Next(7);
            Texture2D particalTexture = particalTextureArray[particalIndex];
            particalRect = new Rectangle(0, 0, particalTexture.Width, particalTexture.Height);

            particalBkgPos = new Vector2(SvRandom.random.Next(_playRect.Width), SvRandom.random.Next(_playRect.Height));
            particalSpeed = new Vector2(((float)(SvRandom.random.NextDouble() * MAXSPEED)) - MAXSPEED / 2, ((float)(SvRandom.random.NextDouble() * MAXSPEED)) - MAXSPEED / 2);
            particalRotation = 1.0f;
            // The spin rate lies between -1 and 0.98. Update adds rate × ms/2000, so a rate of 1
            // turns 0.5 radians per second.
            particalRotationAcc = (SvRandom.random.Next(100) / 50.0f) - 1;
            particalSize = 1.0f;
        }

        public void Update(GameTime gameTime, Rectangle viewRect)
        {
            particalBkgPos.X += particalSpeed.X * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds;
            particalBkgPos.Y += particalSpeed.Y * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds;

            // Wrapping adds or subtracts one width only, so it relies on one frame never moving a
            // particle a full width or more. For example, X = -2 with a width of 2000 becomes
            // 1998.
            if (particalBkgPos.X < 0)
            {
                particalBkgPos.X += _playRect.Width;
            }
            else if (particalBkgPos.X >= _playRect.Width)
            {
                particalBkgPos.X -= _playRect.Width;
            }

            if (particalBkgPos.Y < 0)
            {
                particalBkgPos.Y += _playRect.Height;
            }
            else if (particalBkgPos.Y >= _playRect.Height)
            {
                particalBkgPos.Y -= _playRect.Height;
            }

            particalRotation += particalRotationAcc * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 2000);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect, Texture2D[] particalTextureArray)
        {
            Texture2D particalTexture = particalTextureArray[particalIndex];
            particalRect.X = (int)particalBkgPos.X - viewRect.X;
            particalRect.Y = (int)particalBkgPos.Y - viewRect.Y;

            int xSteps = viewRect.Width / 2;
            int ySteps = viewRect.Height / 2;

            // This is wrap-aware drawing, and xSteps is half the view width. With width 2000, view
            // width 800 and view X 100, a particle at X 1900 is drawn at 1900-100-2000 = -200,
            // left of the view. With view X 1500 (past 2000-1200), a particle at X 100 is drawn at
            // 100-1500+2000 = 600.
            if (viewRect.X < xSteps && particalBkgPos.X > _playRect.Width + viewRect.X - xSteps)
            {
                particalRect.X -= _playRect.Width;
            }
            else if (viewRect.X > _playRect.Width - xSteps * 3 && particalBkgPos.X < xSteps)
            {
                particalRect.X += _playRect.Width;
            }
            if (viewRect.Y < ySteps && particalBkgPos.Y > _playRect.Height + viewRect.Y - ySteps)
            {
                particalRect.Y -= _playRect.Height;
            }
            else if (viewRect.Y > _playRect.Height - ySteps * 3 && particalBkgPos.Y < ySteps)
            {
                particalRect.Y += _playRect.Height;
            }

            // The origin is the texture's centre, so the position marks the sprite's centre and
            // the rotation spins it in place.
            spriteBatch.Draw(particalTexture, new Vector2(particalRect.X, particalRect.Y), null, Color.White, particalRotation,
                new Vector2(particalRect.Width / 2, particalRect.Height / 2), particalSize, SpriteEffects.None, 0);
        }

        public void DrawLevelTransition(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect, Texture2D[] particalTextureArray, float alpha, int baseColorIndex)
        {

            // baseColorIndex picks one seven-slot colour block, so the particle keeps its shape
            // slot but draws in another colour. Multiplying white by alpha fades the sprite in or
            // out.
            int colorIndex = baseColorIndex + particalIndex;
            Texture2D particalTexture = particalTextureArray[colorIndex];
            particalRect.X = (int)particalBkgPos.X - viewRect.X;
            particalRect.Y = (int)particalBkgPos.Y - viewRect.Y;

            int xSteps = viewRect.Width / 2;
            int ySteps = viewRect.Height / 2;

            if (viewRect.X < xSteps && particalBkgPos.X > _playRect.Width + viewRect.X - xSteps)
            {
                particalRect.X -= _playRect.Width;
            }
            else if (viewRect.X > _playRect.Width - xSteps * 3 && particalBkgPos.X < xSteps)
            {
                particalRect.X += _playRect.Width;
            }
            if (viewRect.Y < ySteps && particalBkgPos.Y > _playRect.Height + viewRect.Y - ySteps)
            {
                particalRect.Y -= _playRect.Height;
            }
            else if (viewRect.Y > _playRect.Height - ySteps * 3 && particalBkgPos.Y < ySteps)
            {
                particalRect.Y += _playRect.Height;
            }

            spriteBatch.Draw(particalTexture, new Vector2(particalRect.X, particalRect.Y), null, Color.White * alpha, particalRotation,
                new Vector2(particalRect.Width / 2, particalRect.Height / 2), particalSize, SpriteEffects.None, 0);
        }
    }
}
