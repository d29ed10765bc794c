/*
 * Drives the main menu of a running test game with pad presses and checks its entries, selection,
 * panels and saved screen-area margin. TestGame.MenuEntries and TestGame.MenuPanel read the
 * current list and panel, and selectedEntry is read with TestGame.Field. Started with no one
 * signed in, the menu shows the seven entries of SignedOutMenu, and signing in or leaving trial
 * mode changes that list. Tests that start a second game on the same storage folder check what the
 * first one saved.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NorroFen;
using Xunit;

namespace NorroFen.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The expected entries, in order, when no profile is signed in.
        /// </summary>
        static readonly string[] SignedOutMenu = { "Start Game", "Sign In", "High Score Local", "Controls", "Screen Area", "Credits", "Exit" };

        [Fact]
        public void ScrollsWithAnAnimationWrapsAroundAndBackOpensTheExitPanel()
        {
            TestGame game = TestGame.StartAtMenu();
            Assert.Equal(SignedOutMenu, TestGame.MenuEntries);
            Assert.Equal(0, TestGame.Field<int>(TestGame.Menu, "selectedEntry"));

            // A one-frame press starts a slide animation, and the selected index only changes once
            // the slide is over, between 10 and 40 frames later.
            game.Hold(Buttons.DPadDown, 1);
            game.Frames(10);
            Assert.NotEqual(0f, TestGame.Field<float>(TestGame.Menu, "animSelected"));
            Assert.Equal(0, TestGame.Field<int>(TestGame.Menu, "selectedEntry"));
            game.Frames(30);
            Assert.Equal(1, TestGame.Field<int>(TestGame.Menu, "selectedEntry"));

            // Two presses up from index 1 wrap past 0 to 6, the last of the seven entries.
            game.Press(Buttons.DPadUp);
            game.Press(Buttons.DPadUp);
            Assert.Equal(6, TestGame.Field<int>(TestGame.Menu, "selectedEntry"));

            // Back opens the exit panel, and B closes it again without ending the game.
            game.Press(Buttons.Back);
            Assert.Equal("Exit", TestGame.MenuPanel);
            game.Press(Buttons.B);
            Assert.Equal("Empty", TestGame.MenuPanel);
            Assert.False(game.HasEnded);
            game.Close();
        }

        [Fact]
        public void SignInShowsTheMenuOfTheProfileSignedIn()
        {
            TestGame game = TestGame.StartAtMenu("Tester:silver");
            game.Select("Sign In");
            Assert.Equal("Tester", SvPlayerStatus.GetSignedInGamerTag());
            Assert.Equal(new[] { "Start Game", "Unlock Full Game", "Highscore Local", "Controls", "Screen Area", "Credits", "Exit" }, TestGame.MenuEntries);

            // On the last entry, a shorter list comes with the full game.
            game.Press(Buttons.DPadUp);
            game.Press(Buttons.DPadUp);
            Assert.Equal(6, TestGame.Field<int>(TestGame.Menu, "selectedEntry"));
            Guide.IsTrialMode = false;
            // With six entries, the selection must have moved from 6 to 5 to stay on Exit.
            game.Frames(2);
            Assert.Equal(6, TestGame.MenuEntries.Count);
            Assert.Equal("Exit", TestGame.MenuEntries[TestGame.Field<int>(TestGame.Menu, "selectedEntry")]);
            game.Close();
        }

        [Fact]
        public void UnlockFullGameOpensAMarketplaceThatNeverSells()
        {
            TestGame game = TestGame.StartAtMenu("Tester:gold");
            game.Select("Sign In");
            game.Select("Unlock Full Game");
            // The marketplace opened from the menu leaves trial mode on, so the list stays
            // unchanged.
            game.Frames(5);
            Assert.True(Guide.IsTrialMode);
            Assert.Contains("Unlock Full Game", TestGame.MenuEntries);
            Assert.DoesNotContain("High Score Top", TestGame.MenuEntries);
            game.Close();
        }

        [Theory]
        [InlineData("Controls", "Instuctions")]
        [InlineData("Credits", "Credits")]
        public void ControlsAndCreditsPagesOpenAndBLeavesThem(string entry, string panel)
        {
            TestGame game = TestGame.StartAtMenu();
            game.Select(entry);
            Assert.Equal(panel, TestGame.MenuPanel);
            game.Frames(5);
            game.Press(Buttons.B);
            Assert.Equal("Empty", TestGame.MenuPanel);
            game.Close();
        }

        [Fact]
        public void ScreenAreaIsAskedForOnTheFirstStartOnlyAndKeepsTheSavedMargin()
        {
            TestGame game = TestGame.Start();
            game.Frames(2);
            // On a first start, Start on the splash opens the screen-area panel with a margin of
            // 128.
            game.Press(Buttons.Start, 2);
            Assert.Equal("TitleSafeArea", TestGame.MenuPanel);
            Assert.Equal(128, SvScreenManager.Instance.titleSafeArea.X);

            // Twenty frames of stick down lower the margin by 20, from 128 to 108, and the width
            // follows: 1280 − 2 × 108 = 1064.
            game.Hold(0, 20, new Vector2(0, 1));
            Assert.Equal(108, SvScreenManager.Instance.titleSafeArea.X);
            Assert.Equal(1064, SvScreenManager.Instance.titleSafeArea.Width);
            // Thirty frames up stop at 128 rather than 138, the top of the range.
            game.Hold(0, 30, new Vector2(0, -1));
            Assert.Equal(128, SvScreenManager.Instance.titleSafeArea.X);
            game.Hold(0, 20, new Vector2(0, 1));
            // A keeps the margin and closes the panel.
            game.Press(Buttons.A);
            Assert.Equal("Empty", TestGame.MenuPanel);
            game.Close();

            TestGame again = TestGame.Start(game.StorageFolder);
            again.Frames(2);
            again.Press(Buttons.Start, 2);
            // On a later start the panel is skipped, and the saved 108 gives a scale of 1064 /
            // 1280, about 0.83.
            Assert.Equal("Empty", TestGame.MenuPanel);
            Assert.Equal(108, SvScreenManager.Instance.titleSafeArea.X);
            Assert.Equal(0.83f, SvScreenManager.Instance.titleSafeAreaScale, 2);
            again.Close();
        }

        [Fact]
        public void AStoredMarginOutsideTheScreenAreaRangeAsksAgain()
        {
            string folder = Directory.CreateTempSubdirectory("norrofen").FullName;
            Directory.CreateDirectory(Path.Combine(folder, "TestGame"));
            // Stores 500 as four bytes in the margin file, which is outside the range, so the
            // panel opens again at 128.
            File.WriteAllBytes(Path.Combine(folder, "TestGame", "TitleSafeArea4"), System.BitConverter.GetBytes(500));

            TestGame game = TestGame.Start(folder);
            game.Frames(2);
            game.Press(Buttons.Start, 2);
            Assert.Equal("TitleSafeArea", TestGame.MenuPanel);
            Assert.Equal(128, SvScreenManager.Instance.titleSafeArea.X);
            game.Close();
        }
    }
}
