/*
 * Runs the main menu: a scrolling wheel of entries built from the player's sign-in and trial
 * status, plus overlay panels for high scores, controls, credits, screen area, level choice and
 * exit confirmation. Update assigns the current sign-in status to the State property each frame;
 * that setter rebuilds the two parallel entry lists only when something changed. Update then
 * routes input by the open panel. Moving up or down only sets nextEntry and a signed animSelected.
 * Draw advances that animation and copies nextEntry into selectedEntry when it ends, then draws
 * the wheel, the open panel and the help text.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Runtime.InteropServices;


namespace NorroFen
{
    /// <summary>
    /// Menu screen built on SvScreenBase. LoadContent must run before Update or Draw, because both
    /// use the textures, the entry lists and the state it sets up.
    /// </summary>
    class SvScreenMenu : SvScreenBase
    {
        /// <summary>
        /// Panel shown over the wheel. Empty means the wheel itself takes input. Instuctions,
        /// Credits and ShowSession have no input case in Update, so only B closes them.
        /// </summary>
        private enum MainMenuShowExtra
        {
            Empty,
            HighScores,
            Instuctions,
            TitleSafeArea,
            Credits,
            ShowSession,            
            SelectLevel,
            Exit
        }

        /// <summary>
        /// Action behind a menu entry. It is stored in MenuEntriesType at the same index as its
        /// label in MenuEntriesText, and OnSelectEntry switches on it.
        /// </summary>
        private enum MainMenuType
        {
            StartGame,
            UnlockFullGame,
            HighScoreTop,
            HighScoreDate,
            HighScoreLocal,
            SignInLive,
            Instuctions,
            TitleSafeArea,
            Credits,            
            Exit,
            ShowSession,
            SelectLevel
        }


        private Texture2D bkgTexture;
        private Texture2D bactoTexture;
        private Texture2D buttonTexture;
        private Texture2D safeareaTexture;
        /// <summary>
        /// Trial status seen at the last rebuild. The State setter compares it with
        /// Guide.IsTrialMode, so a change in trial status rebuilds the entries even when the
        /// sign-in state is the same.
        /// </summary>
        private bool trialMode;
        /// <summary>
        /// When true, the next State assignment rebuilds the lists even if nothing else changed.
        /// LoadContent sets it so its first assignment always fills the lists.
        /// </summary>
        private bool updateState;
        /// <summary>
        /// True while the screen-area panel was opened by LoadContent because the stored margin was
        /// negative. It adds a notice line to that panel and is cleared when the setting is saved
        /// with A.
        /// </summary>
        private bool showSafeAreFirstTime;

        private Color colorMenu = Color.DarkGreen;
        private Color colorInfoText = Color.CornflowerBlue;
        private Color colorHelpText = new Color(60, 210, 40, 255);


        /// <summary>
        /// Labels of the wheel entries. MenuAdd and MenuClear keep this list and MenuEntriesType
        /// the same length, so one index addresses both.
        /// </summary>
        private IList<string> MenuEntriesText = new List<string>();
        private IList<MainMenuType> MenuEntriesType = new List<MainMenuType>();        
        /// <summary>
        /// Index of the entry drawn at the centre and acted on by select. It only changes when Draw
        /// finishes a scroll animation.
        /// </summary>
        private int selectedEntry;
        /// <summary>
        /// Target index of the running scroll. It wraps at both ends of the list.
        /// </summary>
        private int nextEntry;
        /// <summary>
        /// Scroll progress. 0 means idle, positive runs from 0 to 1 while moving up, and negative
        /// runs from 0 to -1 while moving down. Draw adds it to each entry's line position, which
        /// is what animates the wheel.
        /// </summary>
        private float animSelected;


        private SvPlayerStatus.MainMenuState MenuState;
        private MainMenuShowExtra ShowInfo = MainMenuShowExtra.Empty;
        private string menuHelpText;

        /// <summary>
        /// First high-score row shown. It moves in pages of 15 rows.
        /// </summary>
        private int highScoreShowIndex = 0;
        /// <summary>
        /// Milliseconds fed into the pulse of the selected entry. It is reset to 507 whenever a
        /// scroll ends.
        /// </summary>
        private double timePulateSelectedMenu = 0;
        /// <summary>
        /// Level offered by the level picker. Update keeps it between 1 and 15.
        /// </summary>
        private long userLevel;


        /// <summary>
        /// Loads the textures, starts the menu music, builds the first entry list and applies the
        /// stored screen margin.
        /// </summary>
        public override void LoadContent(ContentManager Content, Rectangle ScreenSize)
        {
            base.LoadContent(Content, ScreenSize);

            bkgTexture = content.Load<Texture2D>("Background/MenuBackground");
            bactoTexture = content.Load<Texture2D>("Misc/Bacto");
            buttonTexture = content.Load<Texture2D>("Background/MenuButton");
            safeareaTexture = content.Load<Texture2D>("Misc/PixelRed");

            NorroFenPlayList.PlaySoundBackground("menu_bkg");

            // Setting updateState first makes the SignedOut assignment rebuild the lists even
            // though MenuState already defaults to that value. The first Update then replaces them
            // with the real sign-in status.
            updateState = true;
            State = SvPlayerStatus.MainMenuState.SignedOut;
            
            selectedEntry = 0;
            timePulateSelectedMenu = 507;

            // Resets to the wheel with the default help text. It must run before the margin check
            // below, which may open the screen-area panel instead.
            OnSelectMainMenu();
            userLevel = 1;

            NorroFenInput.StopVibration();

            // A stored margin below zero is treated as unconfirmed. Its absolute value becomes the
            // margin and the screen-area panel opens at once. For example, a stored -20 gives X =
            // 20.
            SvScreenManager.Instance.titleSafeArea.X = SvScores.highScores.GetTitlesafeArea();
            if (SvScreenManager.Instance.titleSafeArea.X < 0)
            {
                SvScreenManager.Instance.titleSafeArea.X = -SvScreenManager.Instance.titleSafeArea.X;    //For users that never checks screen title safe area setting
                ShowInfo = MainMenuShowExtra.TitleSafeArea;
                menuHelpText = "Back to menu ¤10" + ct_B;
                showSafeAreFirstTime = true;
            }

            // The height is derived from the margin just set, so this call must come after X is
            // final.
            SvScreenManager.Instance.CalculateTitleSafeAreaHeightFromWidth();
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }


        /// <summary>
        /// Assigning a status rebuilds the entry lists only when the status, the trial mode or the
        /// updateState flag calls for it. The lists are then reset for that status, and both
        /// indices are clamped into the new list.
        /// </summary>
        private SvPlayerStatus.MainMenuState State                
        {
            get
            {
                return MenuState;
            }
            set
            {
                // Nothing changes if the status and trial mode match the last rebuild and no
                // rebuild was forced. Update assigns this property every frame, so this check is
                // what keeps that cheap.
                if (MenuState == value &&
                    trialMode == Guide.IsTrialMode &&
                    updateState == false)
                {
                    return;
                }

                updateState = false;
                MenuState = value;
                trialMode = Guide.IsTrialMode;

                if (MenuEntriesText == null)
                {
                    return;
                }

                // Each signed-in state lists different entries. Gold shows the online top and
                // 30-day lists only outside trial mode, and offers the unlock entry in trial mode
                // instead. Signed-out swaps the unlock entry for Sign In.
                switch (MenuState)
                {
                    case SvPlayerStatus.MainMenuState.SignedInLIVEGold:
                        MenuClear();
                        MenuAdd("Start Game", MainMenuType.StartGame);
                        if (trialMode == false)
                        {
                            MenuAdd("High Score Top", MainMenuType.HighScoreTop);
                            MenuAdd("High Score 30 Days", MainMenuType.HighScoreDate);
                        }
                        else
                        {
                            MenuAdd("Unlock Full Game", MainMenuType.UnlockFullGame);
                        }
                        MenuAdd("High Score Local", MainMenuType.HighScoreLocal);
                        MenuAdd("Controls", MainMenuType.Instuctions);
                        MenuAdd("Screen Area", MainMenuType.TitleSafeArea);
                        MenuAdd("Credits", MainMenuType.Credits);
                        MenuAdd("Exit", MainMenuType.Exit);

                        // An extra session-view entry is added only when the signed-in gamertag
                        // equals this exact string.
                        if (SvPlayerStatus.GetSignedInGamerTag() == "Fenrabex")
                        {
                            MenuAdd("Show Network Session", MainMenuType.ShowSession);                                                        
                        }

                        // High scores are shared after every rebuild in the three signed-in
                        // states, but not when signed out.
                        SvScores.highScores.network.ShareSomeHighscores();
                        break;

                    case SvPlayerStatus.MainMenuState.SignedInLIVESilver:
                        MenuClear();
                        MenuAdd("Start Game", MainMenuType.StartGame);
                        if (trialMode == true)
                        {
                            MenuAdd("Unlock Full Game", MainMenuType.UnlockFullGame);
                        }
                        MenuAdd("Highscore Local", MainMenuType.HighScoreLocal);
                        MenuAdd("Controls", MainMenuType.Instuctions);
                        MenuAdd("Screen Area", MainMenuType.TitleSafeArea);
                        MenuAdd("Credits", MainMenuType.Credits);
                        MenuAdd("Exit", MainMenuType.Exit);

                        SvScores.highScores.network.ShareSomeHighscores();
                        break;

                    case SvPlayerStatus.MainMenuState.SignedInLocal:
                        MenuClear();
                        MenuAdd("Start Game", MainMenuType.StartGame);
                        MenuAdd("Highscore Local", MainMenuType.HighScoreLocal);
                        MenuAdd("Controls", MainMenuType.Instuctions);
                        MenuAdd("Screen Area", MainMenuType.TitleSafeArea);
                        MenuAdd("Credits", MainMenuType.Credits);
                        MenuAdd("Exit", MainMenuType.Exit);

                        SvScores.highScores.network.ShareSomeHighscores();
                        break;

                    case SvPlayerStatus.MainMenuState.SignedOut:
                        MenuClear();
                        MenuAdd("Start Game", MainMenuType.StartGame);
                        MenuAdd("Sign In", MainMenuType.SignInLive);
                        MenuAdd("High Score Local", MainMenuType.HighScoreLocal);
                        MenuAdd("Controls", MainMenuType.Instuctions);
                        MenuAdd("Screen Area", MainMenuType.TitleSafeArea);
                        MenuAdd("Credits", MainMenuType.Credits);
                        MenuAdd("Exit", MainMenuType.Exit);

                        break;
                }

                // A shorter list moves a selection past its end onto its last entry.
                if (selectedEntry >= MenuEntriesText.Count) selectedEntry = MenuEntriesText.Count - 1;
                if (nextEntry >= MenuEntriesText.Count) nextEntry = MenuEntriesText.Count - 1;
            }
        }



        public override void Update(GameTime gameTime, NorroFenInput gameInput)
        {
            // Assigned every frame so that sign-in or trial changes made through the Guide rebuild
            // the wheel while the menu is shown.
            State = SvPlayerStatus.GetSignedInStatus();

            switch (ShowInfo)
            {
                case MainMenuShowExtra.Empty:
                    // The animSelected == 0 check ignores new moves until Draw finishes the
                    // current scroll. Cancel is not gated this way.
                    if (gameInput.btMenuUp == true && animSelected == 0)
                    {
                        animSelected = 0.01f;
                        // The index wraps: with 7 entries, moving up from 0 targets 6.
                        nextEntry = selectedEntry - 1;
                        if (nextEntry < 0)
                        {
                            nextEntry = MenuEntriesText.Count - 1;
                        }
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    else if (gameInput.btMenuDown == true && animSelected == 0)
                    {
                        animSelected = -0.01f;
                        // Moving down from the last entry, for example 6 of 7, targets 0.
                        nextEntry = selectedEntry + 1;
                        if (nextEntry >= MenuEntriesText.Count)
                        {
                            nextEntry = 0;
                        }
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    else if (gameInput.btMenuSelect == true && animSelected == 0)
                    {
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_select");
                        // Select is only accepted while idle, so selectedEntry and nextEntry are
                        // equal here.
                        OnSelectEntry(selectedEntry);
                    }
                    else if (gameInput.btMenuCancel == true)
                    {
                        // Cancel does not exit directly. It opens the confirmation panel, where A
                        // calls OnCancel.
                        ShowInfo = MainMenuShowExtra.Exit;
                        menuHelpText = "Back to menu ¤10" + ct_B;
                        SvPlayerStatus.LockPlayerController(true);
                    }
                    break;

                case MainMenuShowExtra.HighScores:
                    // Paging only happens when more than 15 rows exist. With 40 rows, Down moves
                    // the index 0 → 15 → 30 and then stops, because 40 - 30 leaves only 10 rows.
                    // Up clamps back to 0.
                    if (gameInput.btMenuUp == true && SvScores.highScores.highscoreDrawArray.Length > 15)
                    {
                        highScoreShowIndex -= 15;
                        if (highScoreShowIndex < 0)
                        {
                            highScoreShowIndex = 0;
                        }
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    else if (gameInput.btMenuDown == true && SvScores.highScores.highscoreDrawArray.Length - highScoreShowIndex > 15)
                    {
                        highScoreShowIndex += 15;
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    break;

                case MainMenuShowExtra.SelectLevel:
                    if (gameInput.btMenuUp == true && userLevel > 1)
                    {
                        userLevel--;
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    else if (gameInput.btMenuDown == true && userLevel < 15)
                    {
                        userLevel++;
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    else if (gameInput.btPressedButtonA() == true)
                    {
                        // The menu music is stopped before the level screen is pushed. StartGame
                        // does the same.
                        NorroFenPlayList.soundBackground.StopSound();
                        SvScreenManager.Instance.AddScreen(new SvScreenLevelX(userLevel), null);
                    }
                    else if (gameInput.btPressedButtonY() == true)
                    {                        
                        // Y clears the high-score list and saves the now-empty list at once.
                        SvScores.highScores.ClearHighScores();
                        SvScores.highScores.ForceSaveHighScore();
                        NorroFenPlayList.PlaySoundEffektPlayList("menu_focus");
                    }
                    break;

                case MainMenuShowExtra.TitleSafeArea:
                    // Up shrinks the margin, which enlarges the area, down to 0. Down grows the
                    // margin only while the area's width exceeds 80% of the screen width, for
                    // example above 1024 on a 1280-wide screen.
                    if (gameInput.btMoveUp() == true && SvScreenManager.Instance.titleSafeArea.X > 0)
                    {
                        SvScreenManager.Instance.titleSafeArea.X--;
                        SvScreenManager.Instance.CalculateTitleSafeAreaHeightFromWidth();
                    }
                    else if (gameInput.btMoveDown() == true && SvScreenManager.Instance.titleSafeArea.Width > SvScreenManager.Instance.screenSize.Width * 0.8f)
                    {
                        SvScreenManager.Instance.titleSafeArea.X++;
                        SvScreenManager.Instance.CalculateTitleSafeAreaHeightFromWidth();
                    }
                    else if (gameInput.btPressedButtonA() == true)
                    {
                        showSafeAreFirstTime = false;
                        // The saved margin is never negative here, because Up stops at 0. The
                        // check in LoadContent therefore does not reopen this panel after a save.
                        SvScores.highScores.SaveTitleSafeArea(SvScreenManager.Instance.titleSafeArea.X);
                        NorroFenPlayList.PlaySoundEffektPlayList("button_select");
                        OnSelectMainMenu();
                    }
                    break;

                case MainMenuShowExtra.Exit:
                    if (gameInput.btPressedButtonA() == true)
                    {
                        OnCancel();
                    }
                    break;
            }

            // This runs after the switch, so B closes any open panel, including the ones with no
            // input case above.
            if (ShowInfo != MainMenuShowExtra.Empty)
            {
                if (gameInput.btPressedButtonB() == true)
                {
                    NorroFenPlayList.PlaySoundEffektPlayList("button_select");
                    OnSelectMainMenu();
                }
            }
        }

        /// <summary>
        /// Returns to the wheel, sets the wheel's help text and releases the controller lock taken
        /// when a panel opened.
        /// </summary>
        private void OnSelectMainMenu()
        {
            ShowInfo = MainMenuShowExtra.Empty;
            menuHelpText = "Select menu ¤10" + ct_A + " Scroll with ¤05" + ct_DirectionalPad;
            SvPlayerStatus.LockPlayerController(false);
        }

        /// <summary>
        /// The index must be valid for MenuEntriesType. The clamp in the State setter keeps
        /// selectedEntry inside the current list after a rebuild.
        /// </summary>
        private void OnSelectEntry(int entryIndex)
        {

            switch (MenuEntriesType[entryIndex])
            {
                case MainMenuType.StartGame:
                    NorroFenPlayList.soundBackground.StopSound();
                    // Starts a level screen with its parameterless constructor. The level picker
                    // instead passes userLevel.
                    SvScreenManager.Instance.AddScreen(new SvScreenLevelX(), null);
                    break;

                case MainMenuType.UnlockFullGame:
                    ShowOffer();
                    break;

                case MainMenuType.HighScoreTop:
                    OnShowHighScores("top");
                    break;

                case MainMenuType.HighScoreDate:
                    OnShowHighScores("date");
                    break;

                case MainMenuType.HighScoreLocal:
                    OnShowHighScores("local");
                    break;

                case MainMenuType.SignInLive:
                    // The sign-in Guide, with one pane and not online-only, opens only when no
                    // Guide is already visible. Any exception from it is caught and the menu keeps
                    // running.
                    try
                    {
                        if (Guide.IsVisible == false)
                        {
                            Guide.ShowSignIn(1, false);
                        }
                    }
                    catch(Exception)
                    {
                    }
                    break;

                case MainMenuType.Instuctions:
                    // Each panel entry sets the panel, a back-with-B help text, and locks the
                    // player controller until OnSelectMainMenu releases it.
                    ShowInfo = MainMenuShowExtra.Instuctions;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    SvPlayerStatus.LockPlayerController(true);
                    break;

                case MainMenuType.TitleSafeArea:
                    ShowInfo = MainMenuShowExtra.TitleSafeArea;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    SvPlayerStatus.LockPlayerController(true);
                    break;

                case MainMenuType.Credits:
                    ShowInfo = MainMenuShowExtra.Credits;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    SvPlayerStatus.LockPlayerController(true);
                    break;

                case MainMenuType.Exit:
                    ShowInfo = MainMenuShowExtra.Exit;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    SvPlayerStatus.LockPlayerController(true);
                    break;

                case MainMenuType.ShowSession:
                    ShowInfo = MainMenuShowExtra.ShowSession;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    SvPlayerStatus.LockPlayerController(true);
                    break;

                case MainMenuType.SelectLevel:
                    ShowInfo = MainMenuShowExtra.SelectLevel;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    SvPlayerStatus.LockPlayerController(true);
                    break;
            }
        }

        /// <summary>
        /// Fills the high-score draw array for the chosen list before opening the panel, and
        /// restarts paging at the first row.
        /// </summary>
        private void OnShowHighScores(string gametype)
        {
            SvScores.highScores.UpdateHighScoreDrawArray(gametype);
            ShowInfo = MainMenuShowExtra.HighScores;
            menuHelpText = "Back to menu ¤10" + ct_B + " Scroll with ¤05" + ct_DirectionalPad;
            highScoreShowIndex = 0;
            SvPlayerStatus.LockPlayerController(true);
        }

        /// <summary>
        /// Saves the high scores before asking the game to exit.
        /// </summary>
        private void OnCancel()
        {
            SvScores.highScores.ForceSaveHighScore();
            SvScreenManager.Instance.gameInstance.Exit();
        }

        /// <summary>
        /// Opens the Marketplace for the current player's index only when no Guide is visible.
        /// Exceptions are caught so the menu continues.
        /// </summary>
        private void ShowOffer()
        {
            try
            {
                if (Guide.IsVisible == false)
                {
                    Guide.ShowMarketplace(SvPlayerStatus.GetCurrentPlayerIndex());
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Draws everything inside one SpriteBatch Begin/End pair. It also advances the scroll
        /// animation and commits the new selection.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(bkgTexture, bkgRectangle, Color.White);
            // The logo is drawn at 30% size, centred horizontally plus 100 pixels, with its top
            // following the safe area's Y.
            spriteBatch.Draw(bactoTexture, new Rectangle((bkgRectangle.Width - (int)(bactoTexture.Width * 0.3f)) / 2 + 100, -20 + SvScreenManager.Instance.titleSafeArea.Y, (int)(bactoTexture.Width * 0.3f), (int)(bactoTexture.Height * 0.3f)), Color.White);
                        

            // A full scroll takes 500 ms. For example, a 16 ms frame adds 0.032, so about 31
            // frames pass before the value reaches 1. The selection then becomes nextEntry and the
            // pulse restarts.
            if (animSelected > 0)
            {
                animSelected += gameTime.ElapsedGameTime.Milliseconds / 500f;
                if (animSelected >= 1)
                {
                    animSelected = 0;
                    selectedEntry = nextEntry;
                    timePulateSelectedMenu = 507;
                }
            }
            else if (animSelected < 0)
            {
                animSelected -= gameTime.ElapsedGameTime.Milliseconds / 500f;
                if (animSelected <= -1)
                {
                    animSelected = 0;
                    selectedEntry = nextEntry;
                    timePulateSelectedMenu = 507;
                }
            }


            // The upper pass draws lines above the centre, from the top downward. When idle it
            // draws lines -2 and -1, showing entries selectedEntry-2 and selectedEntry-1.
            int menuLine = -2; //From where menu starts to draw
            int greaterThan = 0; //Ends to draw at this menu line
            int displayIndex = selectedEntry - 2; //Index of entries in menu that will be drawn
                        
            // While scrolling up it starts one line higher (-3) so the incoming entry appears.
            // Past halfway it stops before line -1, because that entry has crossed into the lower
            // pass's range.
            if (animSelected > 0)
            {
                menuLine -= 1;
                displayIndex -= 1;
                if (animSelected > 0.5f) 
                { 
                    greaterThan -= 1; 
                } 
            }
            else if (animSelected < -0.5f)
            {
                greaterThan += 1;
            }
            

            // A single wrap is enough for lists of at least three entries. With 7 entries and
            // selectedEntry 0, the start index -2 becomes 5.
            if (displayIndex < 0)
            {
                displayIndex += MenuEntriesText.Count;
            }

            while (menuLine < greaterThan)
            {
                if (displayIndex >= MenuEntriesText.Count)
                {
                    displayIndex = 0;
                }

                DrawMenu(gameTime, spriteBatch, displayIndex, menuLine + animSelected);

                menuLine++;
                displayIndex++;
            }
            
            
            menuLine = 2;
            greaterThan = 0;
            displayIndex = selectedEntry + 2;

            if (animSelected < 0)
            {
                menuLine += 1;
                displayIndex += 1;
                if (animSelected < -0.5f) 
                {
                    greaterThan += 1; 
                } 
            }
            else if (animSelected > 0.5f)
            {
                greaterThan -= 1;
            }
            

            if (displayIndex >= MenuEntriesText.Count)
            {
                displayIndex -= MenuEntriesText.Count;
            }
            
            while (menuLine >= greaterThan)
            {
                if (displayIndex < 0)
                {
                    displayIndex += MenuEntriesText.Count;
                }

                DrawMenu(gameTime, spriteBatch, displayIndex, menuLine + animSelected);

                menuLine--;
                displayIndex--;
            }



            // The open panel is drawn over the wheel.
            switch (ShowInfo)
            {
                case MainMenuShowExtra.HighScores:
                    DrawHighScores(spriteBatch);
                    break;

                case MainMenuShowExtra.Credits:
                    DrawCreditsText(spriteBatch);
                    break;

                case MainMenuShowExtra.Instuctions:
                    DrawInstructionText(spriteBatch);
                    break;

                case MainMenuShowExtra.TitleSafeArea:
                    DrawTitleSafeArea(spriteBatch);
                    break;

                case MainMenuShowExtra.ShowSession:
                    DrawShowNetworkSession(spriteBatch);
                    break;

                case MainMenuShowExtra.SelectLevel:                    
                    DrawSelectLevel(spriteBatch);
                    break;

                case MainMenuShowExtra.Exit:
                    DrawExit(spriteBatch);
                    break;

                case MainMenuShowExtra.Empty:
                    break;
            }


            // The help text and the base screen drawing happen before End, inside the same batch.
            DrawHelpText(spriteBatch, menuHelpText, colorHelpText);
            base.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }


        public void DrawMenu(GameTime gameTime, SpriteBatch spriteBatch, int showIndex, float menuLine)
        {
            float scale = 1.0f;
            Rectangle menuButtonRectangle = new Rectangle(0, bkgRectangle.Height / 2, buttonTexture.Width, buttonTexture.Height);

            scale = 0.75f - Math.Abs(menuLine) * 0.25f / 2f;

            menuButtonRectangle.Width = (int)(menuButtonRectangle.Width * scale);
            menuButtonRectangle.Height = (int)(menuButtonRectangle.Height * scale);
            // The shrunken button stays centred within the full texture width measured from X = 0.
            menuButtonRectangle.X += (buttonTexture.Width - menuButtonRectangle.Width) / 2;
            menuButtonRectangle.Y = (int)(bkgRectangle.Height / 2 + menuLine * 260 / 2);
            menuButtonRectangle.Y -= menuButtonRectangle.Height / 2;
            
            // The centre position is clamped to within 260 pixels of the middle, so an entry at
            // line ±3 during a scroll stacks on the ±2 position.
            if (menuButtonRectangle.Y < (bkgRectangle.Height / 2 + -260 - menuButtonRectangle.Height / 2))
            {
                menuButtonRectangle.Y = (bkgRectangle.Height / 2 + -260 - menuButtonRectangle.Height / 2);
            }
            else if (menuButtonRectangle.Y > (bkgRectangle.Height / 2 + 260 - menuButtonRectangle.Height / 2))  
            {
                menuButtonRectangle.Y = (bkgRectangle.Height / 2 + 260 - menuButtonRectangle.Height / 2);
            }

            spriteBatch.Draw(buttonTexture, menuButtonRectangle, Color.White);

            
            Color menuTextColor = colorMenu;
            

            float brightltColor = 1f;

            // Only the selected entry pulses. The term a runs from 0 to 2, adding up to 0.1 to the
            // scale, and the green channel of DarkGoldenrod is scaled by |sin|. With the reset
            // value 507, the phase is 507 × 0.006 ≈ 3.04, so a ≈ 0.004 and the pulse starts near
            // its smallest size.
            if (showIndex == selectedEntry)
            {
                float a;

                if (ShowInfo == MainMenuShowExtra.Empty)
                {
                    // The pulse only advances while no panel is open, so it freezes behind panels.
                    timePulateSelectedMenu += gameTime.ElapsedGameTime.Milliseconds;
                }

                a = (float)(Math.Cos(timePulateSelectedMenu * 0.01f * 0.6f)) + 1f;
                brightltColor = (float)Math.Abs(Math.Sin(timePulateSelectedMenu * 0.01f * 0.6f));

                scale = scale + a * 0.05f; //Scale is increasing on selected menu

                menuTextColor = Color.DarkGoldenrod;
                menuTextColor = new Color(menuTextColor.R, (int)(menuTextColor.G * brightltColor), menuTextColor.B, 255);
            }


            Vector2 menuTextPositionStart = new Vector2(0, 0);
            // The text is centred vertically on the button, then shifted down 10 pixels. The
            // origin at half the line spacing offsets that again when drawing.
            menuTextPositionStart.Y = menuButtonRectangle.Y + 10 + (menuButtonRectangle.Height - menuFont.LineSpacing) / 2;
            Vector2 menuOrigo = new Vector2(0, menuFont.LineSpacing / 2);
            Vector2 deltaTextKorrektion = menuFont.MeasureString(MenuEntriesText[showIndex]);
            // The scaled text width is centred on the button: X = button X + button width / 2 -
            // measured width × scale / 2.
            menuTextPositionStart.X = menuButtonRectangle.X + (menuButtonRectangle.Width / 2f - deltaTextKorrektion.X / 2 * scale);
            spriteBatch.DrawString(menuFont, MenuEntriesText[showIndex], menuTextPositionStart, menuTextColor, 0.0f, menuOrigo, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// The list starts below the logo, offset by a margin that scales with the safe area.
        /// highScoreShowIndex selects the page.
        /// </summary>
        private void DrawHighScores(SpriteBatch spriteBatch)
        {
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);
            startPos.Y += (50 * SvScreenManager.Instance.titleSafeAreaScale);
            SvScores.highScores.Draw(spriteBatch, menuFont, colorInfoText, startPos, highScoreShowIndex);
        }

        private void DrawCreditsText(SpriteBatch spriteBatch)
        {
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);
            // Vertical gaps and the origin scale with titleSafeAreaScale, while the 30-pixel
            // indent and outdent are fixed pixels.
            Vector2 menuOrigo = new Vector2(0, menuFont.LineSpacing / 2) * SvScreenManager.Instance.titleSafeAreaScale;
            startPos.Y += (50 * SvScreenManager.Instance.titleSafeAreaScale);
            spriteBatch.DrawString(menuFont, "Fenrabex Game Development", startPos, colorInfoText, 0.0f, menuOrigo, 1.0f, SpriteEffects.None, 0f);
            startPos.Y += (100 * SvScreenManager.Instance.titleSafeAreaScale);
            spriteBatch.DrawString(menuFont, "Bacto Eat'em up game was developed by:", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
            startPos.Y += (40 * SvScreenManager.Instance.titleSafeAreaScale);
            startPos.X += 30;
            spriteBatch.DrawString(menuFont, "Game Design:  Alex Moreno, Sam Moreno", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
            startPos.Y += (40 * SvScreenManager.Instance.titleSafeAreaScale);
            spriteBatch.DrawString(menuFont, "Graphic Design:  Kim Moreno", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
            startPos.Y += (40 * SvScreenManager.Instance.titleSafeAreaScale);
            spriteBatch.DrawString(menuFont, "Sound Design:  Sam Moreno", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
            startPos.Y += (40 * SvScreenManager.Instance.titleSafeAreaScale);
            spriteBatch.DrawString(menuFont, "Programming:  Alex Moreno", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
            startPos.Y += (130 * SvScreenManager.Instance.titleSafeAreaScale);
            startPos.X -= 30;
            spriteBatch.DrawString(menuFont, "fenrabex.example", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
            startPos.Y += (30 * SvScreenManager.Instance.titleSafeAreaScale);
            spriteBatch.DrawString(menuFont, "Copyright 2015 Fenrabex Data", startPos, colorInfoText, 0.0f, menuOrigo, 0.8f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Each line is placed with a gap scaled by titleSafeAreaScale. Larger gaps of 60 or 80
        /// separate the story, control and online groups.
        /// </summary>
        private void DrawInstructionText(SpriteBatch spriteBatch)
        {
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);

            startPos.Y += (50 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Clean the environment from infection by eating and", colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "eliminating bacterias with your white cell player", colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Will you ever reach above level 10 infection?", colorInfoText);

            startPos.Y += (60 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Move bacto player around with ¤05" + ct_LeftThumbstick, colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Attack and eat enemy bacterias with ¤10" + ct_A, colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Pick up extra Attack ¤05" + ct_PwrUpAttack + " and use with ¤10" + ct_Y, colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Pick up extra Shield ¤05" + ct_PwrUpShield + " and use with ¤10" + ct_X, colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Pick up extra HP ¤05" + ct_PwrUpHp1 + " ¤05" + ct_PwrUpHp2 + " to regain health", colorInfoText);
            
            startPos.Y += (60 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Pause and end game with ¤10" + ct_START, colorInfoText);

            startPos.Y += (80 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "High Score list is shared over internet if you are", colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "connected to Xbox LIVE Gold", colorInfoText);
        }

        private void DrawTitleSafeArea(SpriteBatch spriteBatch)
        {
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);

            // The notice line shows only when LoadContent opened this panel because of a negative
            // stored margin. It pushes the lines below it down by a further 50 scaled pixels.
            if (showSafeAreFirstTime == true)
            {
                startPos.Y += (50 * SvScreenManager.Instance.titleSafeAreaScale);
                DrawControlText(spriteBatch, startPos, "Found no setting for screen title safe area", colorInfoText);
            }

            startPos.Y += (50 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Select screen title safe area with ¤05" + ct_LeftThumbstick, colorInfoText);
            startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Save setting with ¤10" + ct_A, colorInfoText);

            Rectangle r = SvScreenManager.Instance.titleSafeArea;
            // Stretches the red texture over the current safe area at 30% opacity, so each margin
            // change is visible right away.
            spriteBatch.Draw(safeareaTexture, new Rectangle(r.Left, r.Top, r.Width, r.Height), Color.White * 0.3f);            
        }

        private void DrawShowNetworkSession(SpriteBatch spriteBatch)
        {            
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);
            
            startPos.Y += (50 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Gamers in network session:", colorInfoText);
            startPos.X += (50 * SvScreenManager.Instance.titleSafeAreaScale);

            // A null session draws only the heading. Any exception while enumerating the gamers is
            // caught, and the rest of the frame still draws.
            try
            {
                if (SvScores.highScores.network.session != null)
                {                   
                    foreach (NetworkGamer networkGamer in SvScores.highScores.network.session.AllGamers)
                    {
                    
                        startPos.Y += (35 * SvScreenManager.Instance.titleSafeAreaScale);
                        DrawControlText(spriteBatch, startPos, networkGamer.Gamertag, colorInfoText);                    
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Shows the current userLevel between the picker's instructions and the option to clear
        /// the score list.
        /// </summary>
        private void DrawSelectLevel(SpriteBatch spriteBatch)
        {
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);

            startPos.Y += (100 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Select level with ¤05" + ct_DirectionalPad, colorInfoText);
            startPos.Y += (40 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Start game at level ¤10" + ct_A, colorInfoText);

            startPos.Y += (60 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Level: " + userLevel.ToString(), colorInfoText);
            
            startPos.Y += (100 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Clear score list ¤10" + ct_Y, colorInfoText);
        }

        private void DrawExit(SpriteBatch spriteBatch)
        {
            Vector2 startPos = new Vector2(500, 100 + SvScreenManager.Instance.titleSafeArea.Y);

            startPos.Y += (100 * SvScreenManager.Instance.titleSafeAreaScale);
            DrawControlText(spriteBatch, startPos, "Confirm Game Exit ¤10" + ct_A, colorInfoText);
        }

        /// <summary>
        /// Clears both lists together to keep their indices aligned.
        /// </summary>
        private void MenuClear()
        {
            MenuEntriesText.Clear();
            MenuEntriesType.Clear();
        }

        /// <summary>
        /// Appends to both lists at once, so label and action always share an index.
        /// </summary>
        private void MenuAdd(string MenuText, MainMenuType MenuType)
        {
            MenuEntriesText.Add(MenuText);
            MenuEntriesType.Add(MenuType);
        }

    }
}
