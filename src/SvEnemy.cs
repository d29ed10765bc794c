/*
 * Runs one enemy in a play field whose edges wrap around, from spawning through movement,
 * collisions and drawing. LoadContent stores the play rectangle and textures and resets the shared
 * counters, so it has to run before any enemy is built. EnemyNewCheck limits how often a spawn may
 * happen. The main constructor then picks a type from the level's remaining counts, and EnemyInit
 * fills in that type's state. The copy constructor makes offspring of types 10, 11 and 20. Update
 * moves, steers, ages, resizes and collides the enemy, returning its score on a kill, and Draw
 * renders it with a wrap offset. The statics enemyGrowsMax, growsGroupId and SvEnemies.enemyGrows
 * are shared by every instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace NorroFen
{

public class SvEnemy
{
    /// <summary>
    /// Each Update adds speed * 0.005 * elapsed milliseconds to the position, so a speed of 20 over
    /// a 16 ms frame moves 1.6 units.
    /// </summary>
    const float MOVERESPONSE = 0.005f;
    /// <summary>
    /// Types below 10 start with a random speed between -20 and +20 on each axis. Types 10 and 11
    /// use half that range, -10 to +10.
    /// </summary>
    const float MAXSPEED = 40;
    /// <summary>
    /// Exclusive upper bound for the speed of type 20: Next(40, 50) gives a magnitude of 40 to 49.
    /// </summary>
    const int MAXSPEED_RAIN = 50;
    /// <summary>
    /// Steering step used while the speed already points toward the target.
    /// </summary>
    const float ACCSEARCH      = 0.005f;
    /// <summary>
    /// Larger step used when steering away from a target, or when reversing a speed that points the
    /// wrong way.
    /// </summary>
    const float ACCSEARCH_TURN = 0.008f;
    const float ACCRUN = 0.008f;
    /// <summary>
    /// Regeneration cap for type 5, and the starting HP of type 20.
    /// </summary>
    const long ENEMY_MAX_HP = 2000;

    /// <summary>
    /// Only Width and Height are read, as the size that positions wrap at.
    /// </summary>
    static Rectangle _playRect;

    // Enemy res
    static Texture2D enemyTexture1;
    static Texture2D enemyTexture2;
    static Texture2D enemyTexture3;
    static Texture2D enemyTexture4;
    static Texture2D enemyTexture5;
    static Texture2D enemyTexture10;
    static Texture2D enemyTexture11;
    static Texture2D enemyTexture20;

    /// <summary>
    /// Set by LoadContent so that the first EnemyNewCheck starts both spawn timers at the current
    /// game time rather than at zero.
    /// </summary>
    static bool initGameTime;
    /// <summary>
    /// Both timers hold game time in ticks.
    /// </summary>
    static long lastNewEnemyTime;
    static long  lastSlowNewEnemyTime;

    /// <summary>
    /// Shared countdown of splits left for the current type 10/11 group. Each copy of a type 10 or
    /// 11 lowers it, and while it is nonzero the constructor does not offer types 10 or 11.
    /// </summary>
    public static long enemyGrowsMax;
    /// <summary>
    /// Bumped each time a new type 10/11 group starts. Update runs the grow timer only for enemies
    /// whose enemyGrowsGroupId equals it, so older groups stop growing.
    /// </summary>
    public static long growsGroupId;

    // enemy state
    public int enemyType;
    /// <summary>
    /// Scale on the collision radius: 0.7 for type 3 and 1 for every other type.
    /// </summary>
    float enemyHitRadiusAdjust;
    /// <summary>
    /// Width and Height come from the texture. Draw overwrites X and Y with the screen position
    /// each frame.
    /// </summary>
    Rectangle enemyRect;
    /// <summary>
    /// Half the texture size, used as the sprite origin and as the base collision radius.
    /// </summary>
    Rectangle enemyHalfRect;
    /// <summary>
    /// Position in play-field coordinates, kept in [0, width) and [0, height) by the wrap in
    /// Update.
    /// </summary>
    public Vector2 enemyBkgPos;
    /// <summary>
    /// Steering reads only the absolute value of each axis, so the sign does not matter.
    /// </summary>
    Vector2 enemySpeedMax;
    Vector2 enemySpeed;
    /// <summary>
    /// Rotation grows by enemyRotationAcc radians per 2000 ms of game time.
    /// </summary>
    float enemyRotation;
    float enemyRotationAcc;
    /// <summary>
    /// enemySize is the final draw and collision scale, rebuilt each Update. enemySizeStart is the
    /// fade factor, 0.05 to 1 on spawn and then down to 0 while dying. enemySizeTime is the phase
    /// of the cosine pulse, and enemySizeTimeAcc is its rate.
    /// </summary>
    float enemySize;
    float enemySizeStart;
    float enemySizeTimeAcc;
    float enemySizeTime;
    /// <summary>
    /// Returned from Update or HitPowerUps when this enemy is killed by a hit.
    /// </summary>
    long  enemyScore;
    /// <summary>
    /// enemyDamage rises by one per Update up to enemyDamageMax. It is handed to the player through
    /// HitDamage on contact and then reset.
    /// </summary>
    long  enemyDamageMax;
    long  enemyDamage;
    /// <summary>
    /// EnemyInit sets it to 0. Any nonzero value makes the enemy chase the player at any distance
    /// instead of only within 400.
    /// </summary>
    public int enemyPlayerSearch;

    // type 10 - 11
    long enemyGrowsStart;
    /// <summary>
    /// Countdown in milliseconds until this enemy claims the shared SvEnemies.enemyGrows slot.
    /// </summary>
    long enemyGrows;
    public long enemyGrowsGroupId;
    /// <summary>
    /// The enemy this copy was split from. Update keeps the copy within a short band around it.
    /// </summary>
    public SvEnemy enemyReference;

    // type 5
    float enemyHp;
    /// <summary>
    /// HP damage still to be applied. Type 5 drains it by 20 per Update.
    /// </summary>
    float enemyHpDecrease;

    // type 20
    long enemyTimeToLive;
    /// <summary>
    /// Fade-out factor. It is set to 1 when the time to live runs out, falls to 0 over 4000 ms, and
    /// then the enemy is flagged killed.
    /// </summary>
    float enemyStartDying;


    /// <summary>
    /// Latch that stops one player attack state from hitting more than once. It clears when the
    /// player leaves that state.
    /// </summary>
    bool hitOnce = false;
    /// <summary>
    /// Same latch for power-up overlap. It clears on the first update where the power-ups no longer
    /// overlap.
    /// </summary>
    bool hitOncePwrup = false;

    /// <summary>
    /// Set when a hit kills the enemy or when its fade-out ends.
    /// </summary>
    public bool enemyKilled = false;

    /// <summary>
    /// Rectangle is a struct, so the play size is copied here. Later changes to the caller's
    /// rectangle are not seen. EnemyInit reads these textures and _playRect.
    /// </summary>
    public static void LoadContent(ContentManager content, ref Rectangle playRect)
    {
        _playRect = playRect;

        enemyTexture1 = content.Load<Texture2D>("Enemies/Bacteria_01");
        enemyTexture2 = content.Load<Texture2D>("Enemies/Bacteria_02");
        enemyTexture3 = content.Load<Texture2D>("Enemies/Bacteria_03");
        enemyTexture4 = content.Load<Texture2D>("Enemies/Bacteria_04");
        enemyTexture5 = content.Load<Texture2D>("Enemies/Bacteria_05");
        enemyTexture10 = content.Load<Texture2D>("Enemies/Bacteria_10");
        enemyTexture11 = content.Load<Texture2D>("Enemies/Bacteria_11");
        enemyTexture20 = content.Load<Texture2D>("Enemies/Bacteria_20");

        initGameTime = true;
        enemyGrowsMax = 0;
        growsGroupId = 0;
    }


    //
    // time functions
    //

    public static bool EnemyNewCheck(GameTime gameTime)
    {
        // On the first call after LoadContent, both timers start from now so that no spawn fires
        // straight away.
        if (initGameTime)
        {
            lastNewEnemyTime = gameTime.TotalGameTime.Ticks;
            lastSlowNewEnemyTime = lastNewEnemyTime;
            initGameTime = false;
        }

        // bacSpeed is the spawn interval in seconds, e.g. bacSpeed 3 means a new enemy may come
        // every 3 seconds.
        if (gameTime.TotalGameTime.Ticks - lastNewEnemyTime > SvLevels.levelData.bacSpeed * TimeSpan.TicksPerSecond)
        {
            // The timer restarts at each spawn, so at most one true is returned per interval. With
            // bacSpeed 3 and a call every frame, true comes on the first frame more than 3 s after
            // the last spawn.
            lastNewEnemyTime = gameTime.TotalGameTime.Ticks;
            return true;
        }
        return false;
    }


    /// <summary>
    /// Picks one type uniformly from those the level still has left. A type with many left weighs
    /// the same as a type with one. If nothing qualifies, enemyType is -1 and EnemyInit is skipped,
    /// so the other fields keep their defaults.
    /// </summary>
    public SvEnemy(GameTime gameTime)
    {
        IList<int> spawnList = new List<int>();

        // first find quick enemies
        
        if (SvLevels.levelData.bac1Count > 0)
            spawnList.Add(1);
        if (SvLevels.levelData.bac2Count > 0)
            spawnList.Add(2);
        if (SvLevels.levelData.bac3Count > 0)
            spawnList.Add(3);
        if (SvLevels.levelData.bac4Count > 0)
            spawnList.Add(4);
        if (SvLevels.levelData.bac5Count > 0)
            spawnList.Add(5);

            
        // Slow types (10, 11, 20) only join the spawn choices once ten seconds have passed since
        // the last slow check, and that timer is reset whether or not a slow type is then picked.
        if (gameTime.TotalGameTime.Ticks - lastSlowNewEnemyTime > 10 * TimeSpan.TicksPerSecond)
        {
            // A zero count means no split group is active, so a new type 10 or 11 may start one.
            if (enemyGrowsMax == 0)
            {
                if (SvLevels.levelData.bac10Count > 0)
                    spawnList.Add(10);
                if (SvLevels.levelData.bac11Count > 0)
                    spawnList.Add(11);
            }
            if (SvLevels.levelData.bac20Count > 0)
                spawnList.Add(20);
            
            lastSlowNewEnemyTime = gameTime.TotalGameTime.Ticks;
        }
                
        
        if (spawnList.Count > 0)
        {
            // Next(Count) gives an index from 0 to Count-1. With the list {1, 3, 20}, each type
            // has a 1/3 chance.
            int index = SvRandom.random.Next(spawnList.Count);
            enemyType = spawnList[index];
            EnemyInit();
        }
        else
        {
            enemyType = -1;
        }
        
    }

    /// <summary>
    /// Clones every field of BaseEnemy and then changes a few per type. indexDubicated is read only
    /// for type 20, as the pair index into SvLevels.bac20Positions.
    /// </summary>
    public SvEnemy(SvEnemy BaseEnemy, int indexDubicated)
    {
        // Copy all vars from BaseEnemy
        enemyType           = BaseEnemy.enemyType;
        enemyHitRadiusAdjust = BaseEnemy.enemyHitRadiusAdjust;
        enemyRect           = BaseEnemy.enemyRect;
        enemyHalfRect       = BaseEnemy.enemyHalfRect;
        enemyBkgPos         = BaseEnemy.enemyBkgPos;
        enemySpeedMax       = BaseEnemy.enemySpeedMax;
        enemyRotation       = BaseEnemy.enemyRotation;
        enemyRotationAcc    = BaseEnemy.enemyRotationAcc;
        enemySize           = BaseEnemy.enemySize;
        enemySizeStart      = BaseEnemy.enemySizeStart;
        enemySizeTime       = BaseEnemy.enemySizeTime;
        enemySizeTimeAcc    = BaseEnemy.enemySizeTimeAcc;
        enemyScore          = BaseEnemy.enemyScore;
        enemyDamageMax      = BaseEnemy.enemyDamageMax;
        enemyDamage         = BaseEnemy.enemyDamage;
        enemyPlayerSearch   = BaseEnemy.enemyPlayerSearch;

        enemyGrowsStart     = BaseEnemy.enemyGrowsStart;
        enemyGrows          = BaseEnemy.enemyGrows;
        enemyGrowsGroupId   = BaseEnemy.enemyGrowsGroupId;
        enemyReference      = BaseEnemy.enemyReference;

        enemySpeed          = BaseEnemy.enemySpeed;


        enemyHp             = BaseEnemy.enemyHp;
        enemyHpDecrease     = BaseEnemy.enemyHpDecrease;

        enemyTimeToLive     = BaseEnemy.enemyTimeToLive;
        enemyStartDying     = BaseEnemy.enemyStartDying;

        hitOnce             = BaseEnemy.hitOnce;
        hitOncePwrup        = BaseEnemy.hitOncePwrup;
        enemyKilled         = BaseEnemy.enemyKilled;
        


        // Modify variable for the dublicated enemy type
        switch (enemyType)
        {
            // type 10 - 11 split into 2 smaller enemies
            case 10:
            case 11:
                // The split gets its own pulse rate, spin and speed so it drifts away from
                // BaseEnemy, which becomes the anchor it steers around.
                if (enemyGrowsStart > 0)
                {
                    // set this enemy starting grows after split
                    enemyReference = BaseEnemy;
                    enemyGrows = enemyGrowsStart;
                    // The size pulse rate ranges from 1.0 to 1.2475 and the spin from -1.0 to
                    // +0.98.
                    enemySizeTimeAcc    = (SvRandom.random.Next(100) / 400.0f) + 1.0f;
                    enemyRotationAcc    = (SvRandom.random.Next(100) / 50.0f) - 1.0f;
                    // New speed on each axis between -20 and +20, which also becomes the copy's
                    // steering limit.
                    enemySpeed = new Vector2((float)(SvRandom.random.NextDouble() * MAXSPEED) - (MAXSPEED / 2), (float)(SvRandom.random.NextDouble() * MAXSPEED) - (MAXSPEED / 2));
                    enemySpeedMax = enemySpeed;
                }
                // This runs for every type 10 or 11 copy. Once the count reaches 0, the
                // constructor may offer types 10 and 11 again.
                enemyGrowsMax--;
                break;


            case 20:
                // Adds 0 to 1.98 to the spin inherited from the base.
                enemyRotationAcc += SvRandom.random.Next(0, 100) / 50.0f;
                // Offset by table entries 2*i and 2*i+1, scaled by 1.5; index 2 reads entries 4
                // and 5.
                enemyBkgPos.X += SvLevels.bac20Positions[indexDubicated * 2 + 0] * 1.5f;
                enemyBkgPos.Y += SvLevels.bac20Positions[indexDubicated * 2 + 1] * 1.5f;
                // Next(100)/10 gives 0.0 to 9.9, so this adds between -5.0 and +4.9 to each axis.
                enemySpeed.X += SvRandom.random.Next(100) / 10.0f - 5.0f;
                enemySpeed.Y += SvRandom.random.Next(100) / 10.0f - 5.0f;
                break;
        }
    }

    /// <summary>
    /// Fills every field for a new enemy of enemyType and uses up one of the level's count for that
    /// type. Any unlisted type falls to the default branches and is set up as type 1.
    /// </summary>
    void EnemyInit()
    {
        // Enemies that start in the center
        Texture2D enemyTexture = null;
        switch (enemyType)
        {
            case 1:
            default:
                enemyTexture = enemyTexture1;
                SvLevels.levelData.bac1Count--;
                break;
            case 2:
                enemyTexture = enemyTexture2;
                SvLevels.levelData.bac2Count--;
                break;
            case 3:
                enemyTexture = enemyTexture3;
                SvLevels.levelData.bac3Count--;
                break;
            case 4:
                enemyTexture = enemyTexture4;
                SvLevels.levelData.bac4Count--;
                break;
            case 5:
                enemyTexture = enemyTexture5;
                SvLevels.levelData.bac5Count--;
                break;
            case 10:
                enemyTexture = enemyTexture10;
                SvLevels.levelData.bac10Count--;
                break;
            case 11:
                enemyTexture = enemyTexture11;
                SvLevels.levelData.bac11Count--;
                break;
            case 20:
                enemyTexture = enemyTexture20;
                SvLevels.levelData.bac20Count--;
                break;
        }

        enemyDamage     = 0;
        enemyHitRadiusAdjust  = 1;
        enemyRect       = new Rectangle(0, 0, enemyTexture.Width, enemyTexture.Height);
        enemyHalfRect   = new Rectangle(0, 0, enemyRect.Width / 2, enemyRect.Height / 2);
        // Starts at a random point anywhere in the play field, from 0 to width-1 and 0 to
        // height-1.
        enemyBkgPos     = new Vector2(SvRandom.random.Next(_playRect.Width), SvRandom.random.Next(_playRect.Height));
        if (enemyType < 10)
        {
            // Each axis gets a speed from -20 to +20, and the steering limit is raised to at least
            // 10 per axis. For example, a rolled X speed of -3 keeps -3 as the speed, but the
            // limit becomes 10.
            enemySpeed      = new Vector2((float)(SvRandom.random.NextDouble() * MAXSPEED) - (MAXSPEED / 2), (float)(SvRandom.random.NextDouble() * MAXSPEED) - (MAXSPEED / 2));
            enemySpeedMax   = enemySpeed;
            if (Math.Abs(enemySpeedMax.X) < MAXSPEED / 4)
                enemySpeedMax.X = MAXSPEED / 4;
            if (Math.Abs(enemySpeedMax.Y) < MAXSPEED / 4)
                enemySpeedMax.Y = MAXSPEED / 4;
        }
        else  if (enemyType < 20)
        {
            // Half range, -10 to +10. The limit is not raised, so a roll near zero leaves a limit
            // near zero.
            enemySpeed      = new Vector2((float)(SvRandom.random.NextDouble() * MAXSPEED / 2) - (MAXSPEED / 2 / 2), (float)(SvRandom.random.NextDouble() * MAXSPEED / 2) - (MAXSPEED / 2 / 2));
            enemySpeedMax   = enemySpeed;
            
        }
        else  if (enemyType < 30)
        {
            // Random direction with a magnitude of 40 to 49. enemySpeedMax is left unset because
            // Update does not steer type 20.
            double angle = (SvRandom.random.NextDouble() * 2.0 * Math.PI);
            int     speed = SvRandom.random.Next(40, MAXSPEED_RAIN);
            enemySpeed = new Vector2((float)(Math.Cos(angle) * speed), (float)(Math.Sin(angle) * speed));
        }

        enemySize           = 1;
        // 0.05 starts the fade-in, which Update raises to 1.
        enemySizeStart      = 0.05f;
        enemySizeTime       = 1;
        // The pulse rate ranges from 1.0 to 1.2475 and the spin from -1.0 to +0.98.
        enemySizeTimeAcc    = (SvRandom.random.Next(100) / 400.0f) + 1.0f;
        enemyRotation       = 1;
        enemyRotationAcc    = (SvRandom.random.Next(100) / 50.0f) - 1.0f;
        enemyPlayerSearch   = 0;
        enemyGrowsStart     = 0;
        enemyGrows = 0;
        enemyGrowsGroupId = 0;
        enemyReference      = null;
        enemyKilled         = false;
        enemyHp             = 0;
        enemyHpDecrease     = 0;
        enemyTimeToLive     = 0;
        enemyStartDying     = 0;
        hitOnce             = false;
        hitOncePwrup        = false;
        // Next's upper bound is exclusive, hence the +1, so the score is a whole number from
        // ScoreMin to ScoreHigh inclusive.
        switch (enemyType)
        {
            case 1:
            default:
                enemyDamageMax  = SvLevels.bac1Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac1ScoreMin, SvLevels.bac1ScoreHigh + 1);
                break;
            case 2:
                enemyDamageMax  = SvLevels.bac2Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac2ScoreMin, SvLevels.bac2ScoreHigh + 1);
                break;
            case 3:
                enemyDamageMax  = SvLevels.bac3Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac3ScoreMin, SvLevels.bac3ScoreHigh + 1);
                // Shrinks the collision radius to 70% of the scaled half width.
                enemyHitRadiusAdjust = 0.7f;
                break;
            case 4:
                enemyDamageMax  = SvLevels.bac4Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac4ScoreMin, SvLevels.bac4ScoreHigh + 1);
                break;
            case 5:
                enemyDamageMax  = SvLevels.bac5Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac5ScoreMin, SvLevels.bac5ScoreHigh + 1);
                // Type 5 starts with 100 HP, regenerates in Update, and begins dying after 60000
                // ms.
                enemyHp         = 100.0f;
                enemyHpDecrease = 0;
                enemyTimeToLive = 60000; // 60 seconds
                break;
            case 10:
                enemyDamageMax  = SvLevels.bac10Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac10ScoreMin, SvLevels.bac10ScoreHigh + 1);
                // The first enemy of a group sets how many splits it may make and takes a fresh
                // group id. Update compares that id with growsGroupId.
                enemyGrowsStart = 2500;
                enemyGrows = enemyGrowsStart;
                if (enemyGrowsMax == 0)
                {
                    enemyGrowsMax = 30;
                    enemyGrowsGroupId = ++growsGroupId;
                }
                break;
            case 11:
                enemyDamageMax  = SvLevels.bac11Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac11ScoreMin, SvLevels.bac11ScoreHigh + 1);
                enemyGrowsStart = 1500;
                enemyGrows = enemyGrowsStart;
                if (enemyGrowsMax == 0)
                {
                    enemyGrowsMax = 40;
                    enemyGrowsGroupId = ++growsGroupId;
                }
                break;
            case 20:
                enemyDamageMax  = SvLevels.bac20Damage;
                enemyScore      = SvRandom.random.Next(SvLevels.bac20ScoreMin, SvLevels.bac20ScoreHigh + 1);
                enemySizeTimeAcc    = (SvRandom.random.Next(100) / 800.0f) + 1.0f;
                // Fast spin, from 6.0 to 7.98.
                enemyRotationAcc    = (SvRandom.random.Next(300, 400) / 50.0f);
                // Only type 5 drains enemyHpDecrease in Update. Hits on type 20 therefore do not
                // lower this HP, and the enemy leaves through its 30000 ms time to live.
                enemyHp             = ENEMY_MAX_HP;
                enemyHpDecrease     = 0;
                enemyTimeToLive     = 30000; // 30 seconds
                break;
        }
        
    }


    //
    // Hit Enemies
    //

    public long HitPowerUps(SvPowerUps powerups)
    {
        // Uses a collision radius of scaled half width. Enemies with no HP die on the first
        // overlap and return their score. Enemies with HP queue 500 damage, once per overlap
        // period.
        if (powerups.HitEnemy(enemyBkgPos, (int)(enemySize * enemyHalfRect.Width)))
        {
            if (!hitOncePwrup)
            {
                if (enemyHp <= 0)
                {
                    // killed!
                    enemyKilled = true;
                    return enemyScore;
                }
                else if (enemyHp > 0)
                {
                    enemyHpDecrease += 500.0f;
                }

                hitOncePwrup = true;
            }
        }
        else
        {
            hitOncePwrup = false;
        }

        return 0;
    }



    //
    // Update Enemy
    //

    // return score enemy killed
    public long Update(GameTime gameTime, Rectangle viewRect, SvPlayer player, ref long HitDamage, int EnemieLeftCount)
    {
        // Runs in this order: move, wrap, steer, age, rotate and resize, collide with the player,
        // then run the grow timer. It returns the score on a kill and 0 otherwise. It writes
        // HitDamage only on contact. Milliseconds is the whole-millisecond part of the frame time,
        // so a 16.7 ms frame moves as 16.
        enemyBkgPos.X += enemySpeed.X * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds;
        enemyBkgPos.Y += enemySpeed.Y * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds;

        // handles wrap arounds
        if (enemyBkgPos.X < 0)
            enemyBkgPos.X += _playRect.Width;
        else if (enemyBkgPos.X >= _playRect.Width)
            enemyBkgPos.X -= _playRect.Width;
        // One width or height is added or removed to bring the position back inside the field.
        if (enemyBkgPos.Y < 0)
            enemyBkgPos.Y += _playRect.Height;
        else if (enemyBkgPos.Y >= _playRect.Height)
            enemyBkgPos.Y -= _playRect.Height;



        // control type and direction
        switch (enemyType)
        {
            case 1: // small slow
            case 2:
            case 3: // one at a time
            case 4: // not interesting
            case 5:
            case 6:
            default:
                // While the shield is up, every enemy of these types flees when HitBoxValid
                // accepts its position with radius 0 against the player with radius 300.
                if (player.playerShieldUp > 0)
                {
                    // flys away if player sheild is up
                    if (NorroFenScreen.HitBoxValid(enemyBkgPos, 0, player.playerBkgPos, 300))
                        AccelerateFromObject(gameTime, player.playerBkgPos);
                }
                else
                {
                    if (enemyPlayerSearch != 0)
                    {
                        // While more than 5 enemies remain, a searching type 1 holds off within
                        // 100 and approaches from farther away. At 5 or fewer, it closes straight
                        // in.
                        if (enemyType == 1 && EnemieLeftCount > 5)
                        {
                            if (NorroFenScreen.HitBoxValid(enemyBkgPos, 0, player.playerBkgPos, 100))
                                AccelerateFromObject(gameTime, player.playerBkgPos);
                            else
                                AccelerateToObject(gameTime, player.playerBkgPos);
                        }
                        else
                        {
                            AccelerateToObject(gameTime, player.playerBkgPos);
                        }
                    }
                    else
                    {
                        // Without the search flag, the enemy chases only when HitBoxValid passes
                        // with radius 400.
                        if (NorroFenScreen.HitBoxValid(enemyBkgPos, 0, player.playerBkgPos, 400))
                        {
                            AccelerateToObject(gameTime, player.playerBkgPos);
                        }
                    }
                }
                break;
            case 10:    // set follow position
            case 11:    // set follow position
                // split near enemy
                if (enemyReference != null)
                {
                    // Keeps the split in a band around its anchor. It is pushed off when the
                    // radius 30 test passes and pulled back when the radius 40 test fails; in
                    // between it coasts.
                    if (NorroFenScreen.HitBoxValid(enemyBkgPos, 30, enemyReference.enemyBkgPos, 30))
                    {
                        AccelerateFromObject(gameTime, enemyReference.enemyBkgPos);
                    }
                    else if (!NorroFenScreen.HitBoxValid(enemyBkgPos, (40), enemyReference.enemyBkgPos, (40)))
                    {
                        AccelerateToObject(gameTime, enemyReference.enemyBkgPos);
                    }
                }
                break;
            // Type 20 keeps the speed it was given and is never steered.
            case 20:
                // no moving for 20
                break;
        }

        // decreases life span and remove if time is out
        if (enemyTimeToLive > 0)
        {
            // Counts down the 60000 ms of type 5 or the 30000 ms of type 20. At zero it starts the
            // fade-out from 1.
            enemyTimeToLive -= (long)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (enemyTimeToLive <= 0)
            {
                enemyStartDying = 1;
                enemyTimeToLive = 0;
            }
        }

        //
        // Control size and rotation
        //
        enemyRotation += enemyRotationAcc * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 2000.0);
        // Advances the pulse phase. A rate of 1.1 over 16 ms adds 0.176 radians.
        enemySizeTime += enemySizeTimeAcc * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 100.0);
        if (enemySizeStart < 1)
        {
            // Fades in from 0.05 to 1 in about 3800 ms.
            enemySizeStart += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 4000.0);
            if (enemySizeStart > 1)
                enemySizeStart = 1;
        }
        if (enemyStartDying > 0)
        {
            enemyStartDying -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 4000.0);
            // While dying, the fade factor tracks enemyStartDying, so the sprite shrinks to
            // nothing over 4000 ms.
            enemySizeStart = enemyStartDying;
            // remove
            if (enemyStartDying <= 0)
            {
                enemyKilled = true;
                return 0;
            }
        }
        switch (enemyType)
        {
            // not all bricks has the same size so correct for this
            case 1:
                // Base scale per type, with a cosine pulse of plus or minus 0.05.
                enemySize = 0.4f + (float)(Math.Cos(enemySizeTime) / 20.0);
                break;
            case 2: // where 3 is
                enemySize = 0.6f + (float)(Math.Cos(enemySizeTime) / 20.0);
                break;
            case 3:
                enemySize = 0.8f + (float)(Math.Cos(enemySizeTime) / 20.0);
                break;
            case 4:
                enemySize = 0.5f + (float)(Math.Cos(enemySizeTime) / 20.0);
                break;
            case 5:
                // hp control
                if (enemyHpDecrease > 0)
                {
                    // Drains 20 HP per Update, whatever the frame time. A 500 hit takes 25 updates
                    // to apply, and the enemy dies once HP goes below 0.
                    enemyHp -= 20;
                    enemyHpDecrease -= 20;
                    if (enemyHp < 0)
                    {
                        // killed!
                        enemyKilled = true;
                        return enemyScore;
                    }
                        
                    if (enemyHpDecrease < 0)
                        enemyHpDecrease = 0;
                }
                else if (enemyHp < ENEMY_MAX_HP)
                {
                    // With no damage pending, HP regenerates 0.05 per ms, which is 50 per second,
                    // up to 2000. Going from 100 to 2000 takes 38 s.
                    enemyHp += (float)(gameTime.ElapsedGameTime.TotalMilliseconds) * 0.05f;
                    if (enemyHp > ENEMY_MAX_HP)
                        enemyHp = ENEMY_MAX_HP;
                }
                
                enemySize = 0.3f + (float)(Math.Cos(enemySizeTime) / 20.0);
                // Above 100 HP the sprite swells. At 2000 HP it adds 1900/2000 * 1.7 = 1.615 to
                // the base of about 0.3.
                enemySize += (float)((enemyHp < 100) ? 0 : (enemyHp - 100) / 2000.0) * 1.7f;
                
                break;
            case 10:  // No bricks yet
            case 11:
                // Smaller pulse, plus or minus about 0.033.
                enemySize = 0.3f + (float)(Math.Cos(enemySizeTime) / 30.0);
                break;
            case 20:
                enemySize = 0.9f + (float)(Math.Cos(enemySizeTime) / 20.0);
                break;
        }
        // Applies the fade, so a fresh enemy at 0.05 draws at 5% of its size.
        enemySize *= enemySizeStart;


        // damage grows
        if (enemyDamage < enemyDamageMax)
        {
            // Damage builds by one per Update, so a longer time since the last contact gives a
            // bigger hit.
            enemyDamage++;
        }

        // collision player
        if (enemySizeStart > 0.6f)
        {
            // Hit player shooter?
            if (player.playerAnimateState == 3)
            {
                if (!hitOnce)
                {
                    // The player's radius here is 20% of its scaled half width. Enemies without HP
                    // die, and enemies with HP queue 400 damage once per attack state.
                    if (NorroFenScreen.HitBoxValid(enemyBkgPos, (int)(enemySize * enemyHitRadiusAdjust * enemyHalfRect.Width), player.playerBkgPos, (int)(player.playerHalfRect.Width * player.playerSize * 0.2f)))
                    {
                        if (enemyHp <= 0)
                        {
                            // killed!
                            enemyKilled = true;
                            return enemyScore;
                        }
                        else if (enemyHp > 0)
                        {
                            enemyHpDecrease += 400.0f;
                        }

                        hitOnce = true;
                    }
                }
            }
            else
            {
                hitOnce = false;
            }

            if (player.playerShieldUp > 0)
            {
                // hit destroy sheild
                if (NorroFenScreen.HitBoxValid(enemyBkgPos, (int)(enemySize * enemyHitRadiusAdjust * enemyHalfRect.Width), player.playerBkgPos, 20))
                {
                    if (enemyHp <= 0)
                    {
                        // killed!
                        enemyKilled = true;
                        return enemyScore;
                    }
                    else if (enemyHp > 0)
                    {
                        // A shield contact queues whole frame milliseconds / 2 in integer
                        // division, so a 16.7 ms frame queues 8.
                        enemyHpDecrease += (long)gameTime.ElapsedGameTime.TotalMilliseconds / 2;
                    }
                }
            }
            else
            {
                // hit player damage
                if (NorroFenScreen.HitBoxValid(enemyBkgPos, (int)(enemySize * enemyHitRadiusAdjust * enemyHalfRect.Width) - 10, player.playerBkgPos, 0))
                {
                    HitDamage = enemyDamage;
                    enemyDamage = 0;
                }
            }
        }


        // Handles grows
        if (growsGroupId == enemyGrowsGroupId  && enemyGrows > 0)
        {
            if (SvEnemies.enemyGrows == null)
            {

                enemyGrows -= (long)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (enemyGrows < 0)
                {
                    // Claims the slot and restarts at twice the start value, for example 5000 ms
                    // for type 10.
                    SvEnemies.enemyGrows = this;
                    enemyGrows = enemyGrowsStart * 2;               
                }
            }
            else
            {
                enemyGrows = enemyGrowsStart;
            }
        }

        return 0;
    }



    /// <summary>
    /// Pushes speed away from the position by 0.008 per millisecond per axis, up to the per axis
    /// limit; the side is worked out by NorroFenScreen's compare helpers.
    /// </summary>
    void AccelerateFromObject(GameTime gameTime, Vector2 ObjectBkgPos)
    {
        // control speed and direction of enemy, go from object pos
        if (NorroFenScreen.CompareXPosLeftRight(enemyBkgPos.X, ObjectBkgPos.X) < 0)
        {
            // The limit is checked before the step, so the speed can pass the limit by one step.
            // With a limit of 10, a speed of 9.9 and a 16 ms frame, it becomes 10.028.
            if (enemySpeed.X > -Math.Abs(enemySpeedMax.X))
                enemySpeed.X -= ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
        }
        else
        {
            if (enemySpeed.X < Math.Abs(enemySpeedMax.X))
                enemySpeed.X += ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
        }
        if (NorroFenScreen.CompareYPosUpDown(enemyBkgPos.Y, ObjectBkgPos.Y) < 0)
        {
            if (enemySpeed.Y > -Math.Abs(enemySpeedMax.Y))
                enemySpeed.Y -= ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
        }
        else
        {
            if (enemySpeed.Y < Math.Abs(enemySpeedMax.Y))
                enemySpeed.Y += ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
        }
    }

    /// <summary>
    /// Steers toward the target one axis at a time. It uses 0.008 per ms while the speed still
    /// points away, for a quicker turn, and 0.005 per ms once it points toward the target. Over 16
    /// ms those steps are 0.128 and 0.08. As in AccelerateFromObject, the limit is checked before
    /// the step.
    /// </summary>
    void AccelerateToObject(GameTime gameTime, Vector2 ObjectBkgPos)
    {
        // control speed and direction of enemy, go toward object pos
        if (NorroFenScreen.CompareXPosLeftRight(enemyBkgPos.X, ObjectBkgPos.X) > 0)
        {
            if (enemySpeed.X > -Math.Abs(enemySpeedMax.X))
            {
                if (enemySpeed.X > 0)
                    enemySpeed.X -= ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
                else
                    enemySpeed.X -= ACCSEARCH * gameTime.ElapsedGameTime.Milliseconds;
            }
        }
        else
        {
            if (enemySpeed.X < Math.Abs(enemySpeedMax.X))
            {
                if (enemySpeed.X < 0)
                    enemySpeed.X += ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
                else
                    enemySpeed.X += ACCSEARCH * gameTime.ElapsedGameTime.Milliseconds;
            }
        }
        if (NorroFenScreen.CompareYPosUpDown(enemyBkgPos.Y, ObjectBkgPos.Y) > 0)
        {
            if (enemySpeed.Y > -Math.Abs(enemySpeedMax.Y))
            {
                if (enemySpeed.Y > 0)
                    enemySpeed.Y -= ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
                else
                    enemySpeed.Y -= ACCSEARCH * gameTime.ElapsedGameTime.Milliseconds;
            }
        }
        else
        {
            if (enemySpeed.Y < Math.Abs(enemySpeedMax.Y))
            {
                if (enemySpeed.Y < 0)
                    enemySpeed.Y += ACCSEARCH_TURN * gameTime.ElapsedGameTime.Milliseconds;
                else
                    enemySpeed.Y += ACCSEARCH * gameTime.ElapsedGameTime.Milliseconds;
            }
        }
    }


    /// <summary>
    /// Uses the same type-to-texture mapping as EnemyInit, so unknown types draw as type 1.
    /// </summary>
    public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect)
    {
        Texture2D enemyTexture = null;

        switch (enemyType)
        {
            case 1:
            default:
                enemyTexture = enemyTexture1;
                break;
            case 2:
                enemyTexture = enemyTexture2;
                break;
            case 3:
                enemyTexture = enemyTexture3;
                break;
            case 4:
                enemyTexture = enemyTexture4;
                break;
            case 5:
                enemyTexture = enemyTexture5;
                break;
            case 10:
                enemyTexture = enemyTexture10;
                break;
            case 11:
                enemyTexture = enemyTexture11;
                break;
            case 20:
                enemyTexture = enemyTexture20;
                break;
        }

        // Set display position
        enemyRect.X = (int)enemyBkgPos.X - viewRect.X;
        enemyRect.Y = (int)enemyBkgPos.Y - viewRect.Y;

        // Handle wrap around screen edges
        int halfScreenX = viewRect.Width / 2;
        int halfScreenY = viewRect.Height / 2;
        // Near a field edge the enemy is drawn one field size over so it shows across the wrap.
        // With a field width of 2000 and a view 800 wide at X 100, an enemy at X 1950 passes 1950
        // > 1700 and is drawn at -150. With the view at X 1300, an enemy at X 50 is drawn at 750.
        if (viewRect.X < halfScreenX && enemyBkgPos.X > (_playRect.Width + viewRect.X - halfScreenX))
        {
            enemyRect.X -= _playRect.Width;
        }
        else if (viewRect.X > (_playRect.Width - halfScreenX * 3) && enemyBkgPos.X < halfScreenX)
        {
            enemyRect.X += _playRect.Width;
        }
        if (viewRect.Y < halfScreenY && enemyBkgPos.Y > (_playRect.Height + viewRect.Y - halfScreenY))
        {
            enemyRect.Y -= _playRect.Height;
        }
        else if (viewRect.Y > (_playRect.Height - halfScreenY * 3) && enemyBkgPos.Y < halfScreenY)
        {
            enemyRect.Y += _playRect.Height;
        }



        // The origin is the texture's center, so the enemy rotates and scales about its center and
        // enemyBkgPos marks that center.
        spriteBatch.Draw(
            enemyTexture,
            new Vector2(enemyRect.X, enemyRect.Y),      // dest rect (i.e. the position on screen)
            null,                                       // portion of the image to draw
            Color.White,                                // color mask
            enemyRotation,                              // rotation
            new Vector2(enemyHalfRect.Width, enemyHalfRect.Height),    // sprite origin
            enemySize,                                  // size multiplyer
            SpriteEffects.None,                         // no special effects
            0.0f);                                      // depth
    }

}

}
