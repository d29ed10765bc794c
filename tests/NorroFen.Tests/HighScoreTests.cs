/*
 * Exercises the high-score store through a running test game. Scores are added directly or by
 * ending a level. The test then steps frames until the store's background work shows them, and
 * checks the menu's high-score panels, the saved list file and the per-gametype limits. Tables are
 * read back with QueryHighscores, filtered only by gametype. SvScores.highScores and
 * SvHighScores.MaxHighscoresPerGametype are static and shared between tests, so the test that
 * lowers the limit restores it in a finally block.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NorroFen;
using Xunit;

namespace NorroFen.Tests
{
    public class HighScoreTests
    {
        /// <summary>
        /// Returns up to 100 scores of one gametype, with every other filter left null.
        /// </summary>
        static Highscore[] Table(string gametype)
        {
            return SvScores.highScores.QueryHighscores(null, gametype, null, null, 100);
        }

        [Fact]
        public void HighScoreLocalShowsTheListFifteenRowsAPage()
        {
            TestGame game = TestGame.StartAtMenu();
            for (int i = 1; i <= 20; i++)
            {
                // Adds twenty scores, 100 to 2000 in steps of 100, which is more than one
                // fifteen-row page.
                SvScores.highScores.AddHighscore(i * 100, 1);
            }
            // New scores are not in the table at once, so frames run until all twenty are there.
            game.FramesUntil(() => Table("local").Length == 20);

            game.Select("High Score Local");
            Assert.Equal("HighScores", TestGame.MenuPanel);
            Assert.Equal(20, SvScores.highScores.highscoreDrawArray.Length);
            // The draw array is highest first, so row 0 holds the twentieth score, 20 × 100 =
            // 2000.
            Assert.Equal(2000, SvScores.highScores.highscoreDrawArray[0].Score);
            Assert.Equal("Guest", SvScores.highScores.highscoreDrawArray[0].Gamertag);

            // One step down moves the first shown row from 0 to 15. With 20 rows there is no page
            // after rows 15 to 19, so a second press stays at 15, and one press up goes back to 0.
            game.Press(Buttons.DPadDown);
            Assert.Equal(15, TestGame.Field<int>(TestGame.Menu, "highScoreShowIndex"));
            game.Press(Buttons.DPadDown);
            Assert.Equal(15, TestGame.Field<int>(TestGame.Menu, "highScoreShowIndex"));
            game.Press(Buttons.DPadUp);
            Assert.Equal(0, TestGame.Field<int>(TestGame.Menu, "highScoreShowIndex"));
            game.Close();
        }

        [Fact]
        public void TheFullGameOnLiveGoldShowsHighScoreTopAndThirtyDays()
        {
            TestGame game = TestGame.StartAtMenu("Tester:gold");
            game.Select("Sign In");
            Assert.Contains("Unlock Full Game", TestGame.MenuEntries);
            // Leaving trial mode adds the online tables to the menu, and one frame is enough for
            // the list to be rebuilt.
            Guide.IsTrialMode = false;
            game.Frames(1);
            Assert.Equal(new[] { "Start Game", "High Score Top", "High Score 30 Days", "High Score Local", "Controls", "Screen Area", "Credits", "Exit" }, TestGame.MenuEntries);

            game.StartLevel();
            SvScores.playerScore = 900;
            // Start pauses the level and Back quits it, which records the current 900 as a score.
            game.Press(Buttons.Start, 1);
            game.Press(Buttons.Back, 2);
            // The score reaches the 30-day table only some frames later, so the test polls for it.
            game.FramesUntil(() => Table("date").Length == 1);

            game.Select("High Score Top");
            Assert.Equal("top", SvScores.highScores.highscoreDrawArray[0].Gametype);
            Assert.Equal("Tester", SvScores.highScores.highscoreDrawArray[0].Gamertag);
            game.Press(Buttons.B);
            game.Select("High Score 30 Days");
            Assert.Equal("date", SvScores.highScores.highscoreDrawArray[0].Gametype);
            Assert.Equal(900, SvScores.highScores.highscoreDrawArray[0].Score);
            game.Close();
        }

        [Fact]
        public void ScoresAreLoadedAtStartAfterTheAutosave()
        {
            TestGame game = TestGame.StartAtMenu();
            // The saved list lives in the TestGame folder under the game's storage folder.
            string list = Path.Combine(game.StorageFolder, "TestGame", "HighScoreList");
            SvScores.highScores.AddHighscore(555, 2);
            // The autosave comes three seconds after the new score, in real time.
            game.FramesUntil(() => File.Exists(list) && new FileInfo(list).Length > 21);
            game.Close();

            // A second game on the same folder must finish loading before its local table is read.
            TestGame again = TestGame.Start(game.StorageFolder);
            again.FramesUntil(() => SvScores.highScores.HasLoaded);
            Highscore score = Table("local")[0];
            Assert.Equal(555, score.Score);
            Assert.Equal(2, score.Statistic);
            Assert.Equal("Guest", score.Gamertag);

            // A save that the device refuses is made again once the device takes it.
            File.Delete(list);
            // A folder standing where the file should be makes the save fail.
            Directory.CreateDirectory(list);
            SvScores.highScores.ForceSaveHighScore();
            // The storage thread has tried once when it hands work back to the game's thread.
            System.Collections.IList mainActions = TestGame.Field<System.Collections.IList>(SvScores.highScores, "mainActions");
            for (int i = 0; i < 200 && mainActions.Count == 0; i++) System.Threading.Thread.Sleep(10);
            // The extra pause lets the failed attempt finish before the folder is taken away.
            System.Threading.Thread.Sleep(200);
            Directory.Delete(list);
            // The file can only reappear through the failed save being tried again.
            again.FramesUntil(() => File.Exists(list) && new FileInfo(list).Length > 21);

            // A shorter list leaves nothing of the longer one behind it in the file: 17 bytes is the
            // header of an empty list.
            SvScores.highScores.ClearHighScores();
            SvScores.highScores.ForceSaveHighScore();
            // A length of exactly 17 shows the file was cut down to the new list, not written over
            // in place.
            again.FramesUntil(() => new FileInfo(list).Length == 17);
            again.Close();
        }

        [Fact]
        public void ABetterScoreReplacesThePlayersLowestAndFullTablesKeepTheHighest()
        {
            TestGame game = TestGame.StartAtMenu();
            SvHighScores scores = SvScores.highScores;
            DateTime day = new DateTime(2026, 12, 1);
            try
            {
                // The expected table is 300, 200, 50. The player's 100 gives way to their better
                // 200, and the repeated 200 from the network adds nothing. The second player's 50
                // takes the place of their 0.
                scores.AddHighscore(new Highscore(day, "Ann", 100, "top", 1, ""), false);
                scores.AddHighscore(new Highscore(day.AddHours(1), "Ann", 300, "top", 1, ""), false);
                scores.AddHighscore(new Highscore(day.AddHours(2), "Ann", 200, "top", 1, ""), false);
                scores.AddHighscore(new Highscore(day.AddHours(2), "Ann", 200, "top", 1, ""), true);
                scores.AddHighscore(new Highscore(day.AddHours(3), "Bob", 0, "top", 1, ""), false);
                scores.AddHighscore(new Highscore(day.AddHours(4), "Bob", 50, "top", 1, ""), false);
                game.FramesUntil(() => Table("top").Length == 3);
                Assert.Equal(new long[] { 300, 200, 50 }, Array.ConvertAll(Table("top"), score => score.Score));

                // With room for two per gametype, only the two highest of 500, 400, 300 and 600
                // remain, which are 600 and 500, whatever order they arrived in.
                SvHighScores.MaxHighscoresPerGametype = 2;
                scores.AddHighscore(new Highscore(day, "Ann", 500, "local", 1, ""), false);
                scores.AddHighscore(new Highscore(day, "Bob", 400, "local", 1, ""), false);
                scores.AddHighscore(new Highscore(day, "Cy", 300, "local", 1, ""), false);
                scores.AddHighscore(new Highscore(day, "Dee", 600, "local", 1, ""), false);
                game.FramesUntil(() => Table("local").Length == 2 && Table("local")[0].Score == 600);
                Assert.Equal(new long[] { 600, 500 }, Array.ConvertAll(Table("local"), score => score.Score));
            }
            finally
            {
                // Restores the shared static limit even if an assertion above fails.
                SvHighScores.MaxHighscoresPerGametype = 100;
            }
            game.Close();
        }
    }
}
