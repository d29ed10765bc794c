/*
 * Owns the live power-ups and particles in a static list shared by every instance. It spawns
 * pickups from the level counts on a timer, fires rings of type-4 particles and forwards enemy hit
 * tests. Each frame it updates, scores, removes and draws each entry. LoadContent must run first:
 * it loads textures through SvPowerUp.LoadContent and empties the list.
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
    public class SvPowerUps
    {
        static Rectangle _playRect;
        static List<SvPowerUp> powerups = new List<SvPowerUp>();


        public void LoadContent(ContentManager content, ref Rectangle playRect)
        {
            _playRect = playRect;

            SvPowerUp.LoadContent(content, ref playRect);

            powerups.Clear();
        }


        public void FireAntiparticals(Vector2 playerPos)
        {
            // random 6 .. 11
            const int maxAntiFire = 6;
            // With 8 particles the step is π/4. The random offset in [0, 1) radians rotates the
            // whole ring, so successive rings do not line up.
            int nrFire = maxAntiFire + SvRandom.random.Next (maxAntiFire);
            double angle = Math.PI * 2 / nrFire;
            double randMod = SvRandom.random.NextDouble ();
            for (int i = 0; i < nrFire; i++)
            {
                powerups.Add (new SvPowerUp (4, randMod + angle * i, playerPos));
            }
        }


        /// <summary>
        /// Returns on the first particle within reach; the particle is not removed here.
        /// </summary>
        public bool HitEnemy(Vector2 enemyBkgPos, int enemyRadius)
        {
            foreach(SvPowerUp powerup in powerups)
            {
                if (powerup.HitEnemy(enemyBkgPos, enemyRadius)) return true;
            }
            return false;
        }


        public void removeAll ()
        {
            powerups.RemoveRange (0, powerups.Count);
        }


        /// <summary>
        /// The spawn timer is consumed even when no counts remain, and then nothing is added.
        /// </summary>
        public void Update(GameTime gameTime, ref Rectangle viewRect, ref SvPlayer player)
        {
            // create new powerups
            if (SvPowerUp.PowerUpNewCheck(gameTime))
            {
                if (SvLevels.levelData.pwrupHp1Count > 0 ||
                    SvLevels.levelData.pwrupHp2Count > 0 ||
                    SvLevels.levelData.pwrupShieldCount > 0 ||
                    SvLevels.levelData.pwrupAttackCount > 0)
                {
                    powerups.Add(new SvPowerUp());
                }
            }

            // animate
            long powerupOver;
            // Removals are collected first, because removing from a List inside its own foreach
            // throws InvalidOperationException.
            List<SvPowerUp> powerupRemoveList = new List<SvPowerUp>();
            foreach (SvPowerUp powerup in powerups)
            {
                powerupOver = powerup.Update(gameTime, viewRect, player);
                // While showLevelComplete is non-zero, the returned codes are ignored, so objects
                // keep moving but stay in the list.
                if (SvLevels.showLevelComplete == 0)    // block during siganl
                {
                    if (powerupOver > 0)
                    {
                        // The positive code, 1 to 4, is passed to scoring together with the
                        // pickup's position.
                        SvScores.AddPowerUp (powerup.powerupBkgPos, powerupOver);
                        powerupRemoveList.Add(powerup);
                    }
                    else if (powerupOver < 0)
                    {
                        powerupRemoveList.Add(powerup);
                    }
                }
            }

            // remove
            foreach (SvPowerUp powerup in powerupRemoveList)
            {
                powerups.Remove(powerup);
            }
        }


        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect)
        {
            foreach (SvPowerUp powerup in powerups)
            {
                powerup.Draw(gameTime, spriteBatch, ref viewRect);
            }
        }
    }
}
