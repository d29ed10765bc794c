/*
 * Plays levels in a running test game and checks movement, eating enemies, shield and burst,
 * pick-ups, damage, pad rumble, level completion, lives, pause and sound. Private state is read
 * with TestGame.Field. Game objects are moved by hand, an enemy or a pick-up onto the player, so
 * that the contact happens on the next frame. Motor values are read from the GamePad type of the
 * assembly aliased as game. Level, score, enemy and power-up state is static and shared across
 * tests.
 */
extern alias game;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NorroFen;
using Xunit;
using Pad = game::Microsoft.Xna.Framework.Input.GamePad;

namespace NorroFen.Tests
{
    public class LevelTests
    {
        static SvPlayer Player(SvScreenLevelX level)
        {
            return TestGame.Field<SvPlayer>(level, "player");
        }

        /// <summary>
        /// Waits for the first enemies to grow to full size, then puts one on the player.
        /// </summary>
        static SvEnemy EnemyOnPlayer(TestGame game, SvScreenLevelX level)
        {
            game.Seconds(4);
            SvEnemy enemy = SvEnemies.enemies[0];
            // Putting the enemy on the player's background position makes the two overlap on the
            // next frame.
            enemy.enemyBkgPos = Player(level).playerBkgPos;
            return enemy;
        }

        static List<SvPowerUp> PowerUps
        {
            // The getter reads the private static list again on every use, so each check sees it
            // as it is at that moment.
            get { return TestGame.Field<List<SvPowerUp>>(typeof(SvPowerUps), "powerups"); }
        }

        /// <summary>
        /// What is left of the level is taken away, so the next frame finds it complete.
        /// </summary>
        static void ClearLevel()
        {
            // Every block counter the level keeps is set to zero, together with both enemy lists.
            SvLevels.levelData.bac1Count = SvLevels.levelData.bac2Count = SvLevels.levelData.bac3Count = SvLevels.levelData.bac4Count = 0;
            SvLevels.levelData.bac5Count = SvLevels.levelData.bac10Count = SvLevels.levelData.bac11Count = SvLevels.levelData.bac20Count = 0;
            SvEnemies.enemies.Clear();
            // Enemies still growing are removed as well, so none can turn up after the level
            // counts as cleared.
            SvEnemies.growings.Clear();
        }

        static void CompleteLevel(TestGame game)
        {
            ClearLevel();
            // Waits just past five seconds, because an A pressed earlier than that leaves the
            // level number unchanged.
            game.Seconds(5.1);
            game.Press(Buttons.A, 2);
        }

        [Fact]
        public void PlayerMovesEatsAnEnemyRaisesTheShieldFiresTheBurstAndPicksUpPowerUps()
        {
            TestGame game = TestGame.StartAtMenu();
            SvScreenLevelX level = game.StartLevel();
            SvPlayer player = Player(level);

            Vector2 start = player.playerBkgPos;
            // Holding the stick right for 30 frames moves the cell more than 20 units along X and
            // not at all along Y.
            game.Hold(0, 30, new Vector2(1, 0));
            Assert.True(player.playerBkgPos.X > start.X + 20);
            Assert.Equal(start.Y, player.playerBkgPos.Y);
            // Let go, the cell comes to rest and back to its idle state.
            game.Frames(60);
            Assert.Equal(Vector2.Zero, TestGame.Field<Vector2>(player, "playerSpeed"));
            Assert.Equal(0, player.playerAnimateState);

            SvEnemy enemy = EnemyOnPlayer(game, level);
            SvScores.playerHealthPoints = SvScores.MAX_HP / 2;
            long score = SvScores.playerScore;
            // Holding A for 10 frames eats the enemy lying on the player, which removes it and
            // raises the score.
            game.Press(Buttons.A, 10);
            Assert.True(enemy.enemyKilled);
            Assert.DoesNotContain(enemy, SvEnemies.enemies);
            Assert.True(SvScores.playerScore > score);

            // The burst takes one from its count, which then reads 2, and puts at least six
            // objects into the power-up list.
            game.Press(Buttons.Y, 1);
            Assert.Equal(2, SvScores.playerAntiparicals);
            Assert.True(PowerUps.Count >= 6);

            // X raises the shield, which leaves 2 shields and a shield time above zero.
            game.Press(Buttons.X, 1);
            Assert.Equal(2, SvScores.playerShields);
            Assert.True(player.playerShieldUp > 0);

            // The first pick-up comes five seconds into the level.
            game.Seconds(6);
            // Types below 4 are pick-ups. As the check below reads them, types 0 and 1 add health,
            // type 2 adds a shield and anything else adds a burst.
            SvPowerUp pickup = PowerUps.Find(powerup => TestGame.Field<int>(powerup, "powerupType") < 4);
            int type = TestGame.Field<int>(pickup, "powerupType");
            long hp = SvScores.playerHealthPoints, shields = SvScores.playerShields, antiparticals = SvScores.playerAntiparicals;
            // Moving the pick-up onto the player means it is collected on the next frame.
            pickup.powerupBkgPos = player.playerBkgPos;
            game.Frames(1);
            Assert.DoesNotContain(pickup, PowerUps);
            Assert.True(type < 2 ? SvScores.playerHealthPoints > hp : type == 2 ? SvScores.playerShields == shields + 1 : SvScores.playerAntiparicals == antiparticals + 1);
            game.Close();
        }

        [Fact]
        public void AnEnemyOnThePlayerDoesDamageAndRumblesThePad()
        {
            TestGame game = TestGame.StartAtMenu();
            SvScreenLevelX level = game.StartLevel();
            SvEnemy enemy = EnemyOnPlayer(game, level);
            long hp = SvScores.playerHealthPoints;
            game.Frames(1);
            // One hit takes that enemy's damage once, whatever follows it in the list.
            Assert.Equal(TestGame.Field<long>(enemy, "enemyDamageMax"), hp - SvScores.playerHealthPoints);
            game.Frames(1);
            // The frame after the hit sets the right motor to about 0.5, and within a second it
            // stops again.
            Assert.Equal(0.5f, Pad.RightMotor, 1);
            game.Seconds(1);
            Assert.Equal(0f, Pad.RightMotor);
            game.Close();
        }

        [Fact]
        public void ShieldAndBurstRumbleThePadUntilTheirTimeRunsOut()
        {
            TestGame game = TestGame.StartAtMenu();
            game.StartLevel();
            // The burst sets the left motor to 0.2, and it is back at zero within a second.
            game.Press(Buttons.Y, 1);
            Assert.Equal(0.2f, Pad.LeftMotor);
            game.Seconds(1);
            Assert.Equal(0f, Pad.LeftMotor);

            // The shield starts the left motor at 0.3 and lowers it over time: between 0.1 and 0.2
            // after 2.5 seconds, and stopped 3 seconds after that.
            game.Press(Buttons.X, 1);
            Assert.Equal(0.3f, Pad.LeftMotor, 2);
            game.Seconds(2.5);
            Assert.InRange(Pad.LeftMotor, 0.1f, 0.2f);
            game.Seconds(3);
            Assert.Equal(0f, Pad.LeftMotor);

            // A time that frames use up exactly ends as well.
            NorroFenInput.SetVibration(0.4f, 0.6f, 480, false);
            game.Seconds(1);
            Assert.Equal(0f, Pad.LeftMotor);
            Assert.Equal(0f, Pad.RightMotor);
            game.Close();
        }

        [Fact]
        public void LevelCompleteWaitsForAThenColoursTheNextLevelGivesALifeEveryFifthAndTheTrialStopsAtFour()
        {
            TestGame game = TestGame.StartAtMenu();
            SvScreenLevelX level = game.StartLevel();

            ClearLevel();
            game.Frames(1);
            Assert.True(SvLevels.showLevelComplete > 0);
            // Four seconds into the message, A is still ignored and the level stays at 1.
            game.Seconds(4);
            game.Press(Buttons.A, 2);
            Assert.Equal(1, SvLevels.levelNumber);
            // At about 5.1 seconds A is accepted, which moves to level 2 and clears the message.
            game.Seconds(1.1);
            game.Press(Buttons.A, 2);
            Assert.Equal(2, SvLevels.levelNumber);
            Assert.Equal(0, SvLevels.showLevelComplete);

            // Level 3 is pink where level 2 was green: the background fades over during the message.
            ClearLevel();
            game.Frames(1);
            // When the message starts, the level texture is still level 2's green, and 4.5 seconds
            // later it has become level 3's pink.
            Assert.Equal(TestGame.Field<Texture2D>(level, "bkgTextureGreen"), TestGame.Field<Texture2D>(level, "bkgTextureLevel"));
            game.Seconds(4.5);
            Assert.Equal(TestGame.Field<Texture2D>(level, "bkgTexturePink"), TestGame.Field<Texture2D>(level, "bkgTextureLevel"));
            game.Seconds(0.6);
            game.Press(Buttons.A, 2);
            Assert.Equal(3, SvLevels.levelNumber);

            // Completing level 3 reaches 4, and in trial mode completing level 4 leaves the number
            // at 4.
            CompleteLevel(game);
            Assert.Equal(4, SvLevels.levelNumber);
            CompleteLevel(game);
            Assert.Equal(4, SvLevels.levelNumber);

            // Outside trial mode, level 5 and then level 6 are reached, with lives at 1 and then
            // 2.
            Guide.IsTrialMode = false;
            game.Frames(1);
            CompleteLevel(game);
            Assert.Equal(5, SvLevels.levelNumber);
            Assert.Equal(1, SvScores.playerLifes);
            CompleteLevel(game);
            Assert.Equal(6, SvLevels.levelNumber);
            Assert.Equal(2, SvScores.playerLifes);
            game.Close();
        }

        [Fact]
        public void ALostLifeRestartsTheLevelAndTheLastEndsTheGameWithTheScoreRecorded()
        {
            TestGame game = TestGame.StartAtMenu();
            SvScreenLevelX level = game.StartLevel();
            // With two lives, the first loss restarts the level and the second ends the game.
            SvScores.playerLifes = 2;
            SvScores.playerScore = 2500;

            EnemyOnPlayer(game, level);
            // At 1 health the enemy's hit is fatal, and two frames let both the hit and its result
            // take effect.
            SvScores.playerHealthPoints = 1;
            game.Frames(2);
            Assert.Equal(1, SvScores.playerLifes);
            Assert.True(SvLevels.restartLevel);
            // After the message, A restarts the same level 1 with full health and without game
            // over.
            game.Seconds(5);
            game.Press(Buttons.A, 2);
            Assert.Equal(1, SvLevels.levelNumber);
            Assert.Equal(SvScores.MAX_HP, SvScores.playerHealthPoints);
            Assert.False(TestGame.Field<bool>(level, "btGameOver"));

            EnemyOnPlayer(game, level);
            SvScores.playerHealthPoints = 1;
            game.Frames(2);
            // The last life ends the game, and the 2500 score is recorded in the local table some
            // frames later.
            Assert.True(TestGame.Field<bool>(level, "btGameOver"));
            game.FramesUntil(() => SvScores.highScores.QueryHighscores(null, "local", null, null, 10).Length == 1);
            Assert.Equal(2500, SvScores.highScores.QueryHighscores(null, "local", null, null, 10)[0].Score);

            // A on the game-over screen keeps the level screen, and only B returns to the menu.
            game.Press(Buttons.A, 2);
            Assert.Same(level, SvScreenManager.Instance.currentScreen);
            game.Press(Buttons.B, 2);
            Assert.IsType<SvScreenMenu>(SvScreenManager.Instance.currentScreen);
            game.Close();
        }

        [Fact]
        public void PauseFreezesTheLevelUntilStartAndBackQuitsWithTheScoreRecorded()
        {
            TestGame game = TestGame.StartAtMenu();
            SvScreenLevelX level = game.StartLevel();
            SvPlayer player = Player(level);
            SvScores.playerScore = 700;

            // Start pauses the level and stops the music, and while paused the held stick does not
            // move the player.
            game.Press(Buttons.Start, 1);
            Assert.True(TestGame.Field<bool>(level, "btGamePaused"));
            Assert.False(NorroFenPlayList.soundBackground.SoundPlaying());
            Vector2 position = player.playerBkgPos;
            game.Hold(0, 30, new Vector2(1, 0));
            Assert.Equal(position, player.playerBkgPos);

            game.Press(Buttons.Start, 1);
            Assert.False(TestGame.Field<bool>(level, "btGamePaused"));
            game.Hold(0, 30, new Vector2(1, 0));
            Assert.NotEqual(position, player.playerBkgPos);

            // Start pauses again, and Back from the pause quits to the menu and records 700 as a
            // local score.
            game.Press(Buttons.Start, 1);
            game.Press(Buttons.Back, 2);
            Assert.IsType<SvScreenMenu>(SvScreenManager.Instance.currentScreen);
            game.FramesUntil(() => SvScores.highScores.QueryHighscores(null, "local", null, null, 10).Length == 1);
            Assert.Equal(700, SvScores.highScores.QueryHighscores(null, "local", null, null, 10)[0].Score);
            game.Close();
        }

        [Fact]
        public void EachScreenHasItsMusicAndActionsTheirSounds()
        {
            TestGame game = TestGame.StartAtMenu();
            // Moving the selection plays the focus effect over the menu music.
            game.Press(Buttons.DPadDown, 1);
            Assert.Contains("menu_focus", PlayingEffects());
            Assert.Equal("menu_bkg", Background());
            game.Frames(40);

            SvScreenLevelX level = game.StartLevel();
            Assert.Equal("game_bkg", Background());
            Assert.True(NorroFenPlayList.soundBackground.SoundPlaying());
            // A plays the attack effect, and Y plays the effect for using a burst.
            game.Press(Buttons.A, 1);
            Assert.Contains("player_attack", PlayingEffects());
            game.Press(Buttons.Y, 1);
            Assert.Contains("powerup_attack_use", PlayingEffects());

            ClearLevel();
            game.Frames(1);
            // Completing the level plays its own effect and stops the background music.
            Assert.Contains("levelcomplete", PlayingEffects());
            Assert.False(NorroFenPlayList.soundBackground.SoundPlaying());
            game.Close();
        }

        static string Background()
        {
            // Returns the asset name of the effect the background player holds, which is compared
            // with names such as menu_bkg.
            return TestGame.Field<SoundEffect>(NorroFenPlayList.soundBackground, "soundEffect").Name;
        }

        static List<string> PlayingEffects()
        {
            // Returns the names of every effect in the static play list at the moment of the call.
            return TestGame.Field<List<NorroFenSound>>(typeof(NorroFenPlayList), "soundPlayList")
                .ConvertAll(sound => TestGame.Field<SoundEffect>(sound, "soundEffect").Name);
        }
    }
}
