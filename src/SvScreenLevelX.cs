/*
 * Runs one play level. LoadContent sizes a square play area twice the screen width, publishes it
 * through NorroFenScreen, loads backgrounds, particles, player, enemies, power-ups and scores
 * against it, and picks the background from SvLevels.levelData. Update works in a fixed order:
 * trial flag, game-over wait, pause toggle, then the level-complete countdown or a shield or
 * antiparticle use, then particles, player, power-ups, enemies and scores, reacting to the
 * enemies' result. Draw tiles the background under the view, cross-fades to the next level's
 * colour, then draws particles, power-ups, enemies, player, scores and any message overlay. Level
 * state lives in the static SvLevels and SvScores.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NorroFen
{
    class SvScreenLevelX : SvScreenBase
    {
        SvEnemies       enemiesHolder   = new SvEnemies();
        SvPowerUps      powerupsHolder  = new SvPowerUps();
        SvPlayer        player          = new SvPlayer();

        Rectangle       playRect;
        Rectangle       screenRect;
        Rectangle       viewRect;

        Texture2D       bkgTexturePink;
        Texture2D       bkgTextureRed;
        Texture2D       bkgTextureGreen;
        Texture2D       bkgTextureBlue;
        Texture2D       bkgTextureLevel;
        Texture2D       bkgTransitionTexture;
        /// <summary>
        /// Length of the background cross-fade in milliseconds; bkgTransition counts down from this
        /// value.
        /// </summary>
        static long     TRANSITION_MILLISEC=   4000;
        /// <summary>
        /// Milliseconds left in the cross-fade; 0 means no cross-fade is running.
        /// </summary>
        long            bkgTransition;
        long            userLevel;
        long            userScore;
        SvBkgParticals  bkgParticalsHolder;
        Boolean         btGameOver;
        Texture2D       bkgGameOverTexture;
        Rectangle       GameOverRect;
        Texture2D       bkgPausedTexture;
        Rectangle       PausedRect;


        public SvScreenLevelX()
        {
            userLevel = 1;
            userScore = 0;
        }


        /// <summary>
        /// Starts at a later level with 20000 points credited for each level skipped, so level 3
        /// starts at 40000.
        /// </summary>
        public SvScreenLevelX(long userLevel)
        {
            this.userLevel = userLevel;
            this.userScore = (userLevel - 1) * 20000;
        }

        public override void LoadContent(ContentManager Content, Rectangle screenSize)
        {
            base.LoadContent(Content, screenSize);


            screenRect  = screenSize;
            viewRect    = screenRect;

            // Both sides use the screen width, so the area is square: a 1280-wide screen gives
            // 2560 × 2560.
            playRect    = new Rectangle(0, 0, screenSize.Width * 2, screenSize.Width * 2);

            NorroFenScreen.playRect       = playRect;
            NorroFenScreen.playRectHalf.Width        = playRect.Width / 2;
            NorroFenScreen.playRectHalf.Height       = playRect.Height / 2;


            // background load
            bkgTexturePink  = content.Load<Texture2D>("Background/Bkg_Pink");
            bkgTextureRed   = content.Load<Texture2D>("Background/Bkg_Red");
            bkgTextureGreen = content.Load<Texture2D>("Background/Bkg_Green");
            bkgTextureBlue  = content.Load<Texture2D>("Background/Bkg_Blue");

            bkgParticalsHolder = new SvBkgParticals();
            // Particles are loaded through a static call; the instance created above is used for
            // Update and Draw.
            SvBkgParticals.LoadContent(content, ref playRect);


            // player load
            player.LoadContent(content, playRect, ref viewRect);

            // enemies load
            enemiesHolder.LoadContent(content, ref playRect);

            // powerups load
            powerupsHolder.LoadContent(content, ref playRect);

            // user score data
            SvScores.LoadContent(content, ref playRect, userLevel, userScore);


            // sound for background
            NorroFenPlayList.PlaySoundBackground("game_bkg");


            // user is in game now
            btGameOver = false;

            // The overlay is half the view width and a quarter of that tall, centred in the view:
            // a 1280 × 720 view gives 640 × 160 at (320, 280).
            bkgGameOverTexture  = content.Load<Texture2D>("Misc/Gameover");

            GameOverRect.Width  = viewRect.Width / 2;
            GameOverRect.Height = GameOverRect.Width / 4;

            GameOverRect.X      = (viewRect.Width - GameOverRect.Width) / 2;
            GameOverRect.Y      = (viewRect.Height - GameOverRect.Height) / 2;

            btGamePaused        = false;

            bkgPausedTexture    = content.Load<Texture2D>("Misc/Paused");

            PausedRect.Width    = viewRect.Width / 2;
            PausedRect.Height   = PausedRect.Width / 4;

            PausedRect.X        = (viewRect.Width - PausedRect.Width) / 2;
            PausedRect.Y        = (viewRect.Height - PausedRect.Height) / 2;

            // The background and particle colour come from the current SvLevels.levelData, which
            // is read here at load time.
            bkgTextureLevel     = GetLevelBkgTexture(SvLevels.levelData.levelColor);
            bkgTransition       = 0;

            SvBkgParticals.SetLevelBkgColor(SvLevels.levelData.levelColor);
        }     

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime, NorroFenInput gameInput)
        {
            // Trial mode is cleared once the guide no longer reports a trial; nothing in this
            // screen sets it again.
            if (SvLevels.trialMode)
            {
                if (!Guide.IsTrialMode)
                {
                    SvLevels.trialMode = false;
                }
            }

            // After game over only B is handled, and it opens the menu; all play updates are
            // skipped.
            if (btGameOver)
            {
                NorroFenInput.StopVibration();

                if (gameInput.btPressedButtonB())
                {
                    NorroFenPlayList.PlaySoundEffektPlayList("button_select");
                    SvScreenManager.Instance.AddScreen(new SvScreenMenu(), null);
                }
                return;
            }

            // The pause button toggles both ways, but SvPlayerStatus.PauseGame() is checked only
            // while running, so it can only pause.
            if (gameInput.btPauseGame || ( !btGamePaused && SvPlayerStatus.PauseGame()))
            { 
                btGamePaused = !btGamePaused;
                    
                NorroFenPlayList.PlaySoundEffektPlayList("button_select");

                if (btGamePaused)
                {
                    NorroFenPlayList.soundBackground.PauseSound();
                    NorroFenInput.PauseVibration();
                }
                else
                {
                    NorroFenPlayList.soundBackground.ResumeSound();
                }
            }

            // While paused, the exit button records game over through SvScores.GameOver and opens
            // the menu; otherwise the frame ends here.
            if (btGamePaused)
            {
                NorroFenInput.StopVibration();

                if (gameInput.btPressedExit)
                {
                    SvScores.GameOver();
                    btGameOver = true;
                    NorroFenPlayList.PlaySoundEffektPlayList("button_select");
                    SvScreenManager.Instance.AddScreen(new SvScreenMenu(), null);
                }
                return;
            }


            // showLevelComplete is a countdown in ticks. It starts at 10 s and stops counting at
            // 1 s, so the last 1 s waits for A. A is only accepted after 5 s, once the value is at
            // or below 5 s.
            if (SvLevels.showLevelComplete > 0)
            {
                if (SvLevels.showLevelComplete > TimeSpan.TicksPerSecond)
                {
                    SvLevels.showLevelComplete -= gameTime.ElapsedGameTime.Ticks;
                }
                if (SvLevels.showLevelComplete <= 5 * TimeSpan.TicksPerSecond && gameInput.btPressedButtonA())
                {
                    SvLevels.showLevelComplete = 0;
                    NorroFenPlayList.PlaySoundEffektPlayList("button_select");

                }
                // At 0 the screen clears enemies and power-ups, restarts the music, starts the
                // level that SvLevels picks and resets the player view. It then returns, so
                // nothing else updates that frame.
                if (SvLevels.showLevelComplete <= 0)
                {
                    enemiesHolder.removeAll();
                    powerupsHolder.removeAll();

                    // sound for background
                    NorroFenPlayList.PlaySoundBackground("game_bkg");

                    SvLevels.StartNextLevel();

                    player.StartLevel(ref viewRect);
                    return;
                }
            } else
            if (gameInput.btPressedButtonX() && SvScores.playerShields > 0 && player.playerAnimateState != 2 && player.playerShieldUp == 0) 
            {
                player.ActivateShield();
                SvScores.playerShields--;

                NorroFenPlayList.PlaySoundEffektPlayList("powerup_shield_use");
                NorroFenInput.SetVibration(0.3f, 0, 5000, true);
            } else
            if (gameInput.btPressedButtonY() && SvScores.playerAntiparicals > 0 && player.playerShieldUp == 0)
            {
                // Antiparticles fire from the player's background position and are refused while a
                // shield is up.
                powerupsHolder.FireAntiparticals(player.playerBkgPos);
                SvScores.playerAntiparicals--;
                NorroFenPlayList.PlaySoundEffektPlayList("powerup_attack_use");
                NorroFenInput.SetVibration(0.2f, 0, 500, false);
            }


            // background animations
            bkgParticalsHolder.Update(gameTime, viewRect);

            // player updates
            player.Update(gameTime, gameInput, ref viewRect);

            // power ups updates
            powerupsHolder.Update(gameTime, ref viewRect, ref player);

            // A result of 1 costs a life and 2 marks the level done; any other value needs no
            // action here.
            switch (enemiesHolder.Update(gameTime, viewRect, player, powerupsHolder))
            {
                case 1: // game over
                    SvScores.playerLifes--;
                    // With no lives left the game ends. Otherwise the 10 s countdown runs with
                    // restartLevel set, which hides the player in Draw and shows the spawn
                    // message.
                    if (SvScores.playerLifes <= 0)
                    {
                        // sound GameOver
                        NorroFenPlayList.PlaySoundEffektPlayList("gameover");
                        SvScores.GameOver();
                        btGameOver = true;
                        NorroFenPlayList.soundBackground.PauseSound();

                        NorroFenInput.StopVibration();
                    }
                    else
                    {
                        NorroFenPlayList.soundBackground.PauseSound();
                        NorroFenPlayList.PlaySoundEffektPlayList("gameover");
                        SvLevels.showLevelComplete = 10 * TimeSpan.TicksPerSecond;
                        SvLevels.restartLevel = true;
                        SvLevels.extraLife = false;
                    }
                    break;
                case 2: // level completed
                    // The result is acted on only while no countdown runs, so a 2 on later frames
                    // does not restart the countdown, the sounds or the bonus.
                    if (SvLevels.showLevelComplete == 0)
                    {
                        // sound levelcomplete
                        NorroFenPlayList.soundBackground.StopSound();
                        NorroFenPlayList.PlaySoundEffektPlayList("levelcomplete");

                        SvLevels.showLevelComplete = 10 * TimeSpan.TicksPerSecond;
                        SvLevels.restartLevel = false;
                        SvLevels.extraLife = false;
                        // Every fifth level grants one life, up to 6: finishing level 10 with 5
                        // lives gives 6, and with 6 lives gives none.
                        if (SvLevels.levelNumber > 0 && SvLevels.levelNumber % 5 == 0 && SvScores.playerLifes < 6)
                        {
                            SvScores.playerLifes++;
                            SvLevels.extraLife = true;
                        }

                        // transition between levels ?
                        if (SvLevels.levelData.levelColor != SvLevels.GetNextLevelColor())
                        {
                            bkgTransitionTexture = GetLevelBkgTexture(SvLevels.GetNextLevelColor());
                            bkgTransition = TRANSITION_MILLISEC;
                        }
                    }
                    break;

            }

            // user scores
            SvScores.Update(gameTime, ref viewRect);

        }


        /// <summary>
        /// Maps play-area coordinates to texture pixels by each axis ratio. The ratio is computed
        /// in float so it is not truncated to 0: with a 1024-wide texture and a 2560-wide play
        /// area, X 1280 becomes 512.
        /// </summary>
        Rectangle AdjustScreenToTexture(Rectangle screen)
        {
            screen.X        = (int)(screen.X      * ((float)bkgTextureLevel.Width  / playRect.Width));
            screen.Width    = (int)(screen.Width  * ((float)bkgTextureLevel.Width  / playRect.Width));
            screen.Y        = (int)(screen.Y      * ((float)bkgTextureLevel.Height / playRect.Height));
            screen.Height   = (int)(screen.Height * ((float)bkgTextureLevel.Height / playRect.Height));

            return screen;
        }
 

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Rectangle   screenRect2;
            Rectangle   textureRect;
            float       alpha = 1.0f;


            spriteBatch.Begin();


            // The view can start left of or above the play origin, and the part outside is filled
            // from the opposite edge so the background wraps. With X = -200 and width 1280, screen
            // 200..1280 shows play 0..1080 and screen 0..200 shows play 2360..2560 of a 2560-wide
            // area.
            if (viewRect.X < 0 && viewRect.Y < 0)
            {
                screenRect2 = new Rectangle(-viewRect.X, -viewRect.Y, viewRect.Width + viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = new Rectangle(0, 0, viewRect.Width + viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);

                screenRect2 = new Rectangle(0, -viewRect.Y, -viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = new Rectangle(playRect.Width + viewRect.X, 0, -viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);

                screenRect2 = new Rectangle(-viewRect.X, 0, viewRect.Width + viewRect.X, -viewRect.Y);
                textureRect = new Rectangle(0, playRect.Height + viewRect.Y, viewRect.Width + viewRect.X, -viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);

                // Corner piece: the top-left gap shows the play area's bottom-right corner.
                screenRect2 = new Rectangle(0, 0, -viewRect.X, -viewRect.Y);
                textureRect = new Rectangle(playRect.Width + viewRect.X, playRect.Height + viewRect.Y, -viewRect.X, -viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);
                
            } else
            if (viewRect.X < 0)
            {
                screenRect2 = new Rectangle(-viewRect.X, 0, viewRect.Width + viewRect.X, viewRect.Height);
                textureRect = new Rectangle(0, viewRect.Y, viewRect.Width + viewRect.X, viewRect.Height);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);

                screenRect2 = new Rectangle(0, 0, -viewRect.X, viewRect.Height);
                textureRect = new Rectangle(playRect.Width + viewRect.X, viewRect.Y, -viewRect.X, viewRect.Height);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);
            } else
            if (viewRect.Y < 0)
            {
                screenRect2 = new Rectangle(0, -viewRect.Y, viewRect.Width, viewRect.Height + viewRect.Y);
                textureRect = new Rectangle(viewRect.X, 0, viewRect.Width, viewRect.Height + viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);

                screenRect2 = new Rectangle(0, 0, viewRect.Width, -viewRect.Y);
                textureRect = new Rectangle(viewRect.X, playRect.Height + viewRect.Y, viewRect.Width, -viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect2, textureRect, Color.White);
            } else
            {
                // The view has no negative offset, so one scaled copy is drawn over the whole
                // screen rectangle.
                textureRect = viewRect;

                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTextureLevel, screenRect, textureRect, Color.White);
            }


            // The cross-fade is timed here in Draw, using ElapsedGameTime.Milliseconds on each
            // call, and is clamped at 0.
            if (bkgTransition > 0)
            {
                bkgTransition -= gameTime.ElapsedGameTime.Milliseconds;
                if (bkgTransition < 0) bkgTransition = 0;

                // Alpha rises from 0 to 1 as time runs out: 1000 ms left of 4000 gives 0.75.
                alpha -= (float)bkgTransition / TRANSITION_MILLISEC;

                DrawLevelTransition(gameTime, spriteBatch, alpha);

                // When the fade ends, the next texture and particle colour become current, so
                // later frames draw them directly.
                if (bkgTransition == 0)
                {
                    bkgTextureLevel = bkgTransitionTexture;
                    SvBkgParticals.SetLevelBkgColor(SvLevels.GetNextLevelColor());
                }
            }

            // foreground images
            bkgParticalsHolder.Draw(gameTime, spriteBatch, ref viewRect);


            if (bkgTransition > 0)
            {
                bkgParticalsHolder.DrawLevelTransition(gameTime, spriteBatch, ref viewRect, alpha, SvLevels.GetNextLevelColor());
            }

            // powerups draw
            powerupsHolder.Draw(gameTime, spriteBatch, ref viewRect);

            // enemies draw
            enemiesHolder.Draw(gameTime, spriteBatch, ref viewRect);

            // player pics
            if (!SvLevels.restartLevel) {
                // The player is hidden while restartLevel is set, which is during the countdown
                // after losing a life.
                player.Draw(gameTime, spriteBatch, ref viewRect);
            }

            // writes the user score(s) and lifes and levels
            SvScores.Draw(gameTime, spriteBatch, ref viewRect, enemiesHolder.enemiesLevelLeft());


            // The message shows during any countdown unless paused; the restart text takes
            // priority over the trial and bonus texts.
            if (SvLevels.showLevelComplete > 0 && !btGamePaused)
            {
                String  completeLevel;

                if (SvLevels.restartLevel)
                {
                    completeLevel = "Killed Spawn at Level " + SvLevels.levelNumber;
                } else
                if (SvLevels.trialMode && SvLevels.levelNumber == 4)
                {
                    completeLevel = "Level Completed (Trial max Level 4)";
                } else
                if (SvLevels.extraLife)
                {
                    completeLevel = "Level " + SvLevels.levelNumber + " Completed (Bonus Life)";
                } else
                {
                    completeLevel = "Level " + SvLevels.levelNumber + " Completed";
                }

                Vector2 stringSize = menuFont.MeasureString(completeLevel);
                float scale = 1.0f;
                // The text is centred horizontally, with its bottom on the view's vertical centre.
                spriteBatch.DrawString(menuFont, completeLevel, 
                    new Vector2(
                        viewRect.Width / 2 - stringSize.X * scale / 2,
                        viewRect.Height / 2 - stringSize.Y * scale),
                    Color.DarkGreen, 0, Vector2.Zero, scale,
                    SpriteEffects.None, 0.0f);

                // The prompt appears at the same 5 s threshold at which Update starts to accept A;
                // "¤10" draws the glyph at half the safe-area scale.
                if (SvLevels.showLevelComplete <= 5 * TimeSpan.TicksPerSecond)
                {
                    DrawGameHelpText(spriteBatch, "Start Next Level ¤10" + SvScreenBase.ct_A, Color.CornflowerBlue, 500, 300);
                }
            }

            // The game-over overlay takes priority over the pause overlay, because quitting from
            // pause also sets btGameOver.
            if (btGameOver)
            {
                spriteBatch.Draw(bkgGameOverTexture, GameOverRect, Color.White);
                DrawGameHelpText(spriteBatch, "Continue ¤10" + SvScreenBase.ct_B, Color.CornflowerBlue, 500, 250);
            } else
            if (btGamePaused)
            {
                spriteBatch.Draw(bkgPausedTexture, PausedRect, Color.White);
                DrawGameHelpText(spriteBatch, "Quit Game ¤10" + SvScreenBase.ct_BACK+"   Continue Game ¤10" + SvScreenBase.ct_START, Color.CornflowerBlue, 400, 250);
            }

            base.Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }


        /// <summary>
        /// Any colour not listed falls back to pink.
        /// </summary>
        public Texture2D GetLevelBkgTexture(BKGCOLOR bkgLevelColor)
        {
            switch (bkgLevelColor)
            {
                case BKGCOLOR.BkgPink:
                    return bkgTexturePink;
                case BKGCOLOR.BkgRed:
                    return bkgTextureRed;
                case BKGCOLOR.BkgGreen:
                    return bkgTextureGreen;
                case BKGCOLOR.BkgBlue:
                    return bkgTextureBlue;
                default:
                    return bkgTexturePink;
            }
        }


        /// <summary>
        /// Uses the same wrapping tiles as the background in Draw, but draws the next level's
        /// texture with every colour channel scaled by alpha, so it fades in over the current one.
        /// </summary>
        public void DrawLevelTransition(GameTime gameTime, SpriteBatch spriteBatch, float alpha)
        {
            Rectangle   screenRect2;
            Rectangle   textureRect;

            if (viewRect.X < 0 && viewRect.Y < 0)
            {
                screenRect2 = new Rectangle(-viewRect.X, -viewRect.Y, viewRect.Width + viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = new Rectangle(0, 0, viewRect.Width + viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);

                screenRect2 = new Rectangle(0, -viewRect.Y, -viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = new Rectangle(playRect.Width + viewRect.X, 0, -viewRect.X, viewRect.Height + viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);

                screenRect2 = new Rectangle(-viewRect.X, 0, viewRect.Width + viewRect.X, -viewRect.Y);
                textureRect = new Rectangle(0, playRect.Height + viewRect.Y, viewRect.Width + viewRect.X, -viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);

                screenRect2 = new Rectangle(0, 0, -viewRect.X, -viewRect.Y);
                textureRect = new Rectangle(playRect.Width + viewRect.X, playRect.Height + viewRect.Y, -viewRect.X, -viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);
                
            } else
            if (viewRect.X < 0)
            {
                screenRect2 = new Rectangle(-viewRect.X, 0, viewRect.Width + viewRect.X, viewRect.Height);
                textureRect = new Rectangle(0, viewRect.Y, viewRect.Width + viewRect.X, viewRect.Height);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);

                screenRect2 = new Rectangle(0, 0, -viewRect.X, viewRect.Height);
                textureRect = new Rectangle(playRect.Width + viewRect.X, viewRect.Y, -viewRect.X, viewRect.Height);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);
            } else
            if (viewRect.Y < 0)
            {
                screenRect2 = new Rectangle(0, -viewRect.Y, viewRect.Width, viewRect.Height + viewRect.Y);
                textureRect = new Rectangle(viewRect.X, 0, viewRect.Width, viewRect.Height + viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);

                screenRect2 = new Rectangle(0, 0, viewRect.Width, -viewRect.Y);
                textureRect = new Rectangle(viewRect.X, playRect.Height + viewRect.Y, viewRect.Width, -viewRect.Y);
                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect2, textureRect, Color.White * alpha);
            } else
            {
                textureRect = viewRect;

                textureRect = AdjustScreenToTexture(textureRect);
                spriteBatch.Draw(bkgTransitionTexture, screenRect, textureRect, Color.White * alpha);
            }
        }

    }

}
