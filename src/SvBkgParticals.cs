/*
 * Owns the one shared set of background particles and the textures they draw from. All state is
 * static, so every SvBkgParticals instance updates and draws the same fifty particles. The 35-slot
 * texture array holds an active block in slots 0-6 and four colour blocks of seven: pink 7-13, red
 * 14-20, green 21-27 and blue 28-34. SetLevelBkgColor copies one colour block into the active
 * block. Because particles look up their slot at draw time, a recolour shows on the next Draw
 * without rebuilding them. LoadContent must run before Update or Draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    public class SvBkgParticals
    {
        /// <summary>
        /// Slots 0-6 only point at textures from the colour blocks. They are filled by
        /// SetLevelBkgColor and are not loaded directly.
        /// </summary>
        private static Texture2D[] particalTexture = new Texture2D[35];

        private static List<SvBkgPartical> particalList = new List<SvBkgPartical>();

        private static Rectangle _playRect;

        public static void LoadContent(ContentManager content, ref Rectangle playRect)
        {
            _playRect = playRect;

            particalTexture[7] = content.Load<Texture2D>("Background/partical_1_pink");
            particalTexture[8] = content.Load<Texture2D>("Background/partical_2_pink");
            particalTexture[9] = content.Load<Texture2D>("Background/partical_3_pink");
            particalTexture[10] = content.Load<Texture2D>("Background/partical_4_pink");
            particalTexture[11] = content.Load<Texture2D>("Background/partical_5_pink");
            particalTexture[12] = content.Load<Texture2D>("Background/partical_6_pink");
            particalTexture[13] = content.Load<Texture2D>("Background/partical_7_pink");


            particalTexture[14] = content.Load<Texture2D>("Background/partical_1_red");
            particalTexture[15] = content.Load<Texture2D>("Background/partical_2_red");
            particalTexture[16] = content.Load<Texture2D>("Background/partical_3_red");
            particalTexture[17] = content.Load<Texture2D>("Background/partical_4_red");
            particalTexture[18] = content.Load<Texture2D>("Background/partical_5_red");
            particalTexture[19] = content.Load<Texture2D>("Background/partical_6_red");
            particalTexture[20] = content.Load<Texture2D>("Background/partical_7_red");


            particalTexture[21] = content.Load<Texture2D>("Background/partical_1_green");
            particalTexture[22] = content.Load<Texture2D>("Background/partical_2_green");
            particalTexture[23] = content.Load<Texture2D>("Background/partical_3_green");
            particalTexture[24] = content.Load<Texture2D>("Background/partical_4_green");
            particalTexture[25] = content.Load<Texture2D>("Background/partical_5_green");
            particalTexture[26] = content.Load<Texture2D>("Background/partical_6_green");
            particalTexture[27] = content.Load<Texture2D>("Background/partical_7_green");

            particalTexture[28] = content.Load<Texture2D>("Background/partical_1_blue");
            particalTexture[29] = content.Load<Texture2D>("Background/partical_2_blue");
            particalTexture[30] = content.Load<Texture2D>("Background/partical_3_blue");
            particalTexture[31] = content.Load<Texture2D>("Background/partical_4_blue");
            particalTexture[32] = content.Load<Texture2D>("Background/partical_5_blue");
            particalTexture[33] = content.Load<Texture2D>("Background/partical_6_blue");
            particalTexture[34] = content.Load<Texture2D>("Background/partical_7_blue");

            // This must run before the particles are built. Each particle constructor reads its
            // texture's size from slots 0-6, and those slots stay empty until this copy runs.
            SetLevelBkgColor(BKGCOLOR.BkgPink);

            // Clearing first means a repeated LoadContent replaces the fifty particles instead of
            // adding another fifty.
            particalList.Clear();
            for (int i = 0; i < 50; i++)
            {
                particalList.Add(new SvBkgPartical(particalTexture, _playRect));
            }
        }

        /// <summary>
        /// The viewRect argument is passed through to each particle unchanged.
        /// </summary>
        public void Update(GameTime gameTime, Rectangle viewRect)
        {
            foreach (SvBkgPartical partical in particalList)
            {
                partical.Update(gameTime, viewRect);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect)
        {


            foreach (SvBkgPartical partical in particalList)
            {
                partical.Draw(gameTime, spriteBatch, ref viewRect, particalTexture);
            }
        }

        /// <summary>
        /// Draws the same particles from another colour block without changing the active slots.
        /// This lets a level change fade one colour in over the current one. A colour that matches
        /// no case leaves the base at 0, which draws the active block.
        /// </summary>
        public void DrawLevelTransition(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect, float alpha, BKGCOLOR bkgLevelColor)
        {
            int baseColorIndex = 0;
            switch (bkgLevelColor)
            {
                case BKGCOLOR.BkgPink:
                    baseColorIndex = 7;
                    break;
                case BKGCOLOR.BkgRed:
                    baseColorIndex = 14;
                    break;
                case BKGCOLOR.BkgGreen:
                    baseColorIndex = 21;
                    break;
                case BKGCOLOR.BkgBlue:
                    baseColorIndex = 28;
                    break;



            }
            foreach (SvBkgPartical partical in particalList)
            {
                partical.DrawLevelTransition(gameTime, spriteBatch, ref viewRect, particalTexture, alpha, baseColorIndex);
            }
        }

        /// <summary>
        /// Repoints slots 0-6 at the chosen colour block. For example, BkgGreen gives base 21, so
        /// slot 0 becomes texture 21 and slot 6 becomes texture 27. A colour that matches no case
        /// leaves the base at 0 and copies the active block onto itself, changing nothing.
        /// </summary>
        public static void SetLevelBkgColor(BKGCOLOR bkgLevelColor)
        {
            int baseColorIndex = 0;
            switch (bkgLevelColor)
            {
                case BKGCOLOR.BkgPink:
                    baseColorIndex = 7;
                    break;
                case BKGCOLOR.BkgRed:
                    baseColorIndex = 14;
                    break;
                case BKGCOLOR.BkgGreen:
                    baseColorIndex = 21;
                    break;
                case BKGCOLOR.BkgBlue:
                    baseColorIndex = 28;
                    break;

            }
            particalTexture[0] = particalTexture[baseColorIndex];
            particalTexture[1] = particalTexture[baseColorIndex + 1];
            particalTexture[2] = particalTexture[baseColorIndex + 2];
            particalTexture[3] = particalTexture[baseColorIndex + 3];
            particalTexture[4] = particalTexture[baseColorIndex + 4];
            particalTexture[5] = particalTexture[baseColorIndex + 5];
            particalTexture[6] = particalTexture[baseColorIndex + 6];
        }
    }
}
