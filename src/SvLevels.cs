/*
 * Holds the current level's state in static fields. InitLevel picks the level from a 12-entry
 * table and resets the per-level flags and enemy damage and score values. StartNextLevel advances
 * or repeats the level, while GetNextLevelColor and EnemiesLeft read from the table and the chosen
 * entry. Level numbers are 1-based, and any number past the table reuses the last entry.
 */
using System;

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
namespace NorroFen 
	{
    public class SvLevels
    {
        /// <summary>
        /// 1-based. It can rise past the table length, in which case the last entry is used.
        /// </summary>
        public static long levelNumber = 0;
        public static BKGCOLOR levelColor;
        public static LevelData levelData;
        public static long showLevelComplete = 0;
        public static bool restartLevel = false;
        public static bool extraLife = false;
        public static bool trialMode = false;

        public static long bac1Damage;
        public static int bac1ScoreMin;
        public static int bac1ScoreHigh;
        public static long bac2Damage;
        public static int bac2ScoreMin;
        public static int bac2ScoreHigh;
        public static long bac3Damage;
        public static int bac3ScoreMin;
        public static int bac3ScoreHigh;
        public static long bac4Damage;
        public static int bac4ScoreMin;
        public static int bac4ScoreHigh;
        public static long bac5Damage;
        public static int bac5ScoreMin;
        public static int bac5ScoreHigh;
        public static long bac10Damage;
        public static int bac10ScoreMin;
        public static int bac10ScoreHigh;
        public static long bac11Damage;
        public static int bac11ScoreMin;
        public static int bac11ScoreHigh;
        public static long bac20Damage;
        public static int bac20ScoreMin;
        public static int bac20ScoreHigh;

        /// <summary>
        /// userLevel must be at least 1, since 0 would index the table at -1. A level of 15 keeps
        /// levelNumber at 15 but loads the twelfth entry.
        /// </summary>
        public static void InitLevel(long userLevel)
        {
            levelNumber = userLevel;
            if (levelNumber > level.Count())
            {
                levelData = level[level.Count() - 1];
            }
            else
            {
                levelData = level[levelNumber-1];
            }
            showLevelComplete = 0;
            restartLevel = false;
            extraLife = false;

            // Trial status is read here and then limits how far StartNextLevel advances.
            trialMode = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;

            // Enemy values are reset to the same figures on every call, whichever level is chosen.
            bac1Damage = 30; bac1ScoreMin = 10; bac1ScoreHigh = 40;
            bac2Damage = 30; bac2ScoreMin = 100; bac2ScoreHigh = 150;
            bac3Damage = 50; bac3ScoreMin = 200; bac3ScoreHigh = 300;
            bac4Damage = 50; bac4ScoreMin = 500; bac4ScoreHigh = 600;
            bac5Damage = 10; bac5ScoreMin = 2000; bac5ScoreHigh = 3000;
            bac10Damage = 5; bac10ScoreMin = 200; bac10ScoreHigh = 300;
            bac11Damage = 10; bac11ScoreMin = 400; bac11ScoreHigh = 500;
            // This enemy type gives no score: both values are zero.
            bac20Damage = 1000; bac20ScoreMin = bac20ScoreHigh = 0;
        }
        /// <summary>
        /// Advances one level unless restartLevel is set. In trial mode it advances only while
        /// below 4, so from level 3 it moves to 4, and at level 4 a trial replays level 4. A
        /// restart also refills health to MAX_HP before the flags are cleared.
        /// </summary>
        public static void StartNextLevel()
        {
            if (trialMode == false || levelNumber < 4)
            {
                if (restartLevel == false)
                {
                    levelNumber++;
                }
            }
            if (levelNumber > level.Count() )
            {
                levelData = level[level.Count() - 1];
            }
            else
            {
                levelData = level[levelNumber - 1];
            }
            
            if (restartLevel)
              SvScores.playerHealthPoints = SvScores.MAX_HP;
            showLevelComplete = 0;
            restartLevel = false;
            extraLife = false;
        }
        /// <summary>
        /// Uses the same clamp as InitLevel: at level 12 or later it returns the last entry's
        /// color.
        /// </summary>
        public static BKGCOLOR GetNextLevelColor()
        {
            long nextLevel = levelNumber + 1;
                if (nextLevel > level.Count())
                {
                    return level[level.Count() - 1].levelColor;
                }
                else
                {
                    return level[nextLevel - 1].levelColor;
                }
        }
        /// <summary>
        /// Sums the counts on the current levelData. With includeAll false, only bac1 to bac5 are
        /// counted, leaving out bac10, bac11 and bac20.
        /// </summary>
        public static long EnemiesLeft(bool includeAll)
        {
            if (includeAll)
            {
                return levelData.bac1Count + levelData.bac2Count + levelData.bac3Count + levelData.bac4Count + levelData.bac5Count
                    + levelData.bac10Count + levelData.bac11Count + levelData.bac20Count;
            }
            else
            {
                return levelData.bac1Count + levelData.bac2Count + levelData.bac3Count + levelData.bac4Count + levelData.bac5Count;
            }
        }
        /// <summary>
        /// Indexed by levelNumber - 1; each entry's first argument repeats its level number.
        /// </summary>
        static LevelData[] level = { new LevelData(1, BKGCOLOR.BkgGreen, 0.5f, 20, 10, 0, 0, 0, 0, 0, 0, 5, 5          ,5          , 2, 1),
    new LevelData(2, BKGCOLOR.BkgGreen, 0.5f, 20, 10, 0, 0, 0, 1, 0, 0, 5, 5          ,5          , 2, 1),
    new LevelData(3, BKGCOLOR.BkgPink, 0.1f, 100, 10, 10, 0, 2, 0, 0, 0, 5, 5         , 5          , 5, 5),
    new LevelData(4, BKGCOLOR.BkgPink, 0.5f, 50, 30, 20, 5, 0, 0, 5, 1, 4, 5          , 5          , 5, 5),
    new LevelData(5, BKGCOLOR.BkgBlue, 0.4f, 50, 50, 30, 20, 1, 1, 0, 0, 3, 5         , 5          , 5, 5),
    new LevelData(6, BKGCOLOR.BkgBlue, 0.4f, 50, 30, 20, 35, 10, 0, 0, 2, 2, 5          , 5          , 5, 5),
    new LevelData(7, BKGCOLOR.BkgBlue, 0.1f, 50, 100, 20, 30, 3, 0, 1, 1, 2, 5          , 5          , 6, 5),
    new LevelData(8, BKGCOLOR.BkgBlue, 0.3f, 50, 40, 20, 35, 3, 0, 0, 3, 2, 5          , 5          , 5, 5),
    new LevelData(9, BKGCOLOR.BkgRed, 0.2f, 50, 30, 30, 50, 20, 2, 2, 3, 2, 5            , 5          , 4, 4),
    new LevelData(10, BKGCOLOR.BkgRed, 0.2f, 80, 80, 80, 35, 0, 1, 0, 1, 2, 5           , 5          , 3, 3),
            new LevelData(11, BKGCOLOR.BkgRed, 0.2f, 100, 100, 100, 100, 0, 2, 2, 2, 3,5          , 5          , 2, 1), 
                new LevelData(12, BKGCOLOR.BkgRed, 0.1f, 100, 100, 100, 100, 5, 2, 2, 2, 3,5          , 5          , 2, 1) };
        /// <summary>
        /// Public and static, so every level reads the same 16 values.
        /// </summary>
        static public int[] bac20Positions = { -300, -20, -150, -150, -20, -200, 170, -180, 190, 10, 180, 150, 30, 270, -140, 250 };
        };
        }
