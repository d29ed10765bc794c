/*
 * Keeps Highscore records in a list guarded by a lock on the list itself, and saves and loads that
 * list through the storage base class. New entries and loads are queued on threadActions.
 * HighscoreReceived then applies the per-gametype caps and replacement rules, and posts autosave
 * scheduling and the NewHighscoreFound event to mainActions. StartLoading and StartSaving count
 * their outstanding work under lock(this), so overlapping requests end in a single completion
 * action. The file holds a version, a name and a count, followed by each record's fields in
 * MarshalThrough order, written by WriteMarshal and read by ReadMarshal. QueryHighscores filters
 * the list and sorts it by score, feeding the table that Draw lays out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace NorroFen
	{
    /// <summary>
    /// Calls run in order: OpenHighScores, then Update each frame, then CloseHighScores. Update
    /// uses network, which only OpenHighScores assigns.
    /// </summary>
    public class SvHighScores : SvStorage
        {
        /// <summary>
        /// Null until UpdateHighScoreDrawArray runs. Draw reads its Length without a null check, so
        /// that call must come first.
        /// </summary>
        public Highscore[] highscoreDrawArray = null;

        /// <summary>
        /// Cap on entries kept per gametype. Once a gametype is at the cap, a new entry is kept
        /// only by replacing an existing one.
        /// </summary>
        public static int MaxHighscoresPerGametype = 100;
        /// <summary>
        /// Cap on all entries together. When it is reached, HighscoreReceived drops the oldest
        /// entry of the incoming gametype.
        /// </summary>
        public static int MaxHighscoreCountTotal = 2000;
        public SvNetwork network;
        public bool HasLoaded = false;
        /// <summary>
        /// Saves in flight, changed only under lock(this). StartSaving returns early while this is
        /// above zero, so it stays at 0 or 1.
        /// </summary>
        private int savingCount = 0;
        /// <summary>
        /// Loads in flight, changed only under lock(this). Overlapping loads all add to it, and
        /// completion runs only when it falls back to zero.
        /// </summary>
        private int loadingCount = 0;
        private event EventHandler LoadComplete, SaveComplete, HighscoresChanged;
        private event HighscoreEventHandler NewHighscoreFound;
        /// <summary>
        /// InitStorage comes first because loading reads storageContext, and StartSaving is passed
        /// as the save callback. network is assigned right after the load is queued; the load's
        /// completion action later writes network.storageHasLoaded.
        /// </summary>
        public void OpenHighScores(Game gameInstance)
            {
            InitStorage(gameInstance, StartSaving);
            StartLoading();
            network = new SvNetwork();
            network.storage = this;
            network.ShareSomeHighscores();
            }

        public void CloseHighScores()
            {
            EndStorage();
            }

        /// <summary>
        /// Empties both in-memory lists under the same lock the worker uses. Nothing is saved and
        /// no event is raised, so the file keeps its entries until SaveToStorage next runs.
        /// </summary>
        public void ClearHighScores()
            {
            lock (highscores)
                {
                highscores.Clear();
                gametypes.Clear();
                }
            }

        /// <summary>
        /// network is created only in OpenHighScores, so this must not run before it.
        /// </summary>
        public void Update(GameTime gameTime)
            {
            base.Update(gameTime);
            network.Update(gameTime);
            }

        /// <summary>
        /// Returns the stored title-safe value, or the screen manager's X when no usable value
        /// exists. A negative result marks that fallback: with a screen X of 64, a stored 100 or an
        /// unreadable value gives -64, while a stored 40 gives 40. Without a connected device or a
        /// context, the positive default is returned unchanged.
        /// </summary>
        public int GetTitlesafeArea()
            {
            int safeArea = SvScreenManager.Instance.titleSafeArea.X;

            if (storageDevice == null || !storageDevice.IsConnected || storageContext == null)
                {
                return safeArea;
                }

            try
                {
                // OpenOrCreate makes an empty file on first use. ReadInt32 then throws, and the
                // inner catch negates the default.
                using (Stream file = storageContext.GetContainer().OpenFile("TitleSafeArea4", FileMode.OpenOrCreate))
                    {
                    BinaryReader reader = new BinaryReader(file);
                    try
                        {
                        safeArea = reader.ReadInt32();
                        // Only values from 0 up to the screen manager's X are accepted; anything
                        // else becomes that X, negated.
                        if (safeArea < 0 || safeArea > SvScreenManager.Instance.titleSafeArea.X)
                            {
                            safeArea = SvScreenManager.Instance.titleSafeArea.X;
                            safeArea *= -1; /*opt out*/
                            }
                        }
                    catch (Exception)
                        {
                        safeArea *= -1; /*opt out*/
                        }
                    // The container is disposed and its field cleared once the value has been
                    // read. SaveTitleSafeArea does the same after writing.
                    storageContext.container.Dispose();
                    storageContext.container = null;
                    }
                }
            catch (Exception)
                {
                }
            return safeArea;
            }

        /// <summary>
        /// Writes the value as four bytes at the start of the file, which GetTitlesafeArea reads
        /// back with ReadInt32. Returns silently without a connected device or context. Only
        /// FileNotFoundException is caught around the container; other exceptions reach the caller.
        /// </summary>
        public void SaveTitleSafeArea(int titleSafeArea)
            {
            if (storageDevice == null || !storageDevice.IsConnected || storageContext == null)
                {
                return;
                }

            try
                {
                using (Stream file = storageContext.GetContainer().OpenFile("TitleSafeArea4", FileMode.OpenOrCreate))
                    {
                    BinaryWriter writer = new BinaryWriter(file);

                    try
                        {
                        writer.Write(titleSafeArea);
                        }
                    catch (Exception)//if save fails, nothing to do. Mostly this happens on xbox when disconnecting the pad
                        {
                        }
                    }
                 storageContext.container.Dispose();
                storageContext.container = null;
                }
            catch (FileNotFoundException)
                {
                }
            }
        #region User code

        /// <summary>
        /// Takes up to 99 entries of the given gametype with a score of at least 1, best first, for
        /// Draw to show.
        /// </summary>
        public void UpdateHighScoreDrawArray(string gametype)
            {
                highscoreDrawArray = QueryHighscores(null, gametype, null, 1, 99);
            }

        /// <summary>
        /// Draws a header row, then up to 15 entries starting at ShowTopIndex, numbered from
        /// ShowTopIndex + 1. Rank, score and level are right-aligned by subtracting the scaled text
        /// width; player and date are left-aligned. At a scale of 1, the rank column ends at X+10,
        /// player starts at X+40, score ends at X+400, level ends at X+510 and date starts at
        /// X+550.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont menuFont,Color colorFont, Vector2 textPosition,int ShowTopIndex)
            {
                //show number rank
                int paddingNr = (int)(-30 * SvScreenManager.Instance.titleSafeAreaScale);
                
                //show player name
                Vector2 player_pos = new Vector2(textPosition.X + 40 * SvScreenManager.Instance.titleSafeAreaScale, textPosition.Y);
                
                //show score
                int paddingScore = (int)(-150 * SvScreenManager.Instance.titleSafeAreaScale);
                
                //show level
                int paddingLevel = (int)(-40 * SvScreenManager.Instance.titleSafeAreaScale);
                
                //show date
                Vector2 DateScore_pos = new Vector2(textPosition.X + 550 * SvScreenManager.Instance.titleSafeAreaScale, textPosition.Y);

                int show = 0;

                // The vertical origin is half a line, so each Y value marks the middle of its text
                // line rather than the top.
                Vector2 Origin_pos = new Vector2(0, menuFont.LineSpacing / 2 * SvScreenManager.Instance.titleSafeAreaScale);

                float ScaleFactorHighscoreText = 1 * SvScreenManager.Instance.titleSafeAreaScale;
                // Entry rows are drawn at 0.8 of the header scale.
                float ScaleFactorHighscoreScore = 0.8f * SvScreenManager.Instance.titleSafeAreaScale;

                //show rank
                spriteBatch.DrawString(menuFont, "Rank", new Vector2(player_pos.X + paddingNr - menuFont.MeasureString("Rank").X * ScaleFactorHighscoreText, player_pos.Y), colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreText, SpriteEffects.None, 0.0f);
                //show player
                spriteBatch.DrawString(menuFont, "Player", player_pos, colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreText, SpriteEffects.None, 0.0f);

                //show score
                spriteBatch.DrawString(menuFont, "Score", new Vector2(DateScore_pos.X + paddingScore - menuFont.MeasureString("Score").X * ScaleFactorHighscoreText, DateScore_pos.Y), colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreText, SpriteEffects.None, 0.0f);
                //show level
                spriteBatch.DrawString(menuFont, "Level", new Vector2(DateScore_pos.X + paddingLevel - menuFont.MeasureString("Level").X * ScaleFactorHighscoreText, DateScore_pos.Y), colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreText, SpriteEffects.None, 0.0f);
                //show date
                spriteBatch.DrawString(menuFont, "Date", DateScore_pos, colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreText, SpriteEffects.None, 0.0f);

                // The first entry row sits 40 scaled pixels below the header.
                player_pos.Y = player_pos.Y + 40 * SvScreenManager.Instance.titleSafeAreaScale;
                DateScore_pos.Y = DateScore_pos.Y + 40 * SvScreenManager.Instance.titleSafeAreaScale;

                // With 30 entries and ShowTopIndex 10, rows for ranks 11 to 25 are drawn. With
                // ShowTopIndex at or past Length, only the header appears.
                for (int i = ShowTopIndex; i < highscoreDrawArray.Length; i++)
                {
                    Highscore highscore = highscoreDrawArray[i];
                    //show number rank
                    string nrTxt = (i + 1).ToString() + ":";
                    string scoreTxt = highscore.Score.ToString();
                    string statTxt = highscore.Statistic.ToString();

                    spriteBatch.DrawString(menuFont, nrTxt, new Vector2(player_pos.X + paddingNr - menuFont.MeasureString(nrTxt).X * ScaleFactorHighscoreScore, player_pos.Y), colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreScore, SpriteEffects.None, 0.0f);
                    //show player
                    spriteBatch.DrawString(menuFont, highscore.Gamertag, player_pos, colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreScore, SpriteEffects.None, 0.0f);

                    //show score
                    spriteBatch.DrawString(menuFont, scoreTxt, new Vector2(DateScore_pos.X + paddingScore - menuFont.MeasureString(scoreTxt).X * ScaleFactorHighscoreScore, DateScore_pos.Y), colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreScore, SpriteEffects.None, 0.0f);
                    //show level
                    spriteBatch.DrawString(menuFont, statTxt, new Vector2(DateScore_pos.X + paddingLevel - menuFont.MeasureString(statTxt).X * ScaleFactorHighscoreScore, DateScore_pos.Y), colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreScore, SpriteEffects.None, 0.0f);
                    //show date
                    spriteBatch.DrawString(menuFont, highscore.Date.Date.ToShortDateString(), DateScore_pos, colorFont, 0.0f, Origin_pos, ScaleFactorHighscoreScore, SpriteEffects.None, 0.0f);


                    // Rows after the first step down by the font's line spacing minus 3 scaled
                    // pixels; both column groups share the new Y.
                    player_pos.Y = player_pos.Y + (menuFont.LineSpacing - 3 * SvScreenManager.Instance.titleSafeAreaScale);
                    DateScore_pos.Y = player_pos.Y;

                    show++;
                    // Stops after 15 rows, whatever the array length.
                    if (show >= 15) { break; }
                }
            }

        #endregion
        #region IO


        /// <summary>
        /// Loads the highscores from disk.
        /// </summary>
        /// <returns></returns>
        public bool StartLoading()
            {
            // The count is raised before the action is queued, so completion waits for this load
            // as well as any load already pending.
            lock (this)
                {
                ++loadingCount;
                }
            AddActionToQueue(delegate
                {
                    // Load on the background thread
                    LoadFromStorage();
                // Inform the main thread of the result
                    lock (this)
                        {
                        --loadingCount;
                        // Only the last of several overlapping loads posts completion, so
                        // LoadComplete fires once for all of them.
                        if (loadingCount == 0)
                            {
                            AddActionToQueue(delegate
                                {
                                if (LoadComplete != null)
                                    {
                                    LoadComplete(this, EventArgs.Empty);
                                    }
                                // HasLoaded and network.storageHasLoaded are set inside the
                                // mainActions item, after LoadComplete, not on the worker.
                                HasLoaded = true;
                                network.storageHasLoaded = true;
                                }, mainActions);
                            }
                        }
                }, threadActions);
            CheckWorkerThreadActions();            
            // Reports refusedStorageDevice as it stands at queuing time, not the outcome of the
            // load, which arrives later.
            return !refusedStorageDevice;
            }

        /// <summary>
        /// Saves the highscores to disk.
        /// </summary>
        /// <returns></returns>
        public bool StartSaving()
            {
            lock(this)
                {
                // Clears the deadline that CheckAutoSave sets, even when a save is already
                // pending.
                autosaveTime = 0;
                // At most one save is counted at a time; further requests return here without
                // queuing anything.
                if(savingCount > 0)
                    {
                    return !refusedStorageDevice;
                    }
                ++savingCount;
                }
            AddActionToQueue(delegate
            {
                SaveToStorage();
                lock (this)
                    {
                    --savingCount;
                    // SaveComplete is posted to mainActions only once the count is back at zero.
                    if (savingCount == 0)
                        {
                        AddActionToQueue(delegate
                            {
                                if (SaveComplete != null)
                                    {
                                    SaveComplete(this, EventArgs.Empty);
                                    }
                            }, mainActions);
                        }
                    }
            }, threadActions);
            CheckWorkerThreadActions();            

            return !refusedStorageDevice;
            }

        #endregion
        #region Highscore access

        /// <summary>
        /// Shared with the worker thread; every read or change in this class locks on the list
        /// itself.
        /// </summary>
        private List<Highscore> highscores = new List<Highscore>();
        /// <summary>
        /// Holds one Gametype per loaded record, duplicates included. Only LoadFromStorage adds to
        /// it, and it is cleared together with highscores.
        /// </summary>
        public List<string> gametypes = new List<string>();

        /// <summary>
        /// Adds a score for the current player; a zero score is ignored. When signed in to LIVE
        /// Gold outside trial mode, the score also goes into the top and date lists, and both
        /// entries are passed to network. A local entry is added in every case. Each entry is
        /// queued, so it reaches highscores later, on the worker.
        /// </summary>
        public void AddHighscore(long score, long levelNumber)
            {
            if (score == 0) return;
            
            PlayerIndex currentPLayer = SvPlayerStatus.GetCurrentPlayerIndex();
            if (SvPlayerStatus.GetSignedInStatus() == SvPlayerStatus.MainMenuState.SignedInLIVEGold && !SvLevels.trialMode)//LIVE-Gold
                {
                Highscore scoreOnline = new Highscore(currentPLayer, score, "top", levelNumber);
                AddHighscore(scoreOnline, false);

                Highscore scoreOnlineDate = new Highscore(currentPLayer, score, "date", levelNumber);
                AddHighscore(scoreOnlineDate, false);

                network.UpdateNetworkHighscores(scoreOnline, scoreOnlineDate);
                }
            Highscore scoreLocal = new Highscore(currentPLayer, score, "local", levelNumber);
            AddHighscore(scoreLocal, false);
            }

        /// <summary>
        /// Queues the entry for HighscoreReceived on threadActions; fromNet is passed through to
        /// the NewHighscoreFound arguments. A zero score returns true without queuing anything. The
        /// result reflects refusedStorageDevice at queuing time, not whether the entry was kept.
        /// </summary>
        public virtual bool AddHighscore(Highscore highScore, bool fromNet)
            {
            if (highScore.Score == 0) return true; //do not save a 0 score!
            
            AddActionToQueue(delegate { HighscoreReceived(highScore, fromNet); }, threadActions);
            CheckWorkerThreadActions();            
            return !refusedStorageDevice;
            }

        /// <summary>
        /// One shared instance, used by QueryHighscores to sort results best first.
        /// </summary>
        private static HighscoreOrdering Orderer = new HighscoreOrdering();
        /// <summary>
        /// When false, CheckAutoSave sets no deadline.
        /// </summary>
        public static bool autoSaveActive = true;
        /// <summary>
        /// Three seconds in ticks: 3 × 10,000,000 = 30,000,000, added to DateTime.Now.Ticks.
        /// </summary>
        public static long autoSaveDelay = 3 * TimeSpan.TicksPerSecond;

        /// <summary>
        /// Runs on the worker with the list locked. It drops exact duplicates, then scans entries
        /// of the same gametype for the oldest entry, the player's lowest entry, the lowest score
        /// overall, the count and the rank. Rank counts only strictly higher scores: with 900, 700
        /// and 700 stored, a new 700 gets rank 1 and a new 1000 gets rank 0.
        /// </summary>
        private void HighscoreReceived(Highscore data, bool fromNetwork)
            {
            Int32 rankInGametype = 0; //calculate rank in gametype here
            Int32 numHighscoresPerGametype = 0;
            Highscore playerHighscore = null;
            Highscore tailHighscore = null;
            Highscore tailDate = null;
            bool haveReplaced = false;
            // Cutoff for the date list: once the list is full, an oldest entry dated on a day
            // before this can be pushed out.
            DateTime minDate = data.Date.AddDays(-30);

            lock (highscores)
                {
                foreach (Highscore i in highscores)
                    {
                    // All six fields must match, so an identical entry arriving twice is dropped.
                    if (i.Date == data.Date && i.Gamertag == data.Gamertag && i.Score == data.Score && i.Gametype == data.Gametype && i.Note == data.Note && i.Statistic == data.Statistic)
                        {
                        return; //do not add to leaderboard, same value
                        }
                    }

                foreach (Highscore score in highscores)
                    if (score.Gametype == data.Gametype)
                        {
                        if (tailDate == null)
                        {
                            tailDate = score;
                        }
                        if (tailDate.Date > score.Date)
                        {
                            tailDate = score;
                        }
                        
                        if (score.Gamertag == data.Gamertag)
                            {
                            // Keeps the player's lowest-scoring entry, which is the one replaced
                            // when they improve.
                            if (playerHighscore == null)
                                playerHighscore = score;
                            if (playerHighscore.Score > score.Score)
                                playerHighscore = score;
                            }
                        if (score.Score > data.Score)
                            {
                            rankInGametype++;
                            }

                        if (tailHighscore == null)
                            tailHighscore = score;
                        if (tailHighscore.Score > score.Score)
                            tailHighscore = score;

                        numHighscoresPerGametype++;
                        }

                // For top and date, four outcomes are tried in order. First, if the player's
                // lowest entry is beaten, it is swapped out: an 800 entry and a new 900 give a
                // swap. Otherwise, under the cap the entry is appended even if the player already
                // has one, so 600 against their 800 adds a second entry. Next, a full date list
                // replaces an oldest entry dated before the cutoff. Last, a player with no entry
                // who beats the lowest score replaces it.
                if (data.Gametype == "top" || data.Gametype == "date")
                    {
                    if (playerHighscore != null && data.Score > playerHighscore.Score) //found better score
                        {
                        highscores.Add(data);
                        highscores.Remove(playerHighscore);
                        haveReplaced = true;
                        }
                    else if (numHighscoresPerGametype < MaxHighscoresPerGametype)
                        {
                        highscores.Add(data);
                        haveReplaced = true;
                        }
                    else if (data.Gametype == "date" && tailDate.Date < minDate.Date)
                    {
                        highscores.Add(data);
                        highscores.Remove(tailDate);
                        haveReplaced = true;
                    }
                    else if (data.Score > tailHighscore.Score && playerHighscore == null) //if player not in top max numbers 
                        {
                        highscores.Add(data);
                        highscores.Remove(tailHighscore);
                        haveReplaced = true;
                        }
                    }
                else if (data.Gametype == "local")
                    {
                    // The local list keeps the best scores regardless of player: it appends under
                    // the cap, and otherwise replaces the lowest score only if it is beaten. An
                    // entry of any other gametype is not added here.
                    if (numHighscoresPerGametype < MaxHighscoresPerGametype)
                        {
                        highscores.Add(data);
                        haveReplaced = true;
                        }
                    else if (data.Score > tailHighscore.Score)
                        {
                        highscores.Add(data);
                        highscores.Remove(tailHighscore);
                        haveReplaced = true;
                        }
                    }
                // The total cap removes the oldest entry of the incoming gametype, not of the
                // whole list, and counts as a change.
                if (highscores.Count >= MaxHighscoreCountTotal)
                    {
                    highscores.Remove(tailDate);
                    haveReplaced = true;
                    }
                if (haveReplaced)
                    {
                    // Autosave scheduling and the event run on mainActions. rankInGametype is the
                    // count taken before the entry was added.
                    AddActionToQueue(delegate
                        {
                            CheckAutoSave();
                            if (NewHighscoreFound != null)
                                {
                                HighscoreEventArgs args = new HighscoreEventArgs();
                                args.FromNetwork = fromNetwork;
                                args.RankInGametype = rankInGametype;
                                args.Score = data;
                                NewHighscoreFound(this, args);
                                }

                        }, mainActions);

                    }

                }
            }


        /// <summary>
        /// A null gamertag or gametype, or a missing statistic or score, matches everything;
        /// statistic and score act as lower bounds. Matches are sorted best first and cut to nMax,
        /// so (null, local, null, 1, 10) gives the ten best local scores of at least 1. Equal
        /// scores come back in no set order, as List.Sort is not stable. The array is new, but its
        /// elements are the same objects held in highscores.
        /// </summary>
        public Highscore[] QueryHighscores(string gamertag, string gametype, int? statistic, int? score, int nMax)
            {
            List<Highscore> result = new List<Highscore>();

            lock (highscores)
                {
                foreach (Highscore highscore in highscores)
                    {
                    if (gamertag == null || highscore.Gamertag == gamertag)
                        if (gametype == null || highscore.Gametype == gametype)
                            if (!statistic.HasValue || highscore.Statistic >= statistic.Value)
                                if (!score.HasValue || highscore.Score >= score.Value)
                                    result.Add(highscore);
                    }
                }

            result.Sort(Orderer);

            if (result.Count > nMax)
                result.RemoveRange(nMax, result.Count - nMax);

            return result.ToArray();
            }

        #endregion
        /// <summary>
        /// Each change moves the deadline to three seconds from now, so a burst of new scores keeps
        /// pushing it later. The deadline is left alone while a save is counted.
        /// </summary>
        private void CheckAutoSave()
            {
            if(autoSaveActive)
                {
                lock(this)
                    {
                    if(savingCount == 0)
                    autosaveTime = DateTime.Now.Ticks + autoSaveDelay;
                    }
                }
            }

        /// <summary>
        /// Returns false without saving when no connected device or context is present. Otherwise
        /// it starts a save and returns true, even if StartSaving only folded it into a save
        /// already pending. StartSaving takes lock(this) again, which the same thread may re-enter.
        /// </summary>
        public bool ForceSaveHighScore()
            {
            lock(this)
                {
                if (storageDevice == null || !storageDevice.IsConnected || storageContext == null)
                    {
                    return false;
                    }
                StartSaving();
                }
            return true;
            }

        /// <summary>
        /// Replaces the in-memory list from the file while holding the list lock, so
        /// QueryHighscores on another thread waits until the load finishes.
        /// </summary>
        private void LoadFromStorage()
            {

                SvStorageContext context = storageContext;

                lock (highscores)
                    {
                        highscores.Clear();
                        gametypes.Clear();

                        BinaryReader reader = context.OpenForRead();
                        try
                        {
                            // An empty file leaves both lists empty; the finally block still posts
                            // HighscoresChanged.
                            if (reader.BaseStream.Length == 0) return;

                            // Layout: Int32 version, game name, Int32 count, then each record as
                            // Int64 date ticks, gamertag, gametype, Int64 score, Int64 statistic
                            // and note, with strings length-prefixed by BinaryWriter. Version and
                            // name are read here to move past them.
                            int version = reader.ReadInt32();
                            string game = reader.ReadString();

                            int count = reader.ReadInt32();
                            ReadMarshal marshal = new ReadMarshal(reader);
                            for (int i = 0; i != count; ++i)
                                {
                                Highscore s = new Highscore();
                                s.MarshalThrough(marshal);
                                highscores.Add(s);
                                gametypes.Add(s.Gametype);
                                }
                        
                        }
                        catch
                        {
                            // A failure part-way through discards every record read so far rather
                            // than keeping a partial list.
                            highscores.Clear();
                            gametypes.Clear();
                        }
                        finally
                        {
                            AddActionToQueue(delegate
                            {
                                if (HighscoresChanged != null)
                                {
                                    HighscoresChanged(this, EventArgs.Empty);
                                }
                            }, mainActions);
                        }
                    }
            }

        /// <summary>
        /// Builds the whole file in memory before writing it to the device. The header is written
        /// before the list lock is taken and the records while it is held, so the count always
        /// matches the records that follow.
        /// </summary>
        private void SaveToStorage()
            {
                SvStorageContext context = storageContext;
                BinaryWriter writer = context.OpenMemoryFileForWrite();
                writer.Write(1); //Version
                // The game type's name, which LoadFromStorage reads back as the second field.
                writer.Write(GameInstance.GetType().Name);
                lock (highscores)
                {
                    writer.Write(highscores.Count);
                    WriteMarshal marshal = new WriteMarshal(writer);
                    foreach (Highscore s in highscores)
                    {
                        s.MarshalThrough(marshal);
                    }
                }
                // Written here, so a device that refuses it fails this save and the worker tries
                // it again.
                context.WriteMemoryFileToDevice();
            }



        /// <summary>
        /// Sorts by score, highest first. Equal scores compare equal, whatever their date, player
        /// or statistic.
        /// </summary>
        private class HighscoreOrdering : Comparer<Highscore>
            {
            public override Int32 Compare(Highscore x, Highscore y)
                {
                if (x.Score > y.Score)
                    return -1;
                if (x.Score < y.Score)
                    return 1;
                
                return 0;
                }
            }
        }
    /// <summary>
    /// One call per Highscore field, in MarshalThrough order; WriteMarshal writes the field and
    /// ReadMarshal fills it.
    /// </summary>
    public interface Marshal
        {
        /// <summary>
        /// The name argument labels the field, but both implementations here ignore it and rely on
        /// call order alone.
        /// </summary>
        void Marshal(string name, ref DateTime date);
        void Marshal(string name, ref string txt);
        void Marshal(string name, ref long val);
        }
    /// <summary>
    /// Writes each field in the order MarshalThrough calls it, with no names or markers, so that
    /// order is the format.
    /// </summary>
    public class WriteMarshal : Marshal
        {
        BinaryWriter writer;
        public WriteMarshal(BinaryWriter bw)
            {
            writer = bw;
            }
        public void Marshal(string name, ref DateTime date)
            {
            // Only the tick count is stored; DateTimeKind is not written.
            writer.Write(date.Ticks);
            }
        public void Marshal(string name, ref string txt)
            {
            // BinaryWriter writes a length prefix before the characters and throws on a null
            // string, so every string field must be set before saving.
            writer.Write(txt);
            }
        public void Marshal(string name, ref long val)
            {
            writer.Write(val);
            }
        }
    /// <summary>
    /// Mirrors WriteMarshal. A file whose field order differs gives wrong values or an exception,
    /// and LoadFromStorage turns an exception into an empty list.
    /// </summary>
    public class ReadMarshal : Marshal
        {
        BinaryReader reader;
        public ReadMarshal(BinaryReader br)
            {
            reader = br;
            }
        public void Marshal(string name, ref DateTime date)
            {
            // Rebuilds the date from the stored ticks; its Kind comes back Unspecified.
            date = new DateTime(reader.ReadInt64());
            }
        public void Marshal(string name, ref string txt)
            {
            txt = reader.ReadString();
            }
        public void Marshal(string name, ref long val)
            {
            val = reader.ReadInt64();
            }
        }
    /// <summary>
    /// One leaderboard entry. Its fields are public so Marshal implementations can take them by
    /// ref.
    /// </summary>
    public class Highscore
        {
        public DateTime Date;
        public string Gamertag;
        public string Gametype;
        public Int64 Score;
        public Int64 Statistic;
        public string Note;

        /// <summary>
        /// Leaves fields at their defaults for LoadFromStorage, which fills them through
        /// MarshalThrough.
        /// </summary>
        public Highscore()
            {
            }

        /// <summary>
        /// Uses the gamertag signed in at that index, or Guest when none is signed in.
        /// </summary>
        public Highscore(PlayerIndex ix, Int64 score, string gametype, Int64 statistic)
            : this(Gamer.SignedInGamers[ix] == null ? "Guest" : Gamer.SignedInGamers[ix].Gamertag,
            score, gametype, statistic)
            {
            }

        /// <summary>
        /// Stamps the local current time and an empty note; the empty note keeps saving from
        /// writing a null string.
        /// </summary>
        public Highscore(string gamertag, Int64 score, string gametype, Int64 statistic)
            : this(DateTime.Now, gamertag, score, gametype, statistic, "")
            {
            }

        public Highscore(DateTime date, string gamertag, Int64 score, string gametype, Int64 statistic, string note)
            {
            Date = date;
            Gamertag = gamertag;
            Gametype = gametype;
            Score = score;
            Statistic = statistic;
            Note = note;
            }

        /// <summary>
        /// The call order here is the on-disk record layout. Reordering these lines, or adding one
        /// without a matching read, breaks existing files, and overrides must keep the same
        /// sequence.
        /// </summary>
        public virtual void MarshalThrough(Marshal m)
            {
            m.Marshal("Date", ref Date);
            m.Marshal("Gamertag", ref Gamertag);
            m.Marshal("Gametype", ref Gametype);
            m.Marshal("Score", ref Score);
            m.Marshal("Statistic", ref Statistic);
            m.Marshal("Note", ref Note);
            }
        }

    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);

    /// <summary>
    /// RankInGametype is the number of same-gametype entries with a strictly higher score at the
    /// moment this entry arrived.
    /// </summary>
    public class HighscoreEventArgs : EventArgs
        {
        public Highscore Score;
        public bool FromNetwork;
        public Int32 RankInGametype;
        }

    }
