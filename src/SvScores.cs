/*
 * Holds the game's scoring and status display in static state shared by every caller: lives,
 * score, health, shields, antiparticals, the HUD textures and a list of floating score pop-ups.
 * LoadContent has to run first, because it loads the textures, places the HUD rectangles inside
 * the title safe area and then calls StartGame to reset the counters and begin the level. During
 * play, AddScore, AddDamage, AddPowerUp and AddHealthPoints change the counters; each frame Update
 * ages and drops pop-ups, and Draw paints the pop-ups and then the HUD. SvScorePartical is a
 * single drifting, shrinking pop-up, and HashSet is a chained hash set that compares items by
 * reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    public class SvScores
    {
        /// <summary>
        /// Full health; StartGame fills to it, AddHealthPoints caps at it, and Draw measures the
        /// bar and its colour thresholds against it.
        /// </summary>
        public static long MAX_HP = 10000;

        //  Display textures of the score pop-ups
        private static Texture2D[] scoreTexture = new Texture2D[6];

        //  Rectangle of the play area
        private static Rectangle _playRect;

        private static Texture2D numberTexture;

        private static Texture2D hpHolderTexture;

        private static Texture2D hpHolderRedTexture;

        private static Texture2D hpGreenTexture;

        private static Texture2D hpRedTexture;

        private static Rectangle hpHolderRect;

        private static Rectangle hpBarRect;

        private static Texture2D enemiesTexture;

        /// <summary>
        /// Live pop-ups; AddScore appends and Update removes those whose three-second life has run
        /// out.
        /// </summary>
        private static List<SvScorePartical> scoreOnScreenList = new List<SvScorePartical>();

        public static long playerLifes;                   //  Current number of lives
        public static long playerScore;                   //  Current player score
        public static long playerHealthPoints;
        public static long playerShields;
        public static long playerAntiparicals;

        /// <summary>
        /// Not assigned in this file; it must be set before GameOver runs or the call fails on
        /// null.
        /// </summary>
        public static SvHighScores highScores;

        /// <summary>
        /// Load texture and scorePixel content  
        /// </summary>
        /// <param name="content">ContentManager</param>
        /// <param name="playRect">Rectangle, the play area</param>
        /// <param name="userLevel">long, the starting level</param>
        /// <param name="userScore">long, the starting score</param>
        public static void LoadContent(ContentManager content, ref Rectangle playRect, long userLevel, long userScore)
        {
            // Kept so every pop-up created later in AddScore can wrap its position around the same
            // play area.
            _playRect = playRect;

            //Load the texture types
            numberTexture = content.Load<Texture2D>("Misc/Numbers");

            hpHolderTexture = content.Load<Texture2D>("Misc/HpHolder");

            hpHolderRedTexture = content.Load<Texture2D>("Misc/HpHolderRed");

            hpGreenTexture = content.Load<Texture2D>("Misc/HpGreen");

            hpRedTexture = content.Load<Texture2D>("Misc/HpRed");

            enemiesTexture = content.Load<Texture2D>("Misc/PixelRed");

            // The slot order must match AddScore's mapping: slot 0 is 10 points, 1 is 15, 2 is 20,
            // 3 is 25, 4 is 30, 5 is 50.
            scoreTexture[0] = content.Load<Texture2D>("Scores/10_Points");
            scoreTexture[1] = content.Load<Texture2D>("Scores/15_Points");
            scoreTexture[2] = content.Load<Texture2D>("Scores/20_Points");
            scoreTexture[3] = content.Load<Texture2D>("Scores/25_Points");
            scoreTexture[4] = content.Load<Texture2D>("Scores/30_Points");
            scoreTexture[5] = content.Load<Texture2D>("Scores/50_Points");

            // The 70x70 holder sits 10 pixels inside the safe area; the 300-wide bar starts 20
            // pixels further right, so the holder overlaps the bar's left end.
            hpHolderRect = new Rectangle(SvScreenManager.Instance.titleSafeArea.X + 10, SvScreenManager.Instance.titleSafeArea.Y + 10,  70, 70);
            hpBarRect = new Rectangle(SvScreenManager.Instance.titleSafeArea.X + 30, SvScreenManager.Instance.titleSafeArea.Y + 10, 300, 70);

            // Runs after the rectangles are set, because StartGame only resets counters and does
            // not touch the HUD layout.
            StartGame(userLevel, userScore);
        }

        /// <summary>
        /// Resets the counters to a fresh run (one life, full health, three shields, three
        /// antiparticals) while keeping the score passed in, then starts the requested level.
        /// </summary>
        public static void StartGame(long userLevel, long userScore)
        {
            playerLifes = 1;
            playerScore = userScore;
            playerHealthPoints = MAX_HP;
            playerShields = 3;
            playerAntiparicals = 3;

            SvLevels.InitLevel(userLevel);
        }

        public static void GameOver()
        {
            highScores.AddHighscore(playerScore, SvLevels.levelNumber);
        }

        /// <summary>
        /// Add a scorePixel to the gameplay area
        /// </summary>
        /// <param name="startBkgPos">Vector2</param>
        /// <param name="HitScore">long</param>
        public static void AddScore(Vector2 startBkgPos, long HitScore)
        {
            // The full amount is added at once; the loop below only decides which pop-up images
            // show it.
            playerScore += HitScore;

            long HitTexture,index=0;

            // Splits the hit into pop-ups greedily, largest first. For 85: 50 leaves 35, 30 leaves
            // 5, and the last branch takes 10 and leaves -5, so three pop-ups (slots 5, 4, 0)
            // appear. Any remainder under 10 still yields a 10-point image, and zero or negative
            // hits yield none.
            while (HitScore > 0)
            {
                if (HitScore >= 50)
                {
                    HitTexture = 5;
                    HitScore -= 50;
                }
                else if (HitScore >= 30)
                {
                    HitTexture = 4;
                    HitScore -= 30;
                }
                else if (HitScore >= 25)
                {
                    HitTexture = 3;
                    HitScore -= 25;
                }
                else if (HitScore >= 20)
                {
                    HitTexture = 2;
                    HitScore -= 20;
                }
                else if (HitScore >= 15)
                {
                    HitTexture = 1;
                    HitScore -= 15;
                }
                else
                {
                    HitTexture = 0;
                    HitScore -= 10;
                }

                scoreOnScreenList.Add(new SvScorePartical(startBkgPos, ref scoreTexture[HitTexture], _playRect, SvRandom.random, index++));
            }
        }
        /// <summary>
        /// Subtract damage from the player's health points
        /// </summary>
        public static bool AddDamage(long HitDamage)
        {
            // Returns true when the hit drops health below 1, with health clamped to 0; for
            // example 300 damage at 300 HP gives 0 and true.
            playerHealthPoints -= HitDamage;

            if (playerHealthPoints < 1)
            {
                playerHealthPoints = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Apply a collected power-up
        /// </summary>
        public static void AddPowerUp(Vector2 startBkgPos, long PowerUp)
        {
            // Values 1 and 2 heal 1000 and 500; 3 and 4 add a shield or an antiparticle up to a
            // cap of 6 and otherwise turn into a 200 HP heal. Any other value does nothing.
            if (PowerUp == 1)
            {
                AddHealthPoints(1000);

                NorroFenPlayList.PlaySoundEffektPlayList("powerup_hp");
            }
            else if (PowerUp == 2)
            {
                AddHealthPoints(500);

                NorroFenPlayList.PlaySoundEffektPlayList("powerup_hp");
            }
            else if (PowerUp == 3)
            {
                if (playerShields < 6)
                {
                    playerShields++;

                    NorroFenPlayList.PlaySoundEffektPlayList("powerup_shield");
                }
                else
                {
                    AddHealthPoints(200);

                    NorroFenPlayList.PlaySoundEffektPlayList("powerup_hp");
                }
            }
            else if (PowerUp == 4)
            {
                if (playerAntiparicals < 6)
                {
                    playerAntiparicals++;

                    NorroFenPlayList.PlaySoundEffektPlayList("powerup_attack");
                }
                else
                {
                    AddHealthPoints(200);

                    NorroFenPlayList.PlaySoundEffektPlayList("powerup_hp");
                }
            }
        }

        /// <summary>
        /// Add HP to the player
        /// </summary>
        public static void AddHealthPoints(long healthPoints)
        {
            // Capped at MAX_HP, so 9500 plus 1000 becomes 10000.
            playerHealthPoints += healthPoints;
            if (playerHealthPoints > MAX_HP)
                playerHealthPoints = MAX_HP;
        }

        /// <summary>
        /// Update the scorePixel
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public static void Update(GameTime gameTime, ref Rectangle viewRect)
        {
            // Expired pop-ups are gathered first and removed afterwards, because removing from a
            // List while a foreach walks it throws.
            List<SvScorePartical> removeList = new List<SvScorePartical>();
            foreach (SvScorePartical tempscorePixel in scoreOnScreenList)
            {
                if (tempscorePixel.Update(gameTime, viewRect) == true)
                {
                    removeList.Add(tempscorePixel);
                }
            }

            foreach (SvScorePartical removeScore in removeList)
            {
                scoreOnScreenList.Remove(removeScore);
            }
        }

        /// <summary>
        /// Draw the score pop-ups and the status display according to the viewpoint
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        /// <param name="spriteBatch">SpriteBatch</param>
        /// <param name="viewRect">Rectangle</param>
        /// <param name="EnemiesLeft">long</param>
        public static void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect, long EnemiesLeft)
        {
            // Pop-ups are drawn before the HUD, so the status display sits on top of them.
            foreach (SvScorePartical tempscorePixel in scoreOnScreenList)
            {
                tempscorePixel.Draw(gameTime, spriteBatch, ref viewRect, scoreTexture);
            }

            float fontScalefactor = 0.5f;
            float menuAlpha = 1f;

            Color colorHpHelp = (new Color(10, 50, 10, 200) * 0.5f) * menuAlpha;
            Color colorHpHelpB = (new Color(10, 50, 10, 255) * 0.5f) * menuAlpha;

            Vector2 hpOrigin = new Vector2(0, SvScreenManager.Instance.currentScreen.menuFont.LineSpacing / 2 * fontScalefactor);

            // Draws the score one digit at a time from the right edge, lowest digit first; the
            // index == 0 test makes a score of 0 still show a single "0". For 305 the digits 5, 0,
            // 3 land 55, 95 and 135 pixels left of the safe area's right edge.
            long number = playerScore;
            int index = 0;
            while (number > 0 || index == 0)
            {
                // Each digit is cut from a strip of 55x98 cells, where digit d starts at x = d *
                // 55, and shrunk to 40x80 on screen.
                spriteBatch.Draw(numberTexture,
                    new Rectangle(SvScreenManager.Instance.titleSafeArea.X + SvScreenManager.Instance.titleSafeArea.Width - 55 - 40 * index, SvScreenManager.Instance.titleSafeArea.Y, 40, 80),
                    new Rectangle((int)(number % 10) * 55, 0, 55, 98), Color.White);

                number = number / 10;
                index++;
            }

            // Placed from the final index, so the label moves left as the score gains digits.
            spriteBatch.DrawString(SvScreenManager.Instance.currentScreen.menuFont, "Score:",
                new Vector2(SvScreenManager.Instance.titleSafeArea.X + SvScreenManager.Instance.titleSafeArea.Width - 55 - 40 * index - 30, SvScreenManager.Instance.titleSafeArea.Y + 16),
                colorHpHelp, 0, hpOrigin, fontScalefactor, SpriteEffects.None, 0);

            number = SvLevels.levelNumber;
            index = 0;
            // Level digits use the same layout but start nine digit slots to the left, leaving
            // room for a score of up to nine digits without overlap.
            while (number > 0 || index == 0)
            {
                spriteBatch.Draw(numberTexture,
                    new Rectangle(SvScreenManager.Instance.titleSafeArea.X + SvScreenManager.Instance.titleSafeArea.Width - 55 - 40 * (index + 9), SvScreenManager.Instance.titleSafeArea.Y, 40, 80),
                    new Rectangle((int)(number % 10) * 55, 0, 55, 98), Color.White);

                number = number / 10;
                index++;
            }

            spriteBatch.DrawString(SvScreenManager.Instance.currentScreen.menuFont, "Level:",
                new Vector2(SvScreenManager.Instance.titleSafeArea.X + SvScreenManager.Instance.titleSafeArea.Width - 55 - 40 * (index + 9) - 30, SvScreenManager.Instance.titleSafeArea.Y + 16),
                colorHpHelp, 0, hpOrigin, fontScalefactor, SpriteEffects.None, 0);

            long borderHP1 = MAX_HP;
            long borderHP2 = MAX_HP/2;
            // Health as a 0..1 fraction of MAX_HP, used for both the bar width and the colour
            // choice.
            float playerHP = (float)playerHealthPoints/MAX_HP;

            // The bar never narrows below 45 pixels; at 7500 HP the width is 45 + (int)(255 *
            // 0.75) = 45 + 191 = 236.
            int colorWidth = 45 + (int)((hpBarRect.Width - 45) * playerHP);

            // Full health draws green, below half draws red, and anything in between cross-fades
            // green into red.
            if (playerHealthPoints < borderHP1)
            {
                if (playerHealthPoints < borderHP2)
                {
                    spriteBatch.Draw(hpRedTexture, new Rectangle(hpBarRect.Left, hpBarRect.Top, colorWidth, hpBarRect.Height), Color.White);

                    spriteBatch.Draw(hpHolderRedTexture, hpHolderRect, Color.White);
                }
                else
                {
                    // Rises from 0 just under full health to 1 at the halfway mark; at 7500 HP it
                    // is (5000 - 2500) / 5000 = 0.5, so B = 127.
                    float factor = ((borderHP1 - borderHP2) - ((float)playerHealthPoints - borderHP2)) / (float)(borderHP1 - borderHP2);
                    if (factor < 0)
                        factor = 0;

                    Byte B = (Byte)(255 * factor);

                    Color colorWhite = Color.White;
                    Color colorBlack = Color.Black;

                    // All four channels are set to the same value, so the green layer fades as the
                    // red layer strengthens and the two weights add up to 255.
                    colorWhite.A = (Byte)(255 - B);
                    colorWhite.R = (Byte)(255 - B);
                    colorWhite.G = (Byte)(255 - B);
                    colorWhite.B = (Byte)(255 - B);

                    colorBlack.A = B;
                    colorBlack.R = B;
                    colorBlack.G = B;
                    colorBlack.B = B;

                    // The same rectangle is drawn twice, green then red, to blend the two
                    // textures.
                    spriteBatch.Draw(hpGreenTexture, new Rectangle(hpBarRect.Left, hpBarRect.Top, colorWidth, hpBarRect.Height), colorWhite);

                    spriteBatch.Draw(hpRedTexture, new Rectangle(hpBarRect.Left, hpBarRect.Top, colorWidth, hpBarRect.Height), colorBlack);


                    spriteBatch.Draw(hpHolderTexture, hpHolderRect, colorWhite);

                    spriteBatch.Draw(hpHolderRedTexture, hpHolderRect, colorBlack);

                }
            }
            else
            {
                spriteBatch.Draw(hpGreenTexture, new Rectangle(hpBarRect.Left, hpBarRect.Top, colorWidth, hpBarRect.Height), Color.White);

                spriteBatch.Draw(hpHolderTexture, hpHolderRect, Color.White);
            }

            spriteBatch.DrawString(SvScreenManager.Instance.currentScreen.menuFont, "HP",
                new Vector2(hpHolderRect.X + 25, hpHolderRect.Y + 28),
                colorHpHelpB, 0, hpOrigin, fontScalefactor, SpriteEffects.None, 0);

            index = 0;
            // Icons are stacked 10 pixels apart downward, and (index & 1) shifts every second one
            // 5 pixels right to give a zigzag.
            while (index < playerShields)
            {
                spriteBatch.Draw(SvPowerUp.powerupTextureShield,
                    new Rectangle(hpBarRect.Left + 20 + hpBarRect.Width + (index & 1) * 5, hpBarRect.Y + 13 + index * 10, 20, 20),
                    Color.White);

                index++;
            }
            


            index = 0;
            // Same stacking as the shields, in a column 30 pixels further right.
            while (index < playerAntiparicals)
            {
                spriteBatch.Draw(SvPowerUp.powerupTextureAttack,
                    new Rectangle(hpBarRect.Left + 20 + hpBarRect.Width + 30 + (index & 1) * 5, hpBarRect.Y + 13 + index * 10, 20, 20),
                    Color.White);

                index++;
            }

            spriteBatch.DrawString(SvScreenManager.Instance.currentScreen.menuFont, "Shield Attack",
                new Vector2(hpBarRect.Left + 20 + hpBarRect.Width - 25, hpBarRect.Y),
                colorHpHelp, 0, hpOrigin, fontScalefactor, SpriteEffects.None, 0);

            
            index = 0;
            // Shows only the lives beyond the one in play, so one life draws no icons.
            while (index < playerLifes - 1)
            {
                spriteBatch.Draw(SvPlayer.playerTexture[0],
                    new Rectangle(hpBarRect.Left + 20 + hpBarRect.Width + 100 + (index & 1) * 5, hpBarRect.Y + 13 + index * 10, 20, 20),
                    Color.White);

                index++;
            }
            spriteBatch.DrawString(SvScreenManager.Instance.currentScreen.menuFont, (SvLevels.trialMode == true) ? "Extra Lifes  Trial Game" : "Extra Lifes",
                new Vector2(hpBarRect.Left + 20 + hpBarRect.Width + 100, hpBarRect.Y),
                colorHpHelp, 0, hpOrigin, fontScalefactor, SpriteEffects.None, 0);


            // Enemy counts above 200 are clamped, so the bar width stays inside the view.
            if (EnemiesLeft > 200)
                EnemiesLeft = 200;

            // The bar spans the view width minus both side margins in proportion to EnemiesLeft /
            // 200; with 100 left it is half that width.
            spriteBatch.Draw(enemiesTexture, new Rectangle(hpHolderRect.X, viewRect.Height - hpHolderRect.Y - 10, (int)(((viewRect.Width - hpHolderRect.X * 2) * EnemiesLeft) / 200), 10), Color.White * 0.5f);
            
            spriteBatch.DrawString(SvScreenManager.Instance.currentScreen.menuFont, "Level Complete",
                new Vector2(hpHolderRect.X, viewRect.Height - hpHolderRect.Y - 27),
                (new Color(255, 64, 30, 255) * 0.5f) * menuAlpha, 0, hpOrigin, fontScalefactor, SpriteEffects.None, 0);

        }
    }

    /// <summary>
    /// A single score image that drifts in a random direction, wraps around the play area, shrinks
    /// and expires three seconds after its first update.
    /// </summary>
    public class SvScorePartical
    {
        private const float MAXSPEED = 7.0f;
        private const float MOVERESPONSE = 0.01f;
        private Rectangle _playRect;

        //  Display texture of the scorePixel
        private Texture2D _scoreTexture;

        //  Display rectangle of the scorePixel
        private Rectangle scoreRect;
        //  Background position of the scorePixel
        private Vector2 scoreBkgPos;
        //  Current scorePixel speed (per second)
        private Vector2 scoreSpeed;
        //  Current scorePixel rotation
        private float scoreRotation;

        //  Current scorePixel rotation speed (per second)
        private float scoreRotationAcc;

        private float scoreSize;

        private long StartTicks;

        /// <summary>
        /// The random speed puts each component in [-3.5, 3.5).
        /// </summary>
        public SvScorePartical(Vector2 startBkgPos, ref Texture2D scoreTexture, Rectangle playRect, Random random, long index)
        {
            _playRect = playRect;
            _scoreTexture = scoreTexture;

            scoreRect = new Rectangle(0, 0, scoreTexture.Width, scoreTexture.Height);

            scoreBkgPos = new Vector2(startBkgPos.X, startBkgPos.Y);

            //Random scorePixel speed
            scoreSpeed = new Vector2((float)(random.NextDouble() * MAXSPEED - MAXSPEED/2.0), (float)(random.NextDouble() * MAXSPEED - MAXSPEED/2.0));

            scoreRotation = 0;
            scoreRotationAcc = 0;
            scoreSize = 1;

            StartTicks = 0;
        }

        /// <summary>
        /// Returns true once the pop-up is more than three seconds past its first update, telling
        /// SvScores.Update to drop it.
        /// </summary>
        public bool Update(GameTime gameTime, Rectangle viewRect)
        {
            // The start time is taken on the first Update rather than in the constructor, since
            // the constructor has no GameTime.
            if (StartTicks == 0)
            {
                StartTicks = gameTime.TotalGameTime.Ticks;
            }
            else if (gameTime.TotalGameTime.Ticks - StartTicks > 3 * TimeSpan.TicksPerSecond)
            {
                return true;
            }

            // Movement scales with elapsed milliseconds; at speed 3.5 a pop-up moves 3.5 * 0.01 *
            // 1000 = 35 units per second.
            scoreBkgPos.X = scoreBkgPos.X + scoreSpeed.X * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds;
            scoreBkgPos.Y = scoreBkgPos.Y + scoreSpeed.Y * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds;

            // Positions wrap around the play area, so something leaving one edge comes back on the
            // opposite edge.
            if (scoreBkgPos.X < 0)
                scoreBkgPos.X = scoreBkgPos.X + _playRect.Width;
            else if (scoreBkgPos.X >= _playRect.Width)
                scoreBkgPos.X = scoreBkgPos.X - _playRect.Width;

            if (scoreBkgPos.Y < 0)
                scoreBkgPos.Y = scoreBkgPos.Y + _playRect.Height;
            else if (scoreBkgPos.Y >= _playRect.Height)
                scoreBkgPos.Y = scoreBkgPos.Y - _playRect.Height;

            // Shrinks by 1/3000 per millisecond, so the scale falls from 1 to about 0 over the
            // three-second life.
            scoreSize -= (float)(gameTime.ElapsedGameTime.Milliseconds) / 3000;
            scoreRotation += scoreRotationAcc * (float)(gameTime.ElapsedGameTime.TotalMilliseconds/2000);

            return false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect, Texture2D[] scoreTextureArray)
        {
            scoreRect.X = (int)scoreBkgPos.X - viewRect.X;
            scoreRect.Y = (int)scoreBkgPos.Y - viewRect.Y;

            int x = viewRect.Width / 2;
            int y = viewRect.Height / 2;

            // When the view sits near one edge of the wrapping play area and the pop-up is near
            // the other, the screen position is shifted by a full play-area width so it appears
            // beside the view rather than a world away.
            if (viewRect.X < x && scoreBkgPos.X > _playRect.Width + viewRect.X - x)
                scoreRect.X = scoreRect.X - _playRect.Width;
            else if (viewRect.X > _playRect.Width - x * 3 && scoreBkgPos.X < x)
                scoreRect.X = scoreRect.X + _playRect.Width;

            if (viewRect.Y < y && scoreBkgPos.Y > _playRect.Height + viewRect.Y - y)
                scoreRect.Y = scoreRect.Y - _playRect.Height;
            else if (viewRect.Y > _playRect.Height - y * 3 && scoreBkgPos.Y < y)
                scoreRect.Y = scoreRect.Y + _playRect.Height;

            // Drawn around the texture's centre, so the rotation and shrinking keep the image
            // centred on its position.
            spriteBatch.Draw(
                _scoreTexture,
                new Vector2(scoreRect.X, scoreRect.Y),
                null, Color.White,
                scoreRotation, new Vector2(scoreRect.Width / 2, scoreRect.Height / 2),
                scoreSize, SpriteEffects.None, 0);

        }
    }



    /// <summary>
    /// Hash set with separate chaining that matches items by hash code and reference equality;
    /// buckets never grow, so chains lengthen as items are added.
    /// </summary>
    public class HashSet<T> : IEnumerable<T> where T : class
    {
        class Link
        {
            internal int hash;
            internal T t;
            internal Link next;
        }
        
        Link[] hashArray;
        
        public HashSet() : this(256) { }
        
        public HashSet(int cap) {
            // The length must be a power of two so that hc & (length - 1) yields a valid bucket,
            // negative hash codes included; with 256 the mask is 255.
            if (cap <= 0 || (cap & (cap - 1)) != 0) 
                throw new ArgumentException("Capacity must be a power of two");
            hashArray = new Link[cap];
        }
        
        public void Clear() {
            // Drops every item by swapping in a fresh 256-bucket array.
            hashArray = new Link[256];
        }
        
        public bool Member(T t) {
            int hc = t.GetHashCode(), index = hc & (hashArray.Length - 1);
            
            for (Link l = hashArray[index]; l != null; l = l.next) {
                // The == on a class-constrained T compares references, so an equal but distinct
                // object is not treated as a member.
                if (l.hash == hc && l.t == t) return true;
            }
            return false;
        }
        
        public bool Add(T t) {
            int hc = t.GetHashCode(), index = hc & (hashArray.Length - 1);
            // Takes a reference to the bucket slot so MaybeInsert can write a new link straight
            // into the array.
            var h = hashArray; // force copy ref.
            return MaybeInsert(ref h[index], hc, t);
        }
        
        /// <summary>
        /// Walks the chain by ref and appends at the first null link, which is either the bucket
        /// slot or a next field; returns false without inserting when the same reference is already
        /// present.
        /// </summary>
        static bool MaybeInsert(ref Link l, int hc, T t) {
            if (l == null) {
                l = new Link(); l.hash = hc; l.t = t;
                return true;
            } else if (l.hash == hc && l.t == t) {
                return false;
            } else return MaybeInsert(ref l.next, hc, t);
        }
        
        struct ValueEnumerator : IEnumerator<T> {
            Link[] ar;
            int n;
            Link l;
            internal ValueEnumerator(Link[] a) {   this.ar = a;   n = 0;   l = null;   }
            public T Current     { get { return l.t; } }
            public void Dispose() {}
            object IEnumerator.Current
                                 { get { return l.t; } }
            /// <summary>
            /// First steps along the current chain, then skips empty buckets; it returns false once
            /// every bucket has been visited.
            /// </summary>
            public bool MoveNext() {
                if (l != null) l = l.next;
                while (l == null && n < ar.Length) { l = ar[n]; ++n; }
                return l != null;
            }
            public void Reset() { l = null; n = 0; }
        }
        
        /// <summary>
        /// The enumerator keeps the array it was given, so a Clear during enumeration leaves it
        /// walking the old buckets.
        /// </summary>
        public IEnumerator<T> GetEnumerator() { return new ValueEnumerator(hashArray); }
        
        IEnumerator IEnumerable.GetEnumerator() { return new ValueEnumerator(hashArray); }
    }
}
