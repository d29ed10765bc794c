/*
 * Runs the game from its first frame, through the splash, into the menu. It also exits from the
 * menu's exit panel and checks that high scores survive into the next start. The splash waits on a
 * sound that plays in real time, so the test sleeps instead of stepping frames.
 */
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using NorroFen;
using Xunit;

namespace NorroFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsBlackThenFadesIntoTheSplashThenTheMenuWithItsMusic()
        {
            TestGame game = TestGame.Start();
            Assert.IsType<SvScreenEmptyStart>(SvScreenManager.Instance.currentScreen);

            // After two frames the splash is current, and its fade starts at alpha 1, is at 0.5
            // after half a second, and is gone by 1.1 seconds.
            game.Frames(2);
            Assert.IsType<SvScreenSplash>(SvScreenManager.Instance.currentScreen);
            SvFadeAnimation fade = TestGame.Field<SvFadeAnimation>(SvScreenManager.Instance, "fade");
            Assert.Equal(1.0f, fade.Alpha, 1);
            game.Seconds(0.5);
            Assert.Equal(0.5f, fade.Alpha, 1);
            game.Seconds(0.6);
            Assert.Null(TestGame.Field<SvFadeAnimation>(SvScreenManager.Instance, "fade"));

            // The splash lasts as long as its intro sound, which plays in real time.
            Assert.True(NorroFenPlayList.soundBackground.SoundPlaying());
            Thread.Sleep(3000);
            game.Frames(2);
            Assert.IsType<SvScreenMenu>(SvScreenManager.Instance.currentScreen);
            Assert.Equal("menu_bkg", TestGame.Field<SoundEffect>(NorroFenPlayList.soundBackground, "soundEffect").Name);
            Assert.True(NorroFenPlayList.soundBackground.SoundPlaying());
            game.Close();
        }

        [Fact]
        public void ExitConfirmedWithASavesTheHighScoresAndEndsTheGame()
        {
            TestGame game = TestGame.StartAtMenu();
            // Adds a score and waits until the local table shows it.
            SvScores.highScores.AddHighscore(4321, 3);
            game.FramesUntil(() => SvScores.highScores.QueryHighscores(null, "local", null, null, 10).Length == 1);

            game.Press(Buttons.Back);
            Assert.Equal("Exit", TestGame.MenuPanel);
            // A on the exit panel ends the game, and the next start on the same folder reads the
            // saved 4321 back.
            game.Press(Buttons.A);
            Assert.True(game.HasEnded);

            TestGame again = TestGame.Start(game.StorageFolder);
            again.FramesUntil(() => SvScores.highScores.HasLoaded);
            Assert.Equal(4321, SvScores.highScores.QueryHighscores(null, "local", null, null, 10)[0].Score);
            again.Close();
        }
    }
}
