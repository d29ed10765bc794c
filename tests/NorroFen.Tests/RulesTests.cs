/*
 * Checks game rules that can be called directly: hit tests and directions on a field that wraps at
 * its edges, the level table, and the scoring of power-ups, health and damage. The geometry calls
 * read the static play rectangles, so the field is first set to 2560 square with a half of 1280.
 */
using Microsoft.Xna.Framework;
using NorroFen;
using Xunit;

namespace NorroFen.Tests
{
    public class RulesTests
    {
        [Fact]
        public void HitsAndDirectionsTakeTheShortWayAcrossTheWrappingField()
        {
            NorroFenScreen.playRect = new Rectangle(0, 0, 2560, 2560);
            NorroFenScreen.playRectHalf = new Rectangle(0, 0, 1280, 1280);

            // 2550 and 10 are 20 apart across the edge, within the 40 of both radii, so they hit.
            Assert.True(NorroFenScreen.circlesHitBox(2550, 100, 20, 10, 100, 20));
            Assert.True(NorroFenScreen.circlesHitBox(100, 2550, 20, 100, 10, 20));
            // 1000 apart is less than the half of 1280, so the direct distance counts, and it is
            // far more than 40.
            Assert.False(NorroFenScreen.circlesHitBox(1000, 100, 20, 2000, 100, 20));
            // Exactly 40 apart with radii of 20 and 20 counts as no hit, so only overlapping
            // circles hit.
            Assert.False(NorroFenScreen.circlesHitBox(0, 0, 20, 40, 0, 20));

            // 2550 against 10 gives −1 while 500 against 10 gives 1: the sign flips when the short
            // way crosses the edge.
            Assert.Equal(-1, NorroFenScreen.CompareXPosLeftRight(2550, 10));
            Assert.Equal(1, NorroFenScreen.CompareXPosLeftRight(500, 10));
            Assert.Equal(1, NorroFenScreen.CompareYPosUpDown(10, 2550));
            // Equal positions give 0.
            Assert.Equal(0, NorroFenScreen.CompareYPosUpDown(7f, 7f));
        }

        [Fact]
        public void LevelsPastTheTableRepeatTheLastAndARestartKeepsTheLevelWithFullHealth()
        {
            // Level 15 is past the table, so its data is level 12's, with red as the next colour.
            SvLevels.InitLevel(15);
            Assert.Equal(12, SvLevels.levelData.levelNumber);
            Assert.Equal(BKGCOLOR.BkgRed, SvLevels.GetNextLevelColor());

            SvLevels.InitLevel(2);
            Assert.Equal(BKGCOLOR.BkgPink, SvLevels.GetNextLevelColor());
            SvScores.playerHealthPoints = 10;
            SvLevels.restartLevel = true;
            // A restart keeps level 2, refills health from 10 to the maximum and clears the flag.
            SvLevels.StartNextLevel();
            Assert.Equal(2, SvLevels.levelNumber);
            Assert.Equal(SvScores.MAX_HP, SvScores.playerHealthPoints);
            Assert.False(SvLevels.restartLevel);
            Assert.Equal(30, SvLevels.EnemiesLeft(false));
            Assert.Equal(31, SvLevels.EnemiesLeft(true));
        }

        [Fact]
        public void PowerUpsPastSixTurnIntoHealthAndHealthStaysBetweenZeroAndTheMaximum()
        {
            TestGame game = TestGame.StartAtMenu();
            game.StartLevel();
            SvScores.playerShields = 6;
            SvScores.playerHealthPoints = 1000;
            // Type 3 with six shields leaves them at six and adds 200 health, from 1000 to 1200.
            SvScores.AddPowerUp(Vector2.Zero, 3);
            Assert.Equal(6, SvScores.playerShields);
            Assert.Equal(1200, SvScores.playerHealthPoints);
            SvScores.AddPowerUp(Vector2.Zero, 4);
            Assert.Equal(4, SvScores.playerAntiparicals);
            // Type 1 adds 1000 health, from 1200 to 2200.
            SvScores.AddPowerUp(Vector2.Zero, 1);
            Assert.Equal(2200, SvScores.playerHealthPoints);

            // Health never goes past the maximum.
            SvScores.AddHealthPoints(SvScores.MAX_HP);
            Assert.Equal(SvScores.MAX_HP, SvScores.playerHealthPoints);
            // AddDamage returns true only when health runs out. Five more after MAX_HP − 1 would
            // take it below zero, but it stops at 0.
            Assert.False(SvScores.AddDamage(SvScores.MAX_HP - 1));
            Assert.True(SvScores.AddDamage(5));
            Assert.Equal(0, SvScores.playerHealthPoints);

            // 85 points adds 85 to the score and puts three entries in the on-screen score list.
            SvScores.AddScore(Vector2.Zero, 85);
            Assert.Equal(85, SvScores.playerScore);
            Assert.Equal(3, TestGame.Field<System.Collections.IList>(typeof(SvScores), "scoreOnScreenList").Count);
            game.Close();
        }
    }
}
