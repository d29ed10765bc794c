extern alias game;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NorroFen;
using Xunit;
using Pad = game::Microsoft.Xna.Framework.Input.GamePad;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroFen.Tests
{
    /// <summary>
    /// The real game and its real loop, on one thread that every game of the run shares, as the
    /// GL context wants. Each frame is a fixed 1/60 s, and the test says how many frames run and
    /// what player one's pad holds meanwhile. Every game starts signed out, as a trial, with a
    /// storage folder of its own unless it is given one.
    /// </summary>
    sealed class TestGame : NorroFenGame
    {
        static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        static readonly BlockingCollection<Action> gameThreadWork = new BlockingCollection<Action>();

        /// <summary>
        /// Games are neither disposed nor finalized: MonoGame does not start a game again in a
        /// process where one was disposed, and a finalizer would close a window off its thread.
        /// </summary>
        static readonly List<TestGame> games = new List<TestGame>();

        static TestGame()
        {
            Thread gameThread = new Thread(() => { foreach (Action work in gameThreadWork.GetConsumingEnumerable()) work(); });
            gameThread.IsBackground = true;
            gameThread.Start();
        }

        readonly BlockingCollection<Action> commands = new BlockingCollection<Action>();
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        GameTime time = new GameTime();
        int framesLeft;
        Exception failure;

        public readonly string StorageFolder;

        TestGame(string storageFolder)
        {
            StorageFolder = storageFolder;
            IsFixedTimeStep = false;
        }

        public static TestGame Start(string storageFolder = null, string profile = null)
        {
            // A game that a failed test left running is closed first.
            if (games.Count > 0) games[games.Count - 1].Close();

            storageFolder = storageFolder ?? Directory.CreateTempSubdirectory("norrofen").FullName;
            Environment.SetEnvironmentVariable("NORROFEN_STORAGE", storageFolder);
            Environment.SetEnvironmentVariable("NORROFEN_PROFILE", profile);
            Gamer.SignedInGamers.SignOutAll();
            NorroFenPlayList.ClearAllSounds();
            Guide.IsTrialMode = true;
            Pad.SetState(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, 0));

            TestGame started = null;
            ManualResetEventSlim created = new ManualResetEventSlim();
            gameThreadWork.Add(() =>
            {
                started = new TestGame(storageFolder);
                games.Add(started);
                created.Set();
                try
                {
                    started.Run();
                }
                catch (Exception e)
                {
                    started.failure = e;
                }
                finally
                {
                    started.ended.Set();
                }
            });
            created.Wait();
            started.Frames(1);
            // The same enemies, pick-ups and drifts every run.
            SvRandom.random = new Random(1);
            return started;
        }

        /// <summary>
        /// Past the splash with Start, and past the Screen Area prompt that a new storage folder
        /// opens, saving the margin as it is, to the menu.
        /// </summary>
        public static TestGame StartAtMenu(string profile = null)
        {
            TestGame game = Start(null, profile);
            game.Frames(2);
            game.Press(Buttons.Start, 2);
            game.Press(Buttons.A);
            return game;
        }

        public static SvScreenMenu Menu
        {
            get { return (SvScreenMenu)SvScreenManager.Instance.currentScreen; }
        }

        public static IList<string> MenuEntries
        {
            get { return Field<IList<string>>(Menu, "MenuEntriesText"); }
        }

        public static string MenuPanel
        {
            get { return Field<object>(Menu, "ShowInfo").ToString(); }
        }

        /// <summary>
        /// Scrolls down to the entry and selects it with A.
        /// </summary>
        public void Select(string entry)
        {
            Assert.Equal("Empty", MenuPanel);
            Assert.Contains(entry, MenuEntries);
            while (MenuEntries[Field<int>(Menu, "selectedEntry")] != entry)
            {
                Press(Buttons.DPadDown);
            }
            Press(Buttons.A, 2);
        }

        /// <summary>
        /// From the menu into level 1.
        /// </summary>
        public SvScreenLevelX StartLevel()
        {
            Select("Start Game");
            return (SvScreenLevelX)SvScreenManager.Instance.currentScreen;
        }

        public bool HasEnded
        {
            get { return ended.IsSet; }
        }

        /// <summary>
        /// Runs this many frames, or fewer if the game ends.
        /// </summary>
        public void Frames(int count)
        {
            commands.Add(() => framesLeft = count);
            ManualResetEventSlim done = new ManualResetEventSlim();
            commands.Add(done.Set);
            WaitHandle.WaitAny(new[] { done.WaitHandle, ended.WaitHandle }, TimeSpan.FromMinutes(2));
            if (failure != null) throw new Exception("The game failed", failure);
        }

        public void Seconds(double seconds)
        {
            Frames((int)(seconds * 60));
        }

        /// <summary>
        /// Holds the buttons and stick for the frames given.
        /// </summary>
        public void Hold(Buttons buttons, int frames, Vector2 stick = default(Vector2))
        {
            Pad.SetState(new GamePadState(stick, Vector2.Zero, 0, 0, buttons));
            Frames(frames);
            Pad.SetState(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, 0));
        }

        /// <summary>
        /// Presses and lets go, then lets the menu animation settle.
        /// </summary>
        public void Press(Buttons buttons, int framesAfter = 40)
        {
            Hold(buttons, 1);
            Frames(framesAfter);
        }

        /// <summary>
        /// Leaves the game as a closed window does, so the loop ends.
        /// </summary>
        public void Close()
        {
            if (!HasEnded)
            {
                commands.Add(Exit);
                Frames(1);
                ended.Wait(TimeSpan.FromMinutes(1));
            }
            // The sessions of the network stand-in outlive a game in this process.
            if (SvScores.highScores.network.session != null) SvScores.highScores.network.session.Dispose();
        }

        protected override void Update(GameTime gameTime)
        {
            while (framesLeft == 0)
            {
                commands.Take()();
            }
            framesLeft--;
            time = new GameTime(time.TotalGameTime + Step, Step);
            base.Update(time);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(time);
        }

        /// <summary>
        /// Runs frames until the condition holds, for what the storage thread does meanwhile.
        /// </summary>
        public void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Frames(1);
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// A private field of the game's own classes, for what a player sees but no member tells.
        /// An owner that is a Type gives its static field.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(name, flags).GetValue(owner is Type ? null : owner);
        }
    }
}
