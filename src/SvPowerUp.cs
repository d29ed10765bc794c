/*
 * Represents one floating pickup on the wrapping play field, or, as type 4, a short-lived particle
 * fired from the player. Static members hold the textures and the spawn timer. LoadContent must
 * run before any instance is made, because InitPowerupType reads texture sizes and _playRect. The
 * owner calls Update each frame: it moves, spins and scales the object and returns a code to act
 * on. Draw then renders the object relative to the view, shifting it by a field width or height
 * when it lies across a wrapped edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NorroFen
{
    public class SvPowerUp
    {
        /// <summary>
        /// Position moves by speed × 0.005 × ms, so ANTI_SPEED 100 over a 16 ms frame gives 8
        /// pixels. MAXSPEED 40 yields random speeds in [-20, 20).
        /// </summary>
        const float MOVERESPONSE = 0.005f;  // change from pixel per update to pixel per ms
        const float MAXSPEED     = 40;
        const float ANTI_SPEED   = 100;

        static Rectangle _playRect;

        static Texture2D powerupTextureHp1;
        static Texture2D powerupTextureHp2;
        static public Texture2D powerupTextureShield;
        static public Texture2D powerupTextureAttack;
        static Texture2D antiparticalTexture;

        /// <summary>
        /// Set by LoadContent so that the first PowerUpNewCheck anchors the timer to that call's
        /// time instead of zero.
        /// </summary>
        static bool initGameTime = false;
        static long lastNewPowerUpTime;

        int powerupType = 0;

        Rectangle powerupRect;
        Rectangle powerupHalfRect;
        public Vector2 powerupBkgPos = new Vector2();
        Vector2 powerupSpeed;
        float powerupRotation;
        float powerupRotationAcc;
        float powerupSize;
        float powerupSizeStart;
        float powerupSizeEnd;
        double powerupSizeTime;
        double powerupTimeToLive;


        static public void LoadContent(ContentManager content, ref Rectangle playRect)
        {
            _playRect = playRect;
            powerupTextureHp1 = content.Load<Texture2D>("PowerUps/PowerUpHp01");
            powerupTextureHp2 = content.Load<Texture2D>("PowerUps/PowerUpHp02");
            powerupTextureShield = content.Load<Texture2D>("PowerUps/PowerUpShield");
            powerupTextureAttack = content.Load<Texture2D>("PowerUps/PowerUpAttack");
            antiparticalTexture = content.Load<Texture2D>("PowerUps/attack");
            initGameTime = true;
        }


        /// <summary>
        /// Returns true at most once per spawn interval; pwrupSpeed is the interval in seconds.
        /// LoadContent must run first so the timer is reset.
        /// </summary>
        static public bool PowerUpNewCheck(GameTime gameTime)
        {
            // init game time
            if (initGameTime == true)
            {
                lastNewPowerUpTime = gameTime.TotalGameTime.Ticks;
                initGameTime = false;
            }
            // check new power-up
            if (gameTime.TotalGameTime.Ticks - lastNewPowerUpTime > TimeSpan.TicksPerSecond * SvLevels.levelData.pwrupSpeed)
            {
                lastNewPowerUpTime = gameTime.TotalGameTime.Ticks;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Picks uniformly among the types whose level count is still positive, whatever the size
        /// of each count. Counts of 5 Hp1 and 1 shield give 50% each. The chosen count is
        /// decremented in the shared level data. With no positive count nothing is initialised, and
        /// SvPowerUps.Update checks the counts before constructing.
        /// </summary>
        public SvPowerUp()
        {
            IList<int> spawnList = new List<int>();
            if (SvLevels.levelData.pwrupHp1Count > 0)
            {
                spawnList.Add(0);
            }
            if (SvLevels.levelData.pwrupHp2Count > 0)
            {
                spawnList.Add(1);
            }
            if (SvLevels.levelData.pwrupShieldCount > 0)
            {
                spawnList.Add(2);
            }
            if (SvLevels.levelData.pwrupAttackCount > 0)
            {
                spawnList.Add(3);
            }

            if (spawnList.Count > 0)
            {
                int newPowerupType = spawnList[SvRandom.random.Next(spawnList.Count)];
                switch (newPowerupType)
                {
                    case 0: SvLevels.levelData.pwrupHp1Count--; break;
                    case 1: SvLevels.levelData.pwrupHp2Count--; break;
                    case 2: SvLevels.levelData.pwrupShieldCount--; break;
                    case 3: SvLevels.levelData.pwrupAttackCount--; break;
                }

                InitPowerupType(newPowerupType, 0, new Vector2());
            }
        }


        public SvPowerUp(int newPowerupType, double newAngle, Vector2 playerPos)
        {
            InitPowerupType(newPowerupType, newAngle, playerPos);
        }


        /// <summary>
        /// Rotation speed comes from Next(100)/50 - 1, which ranges from -1.0 to 0.98. The start
        /// size of 0.05 makes a pickup grow in. A time to live of 0 means pickups never expire by
        /// time.
        /// </summary>
        private void InitPowerupType(int newPowerupType, double newAngle, Vector2 playerPos)
        {
            powerupSpeed = new Vector2((float)(SvRandom.random.NextDouble() * MAXSPEED) - (MAXSPEED / 2),
                                       (float)(SvRandom.random.NextDouble() * MAXSPEED) - (MAXSPEED / 2));

            powerupRotation = 1.0f;
            powerupRotationAcc = (SvRandom.random.Next(100) / 50.0f) - 1.0f;
            powerupSize = 1.0f;
            powerupSizeStart = 0.05f;
            powerupSizeEnd = 1.0f;
            powerupBkgPos = new Vector2(SvRandom.random.Next(_playRect.Width), SvRandom.random.Next(_playRect.Height));
            powerupTimeToLive = 0;

            powerupType = newPowerupType;
            switch (powerupType)
            {
                case 0: break;
                case 1: break;
                case 2: break;
                case 3: break;
                // Particles fly at a fixed speed along the angle, with sine on X and cosine on Y,
                // so angle 0 points along +Y. They start at the player at full size, and a time to
                // live of 12 in 100 ms units gives 1.2 seconds.
                case 4:
                    {
                        powerupSpeed = new Vector2((float)Math.Sin(newAngle) * ANTI_SPEED,
                                                   (float)Math.Cos(newAngle) * ANTI_SPEED);

                        powerupRotation = 1.0f;
                        powerupRotationAcc = 6;
                        powerupSize = 1.0f;
                        powerupSizeStart = 1.0f;
                        powerupBkgPos = playerPos;
                        powerupTimeToLive = 12;
                        break;
                    }
            }

            Texture2D powerupTexture;
            switch (powerupType)
            {
                case 0: powerupTexture = powerupTextureHp1; break;
                case 1: powerupTexture = powerupTextureHp2; break;
                case 2: powerupTexture = powerupTextureShield; break;
                case 3: powerupTexture = powerupTextureAttack; break;
                case 4: powerupTexture = antiparticalTexture; break;
                default: powerupTexture = powerupTextureHp1; break;
            }
            // The half size later serves as the drawing origin.
            powerupRect = new Rectangle(0, 0, powerupTexture.Width, powerupTexture.Height);
            powerupHalfRect = new Rectangle(0, 0, powerupRect.Width / 2, powerupRect.Height / 2);
        }


        /// <summary>
        /// Only particles hit. A radius of 0 makes this a point test: it hits when the particle
        /// centre lies strictly inside enemyRadius, with wrap.
        /// </summary>
        public bool HitEnemy(Vector2 enemyBkgPos, int enemyRadius)
        {
            if (powerupType != 4) return false;
            if (NorroFenScreen.HitBoxValid(enemyBkgPos, enemyRadius, powerupBkgPos, 0)) return true;
            return false;
        }


        /// <summary>
        /// Returns powerupType + 1 (1 to 4) when a pickup touches the player, -1 when a particle's
        /// life ends, and 0 otherwise.
        /// </summary>
        public long Update(GameTime gameTime, Rectangle viewRect, SvPlayer player)
        {
            // The int cast truncates each frame's step toward zero, so the fraction of a pixel is
            // dropped every frame.
            powerupBkgPos.X += (int)(powerupSpeed.X * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds);
            powerupBkgPos.Y += (int)(powerupSpeed.Y * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds);

            // X warp
            if (powerupBkgPos.X < 0) powerupBkgPos.X += _playRect.Width;
            else if (powerupBkgPos.X >= _playRect.Width) powerupBkgPos.X -= _playRect.Width;
            // Y warp
            if (powerupBkgPos.Y < 0) powerupBkgPos.Y += _playRect.Height;
            else if (powerupBkgPos.Y >= _playRect.Height) powerupBkgPos.Y -= _playRect.Height;

            // animating
            powerupRotation += powerupRotationAcc * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 2000);

            // size
            powerupSizeTime += (gameTime.ElapsedGameTime.TotalMilliseconds / 100);
            // The start factor rises by ms/4000 from 0.05, reaching 1 after 3.8 seconds.
            if (powerupSizeStart < 1.0f)
            {
                powerupSizeStart += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 4000);
                if (powerupSizeStart > 1.0f) powerupSizeStart = 1.0f;
            }
            switch (powerupType)
            {
                // Pickups pulse between 0.7 and 0.9. powerupSizeTime grows by 1 per 100 ms, so one
                // pulse takes about 628 ms. Particles skip this and keep size 1.0.
                case 0: powerupSize = 0.8f + (float)(Math.Cos(powerupSizeTime) / 10); break;
                case 1: powerupSize = 0.8f + (float)(Math.Cos(powerupSizeTime) / 10); break;
                case 2: powerupSize = 0.8f + (float)(Math.Cos(powerupSizeTime) / 10); break;
                case 3: powerupSize = 0.8f + (float)(Math.Cos(powerupSizeTime) / 10); break;
            }
            powerupSize *= powerupSizeStart;
            powerupSize *= powerupSizeEnd;

            // hit player
            if (powerupType != 4)
            {
                // Pickup radius is 10. The player's radius is 30 in animate state 3 and 20
                // otherwise. A touching pickup reports again every frame until the owner removes
                // it.
                if (player.playerAnimateState == 3)
                {
                    if (NorroFenScreen.HitBoxValid(powerupBkgPos, 10, player.playerBkgPos, 30))
                        return powerupType + 1;
                }
                else
                {
                    if (NorroFenScreen.HitBoxValid(powerupBkgPos, 10, player.playerBkgPos, 20))
                        return powerupType + 1;
                }
            }

            // time to live
            if (powerupTimeToLive > 0)
            {
                // Time to live counts in 100 ms units. In its last 0.3 s the end factor shrinks,
                // and -1 is returned once it drops below zero.
                powerupTimeToLive -= (gameTime.ElapsedGameTime.TotalMilliseconds / 100);
                if (powerupTimeToLive < 0) return -1;
                if (powerupTimeToLive < 3)
                {
                    powerupSizeEnd -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 4000);
                    if (powerupSizeEnd < 0) return -1;
                }
            }

            return 0;
        }


        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect)
        {
            Texture2D powerupTexture;
            switch (powerupType)
            {
                case 0: powerupTexture = powerupTextureHp1; break;
                case 1: powerupTexture = powerupTextureHp2; break;
                case 2: powerupTexture = powerupTextureShield; break;
                case 3: powerupTexture = powerupTextureAttack; break;
                case 4: powerupTexture = antiparticalTexture; break;
                default: powerupTexture = powerupTextureHp1; break;
            }

            // The screen position is the world position minus the view origin.
            powerupRect.X = (int)powerupBkgPos.X - viewRect.X;
            powerupRect.Y = (int)powerupBkgPos.Y - viewRect.Y;

            int halfWidth = viewRect.Width / 2;
            int halfHeight = viewRect.Height / 2;
            // Example: field width 2000, view width 800 (half 400), view X 100. A power-up at 1900
            // exceeds 2000 + 100 - 400 = 1700, so it is drawn at 1900 - 100 - 2000 = -200, just
            // left of the screen, where the wrap places it.
            if (viewRect.X < halfWidth && powerupBkgPos.X > _playRect.Width + viewRect.X - halfWidth)    // to left
                powerupRect.X -= _playRect.Width;
            else if (viewRect.X > _playRect.Width - halfWidth * 3 && powerupBkgPos.X < halfWidth)        // to right
                powerupRect.X += _playRect.Width;
            if (viewRect.Y < halfHeight && powerupBkgPos.Y > _playRect.Height + viewRect.Y - halfHeight) // to up
                powerupRect.Y -= _playRect.Height;
            else if (viewRect.Y > _playRect.Height - halfHeight * 3 && powerupBkgPos.Y < halfHeight)     // to down
                powerupRect.Y += _playRect.Height;

            // The rectangle holds whole pixels, so sprites land on them.
            spriteBatch.Draw(powerupTexture, new Vector2(powerupRect.X, powerupRect.Y), null, Color.White, powerupRotation, new Vector2(powerupHalfRect.Width, powerupHalfRect.Height), powerupSize, SpriteEffects.None, 0f);
        }

    }
}
