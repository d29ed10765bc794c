/*
 * Runs the enemy population each frame: spawning, updating, scoring, damage to the player and
 * removal. Enemies live in two static lists shared by all instances: enemies holds types below 10,
 * and growings holds types 10-29. enemyGrows acts as a pending seed that Update turns into one
 * extra growing enemy. Update returns 1 when SvScores.AddDamage returns true, 2 when no enemies
 * remain for the level, and 0 otherwise. LoadContent must run first, since it hands the play area
 * to SvEnemy and empties both lists.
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
    public class SvEnemies
    {
        private static Rectangle _playRect;

        /// <summary>
        /// Holds plain enemies (type below 10). Only this list counts toward enemiesLevelLeft;
        /// growings does not.
        /// </summary>
        public static List<SvEnemy> enemies = new List<SvEnemy>();
        public static List<SvEnemy> growings = new List<SvEnemy>();

        /// <summary>
        /// When this is non-null and SvEnemy.enemyGrowsMax is positive, the next Update inserts one
        /// copy into growings and resets this to null. Each assignment therefore yields at most one
        /// new enemy.
        /// </summary>
        public static SvEnemy enemyGrows;

        public void LoadContent(ContentManager content, ref Rectangle playRect)
        {
            _playRect = playRect;

            SvEnemy.LoadContent(content, ref _playRect);

            enemies.Clear();
            growings.Clear();
            enemyGrows = null;
        }

        /// <summary>
        /// Unlike LoadContent, this leaves enemyGrows as it is.
        /// </summary>
        public void removeAll()
        {
            enemies.RemoveRange(0, enemies.Count);
            growings.RemoveRange(0, growings.Count);
        }

        public long enemiesLevelLeft()
        {
            // Adds the enemies on screen to those SvLevels still holds. A result of 0 ends the
            // level through Update's return value of 2.
            return enemies.Count + SvLevels.EnemiesLeft(false);
        }

        public int Update(GameTime gameTime, Rectangle viewRect, SvPlayer player, SvPowerUps powerups)
        {
            long enemyScore;
            long playerDamage = 0;
            List<SvEnemy> removeEnemies = new List<SvEnemy>();
            bool playerSearch = false;
            bool reportVibration = false;
            // Spawning is skipped while showLevelComplete is non-zero. A type of -1 means no enemy
            // was produced, and a type of 30 or more matches no branch, so that enemy is not kept.
            if (SvLevels.showLevelComplete == 0 && SvEnemy.EnemyNewCheck(gameTime))
            {
                if (SvLevels.EnemiesLeft(true) > 0)
                {
                    SvEnemy enemyNew = new SvEnemy(gameTime);
                    if (enemyNew.enemyType != -1)
                    {
                        if (enemyNew.enemyType < 10)
                        {
                            enemies.Add(enemyNew);
                        }
                        else if (enemyNew.enemyType < 20)
                        {
                            growings.Add(enemyNew);
                        }
                        else if (enemyNew.enemyType < 30)
                        {
                            // Types 20-29 spawn as a group of nine: the new enemy plus eight
                            // copies built with indices 0-7.
                            growings.Add(enemyNew);
                            growings.Add(new SvEnemy(enemyNew, 0));
                            growings.Add(new SvEnemy(enemyNew, 1));
                            growings.Add(new SvEnemy(enemyNew, 2));
                            growings.Add(new SvEnemy(enemyNew, 3));
                            growings.Add(new SvEnemy(enemyNew, 4));
                            growings.Add(new SvEnemy(enemyNew, 5));
                            growings.Add(new SvEnemy(enemyNew, 6));
                            growings.Add(new SvEnemy(enemyNew, 7));
                        }
                    }
                }

                // Raises one search request when fewer than 30 plain enemies exist. The loop below
                // hands it to the first enemy whose enemyPlayerSearch is still 0, so at most one
                // enemy per frame is switched to 1.
                if (!playerSearch && enemies.Count < 30)
                {
                    playerSearch = true;
                }

            }

            // Removals are collected in removeEnemies because removing from a List while a foreach
            // enumerates it throws.
            foreach (SvEnemy enemy in enemies)
            {
                // playerDamage is passed by ref; an enemy that hits sets it, and it is cleared once
                // taken, so each hit counts once.
                enemyScore = enemy.Update(gameTime, viewRect, player, ref playerDamage, enemies.Count());
                if (SvLevels.showLevelComplete == 0)
                {
                    if (enemyScore > 0)
                    {
                        NorroFenPlayList.PlaySoundEffektPlayList("enemykill");
                        SvScores.AddScore(enemy.enemyBkgPos, enemyScore);
                        removeEnemies.Add(enemy);
                        // Only kills reported by Update grant 10 health points. Kills through
                        // power-ups below add score but no health.
                        SvScores.AddHealthPoints(10);
                    }
                    else if (enemy.enemyKilled)
                    {
                        removeEnemies.Add(enemy);
                    }
                    if (playerDamage > 0)
                    {
                        // A true result returns 1 at once. This skips the rest of the frame,
                        // including the removals queued so far.
                        if (SvScores.AddDamage(playerDamage))
                        {
                            return 1;
                        }
                        // Vibration fires at most once per frame, and only for a hit above 9.
                        if (playerDamage > 9 && !reportVibration)
                        {
                            reportVibration = true;
                            NorroFenInput.SetVibration(0, 0.5f, 500, true);
                        }
                        player.PlayerAnimateDamage(playerDamage);
                        playerDamage = 0;
                    }
                    if (enemyScore == 0)
                    {
                        // An enemy already marked killed also reaches this call and can be queued
                        // twice. The second Remove then finds nothing and returns false.
                        enemyScore = enemy.HitPowerUps(powerups);
                        if (enemyScore > 0)
                        {
                            NorroFenPlayList.PlaySoundEffektPlayList("enemykill");

                            SvScores.AddScore(enemy.enemyBkgPos, enemyScore);
                            removeEnemies.Add(enemy);
                        }
                    }
                }
                if (enemy.enemyPlayerSearch == 0)
                {
                    if (playerSearch == true)
                    {
                        enemy.enemyPlayerSearch = 1;
                        playerSearch = false;
                    }
                }
            }
            foreach (SvEnemy enemy in removeEnemies)
            {
                enemies.Remove(enemy);
            }


            long countGrowings = 0;
            foreach (SvEnemy enemy in growings)
            {
                // Growing enemies are passed 0 instead of a list count. removeEnemies still holds
                // this frame's plain-enemy entries, and growings.Remove returns false for those.
                enemyScore = enemy.Update(gameTime, viewRect, player, ref playerDamage, 0);
                if (SvLevels.showLevelComplete == 0)
                {
                    if (enemyScore > 0)
                    {

                        NorroFenPlayList.PlaySoundEffektPlayList("enemykill");
                        SvScores.AddScore(enemy.enemyBkgPos, enemyScore);
                        removeEnemies.Add(enemy);
                        SvScores.AddHealthPoints(10);
                    }
                    else if (enemy.enemyKilled)
                    {
                        removeEnemies.Add(enemy);
                    }
                    if (playerDamage > 0)
                    {
                        if (SvScores.AddDamage(playerDamage))
                        {
                            return 1;
                        }
                        if (playerDamage > 9 && !reportVibration)
                        {
                            reportVibration = true;
                            NorroFenInput.SetVibration(0, 0.5f, 500, true);
                        }
                        player.PlayerAnimateDamage(playerDamage);
                        playerDamage = 0;
                    }
                    if (enemyScore == 0)
                    {
                        enemyScore = enemy.HitPowerUps(powerups);
                        if (enemyScore > 0)
                        {
                            NorroFenPlayList.PlaySoundEffektPlayList("enemykill");

                            SvScores.AddScore(enemy.enemyBkgPos, enemyScore);
                            removeEnemies.Add(enemy);
                        }
                    }
                }
                // For types 10-19 only, a killed reference is replaced by another growings entry
                // of the same type and group. Entries in the current growth group are counted
                // before this frame's removals, so one killed here still counts this frame.
                if (enemy.enemyType < 20)
                {
                    if (enemy.enemyReference != null && enemy.enemyReference.enemyKilled)
                    {
                        enemy.enemyReference = FindReferense(enemy);
                    }

                    if (enemy.enemyGrowsGroupId == SvEnemy.growsGroupId)
                    {
                        countGrowings++;
                    }
                }
            }
            foreach (SvEnemy enemy in removeEnemies)
            {
                growings.Remove(enemy);
            }
            // When no entry belongs to the current group, enemyGrowsMax is reset, so a pending
            // seed below is not inserted.
            if (countGrowings == 0)
            {
                SvEnemy.enemyGrowsMax = 0;
            }

            if (enemyGrows != null && SvEnemy.enemyGrowsMax > 0)
            {
                // The copy is inserted at the front, so it is drawn beneath the rest. Because it
                // is added after both loops, it is first updated next frame. The reference is
                // attached to the seed, not to the copy.
                growings.Insert(0, new SvEnemy(enemyGrows, 0));


                if (enemyGrows.enemyReference == null)
                {
                    enemyGrows.enemyReference = FindReferense(enemyGrows);
                }

                enemyGrows = null;
            }
            if (enemiesLevelLeft() == 0)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Returns the first growings entry that shares type and group id with baseEnemy, other
        /// than baseEnemy itself. It returns null when none exists. Killed state is not checked.
        /// </summary>
        private SvEnemy FindReferense(SvEnemy baseEnemy)
        {
            foreach (SvEnemy Enemy in growings)
            {
                if (Enemy.enemyType == baseEnemy.enemyType && Enemy.enemyGrowsGroupId == baseEnemy.enemyGrowsGroupId && Enemy != baseEnemy)
                {
                    return Enemy;
                }
            }
            return null;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect)
        {
            // Growing enemies are drawn first and plain enemies after them. When the batch keeps
            // submission order, plain enemies therefore appear over growing ones.
            foreach (SvEnemy enemy in growings)
            {
                enemy.Draw(gameTime, spriteBatch, ref viewRect);
            }

            foreach (SvEnemy enemy in enemies)
            {
                enemy.Draw(gameTime, spriteBatch, ref viewRect);
            }
        }
    }
}
