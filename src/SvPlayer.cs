/*
 * Runs the player sprite on a play area that wraps at its edges. Update turns stick input into
 * smoothed speed, moves the player's world position, wraps it across the play-area edges and
 * scrolls the caller's view rectangle so the player stays inside a border margin; it also advances
 * the attack, shield and movement animation timers. Draw converts the world position to screen
 * space, picks one of eight frames from the animation counter, and adds the matching _red frame
 * and a shield sprite while their timers run. LoadContent must run first: it loads the textures,
 * sizes the sprite and calls StartLevel, which resets the timers and centres the player in the
 * view. Update and Draw share the view rectangle by reference, and the attack sound in Update
 * reads the screen position left by the previous Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    public class SvPlayer
    {
        /// <summary>
        /// Static, so every SvPlayer shares these frames and each LoadContent call reloads them.
        /// Index 4 holds the file numbered 8, so files 8, 5, 6 and 7 sit at indices 4 to 7, which
        /// only the attack animation uses.
        /// </summary>
        public static Texture2D[] playerTexture = new Texture2D[8];
        /// <summary>
        /// Overlay frames in the same index order as playerTexture, drawn over the normal frame
        /// while the damage flicker runs.
        /// </summary>
        private Texture2D[] playerTextureRed = new Texture2D[8];

        Texture2D playerShieldTexture;

	/// <summary>
	/// Size of the wrapping play area; world positions and the view rectangle wrap by its width and
	/// height.
	/// </summary>
	Rectangle _playRect;

        /// <summary>
        /// Screen-space position of the sprite centre, rewritten by each Draw; its size comes from
        /// the first frame.
        /// </summary>
        Rectangle playerRect;
        public Rectangle playerHalfRect;
        /// <summary>
        /// World position inside the play area, which Update keeps in [0, Width) and [0, Height).
        /// </summary>
        public Vector2 playerBkgPos;
	Vector2 playerAcc;
	Vector2 playerSpeed;

        public float playerSize;
        private float playerAnimation;
        private float playerRotation;
	private double playerSizeTime;
        /// <summary>
        /// 0 while still, 1 while moving or settling, 2 and 3 during an attack, with 3 only while
        /// playerAnimation is between 11 and 15.
        /// </summary>
        public int playerAnimateState;
        /// <summary>
        /// Attack energy: each attack costs ATTACK_HP_COST, and it refills by one per elapsed
        /// millisecond up to ATTACK_HP_MAX.
        /// </summary>
        private long playerAttackHp;
        private Color playerColorEffect;
        /// <summary>
        /// Damage flicker counter, raised by PlayerAnimateDamage and lowered by one on each Draw
        /// call.
        /// </summary>
        private long playerColorEffectTime;
        /// <summary>
        /// Shield time left in milliseconds; it counts down to 0 in Update, and attacks are refused
        /// while it is above 0.
        /// </summary>
        public float playerShieldUp; 
        private float playerShieldRotation;

	float SPEEDRESPONSE = 0.08f;	// how fast speed goes to accelaration move
	float MINSPEED = 0.5f;	// how slow is to be set zero
	float FRICTION = 0.005f;	// decriment of spped bt time
	/// <summary>
	/// Target speed for full stick input; Update scales the input vector by this value.
	/// </summary>
	float MAXSPEED = 50.0f;
	/// <summary>
	/// World pixels per unit of speed per millisecond; at speed 50 and a 16 ms frame that is 4
	/// pixels.
	/// </summary>
	float MOVERESPONSE = 0.005f; // bkg move rate by speed
	int BORDER_SIZE_HEIGHT = 200;
	int BORDER_SIZE_WIDTH = 300;
	/// <summary>
	/// From full energy, six attacks fit back to back: 5000 drops to 1000 after five, the sixth
	/// leaves 200, and 200 is not above 800.
	/// </summary>
	long ATTACK_HP_MAX = (5*1000);
	long ATTACK_HP_COST = (800);

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content, Rectangle playRect, ref Rectangle viewRect)
        {

		_playRect = playRect;
	
           playerTexture[0] = content.Load<Texture2D>("Player/player_frame1");
            playerTexture[1] = content.Load<Texture2D>("Player/player_frame2");
            playerTexture[2] = content.Load<Texture2D>("Player/player_frame3");
            playerTexture[3] = content.Load<Texture2D>("Player/player_frame4");
            playerTexture[4] = content.Load<Texture2D>("Player/player_frame8");
            playerTexture[5] = content.Load<Texture2D>("Player/player_frame5");
            playerTexture[6] = content.Load<Texture2D>("Player/player_frame6");
            playerTexture[7] = content.Load<Texture2D>("Player/player_frame7");
		
            playerTextureRed[0] = content.Load<Texture2D>("Player/player_frame1_red");
            playerTextureRed[1] = content.Load<Texture2D>("Player/player_frame2_red");
            playerTextureRed[2] = content.Load<Texture2D>("Player/player_frame3_red");
            playerTextureRed[3] = content.Load<Texture2D>("Player/player_frame4_red");
            playerTextureRed[4] = content.Load<Texture2D>("Player/player_frame8_red");
            playerTextureRed[5] = content.Load<Texture2D>("Player/player_frame5_red");
            playerTextureRed[6] = content.Load<Texture2D>("Player/player_frame6_red");
            playerTextureRed[7] = content.Load<Texture2D>("Player/player_frame7_red");
		
		playerShieldTexture = content.Load<Texture2D>("Player/player_shield");
		
		// Only the half size is used, as the draw origin, so sprites rotate and scale about their
		// centre and playerRect.X/Y mark that centre.
		playerRect = new Rectangle(0, 0, playerTexture[0].Width, playerTexture[0].Height);
		playerHalfRect = new Rectangle(0, 0, playerRect.Width / 2, playerRect.Height / 2);
		playerSpeed = new Vector2(0.0f, 0.0f);
		
		StartLevel(ref viewRect);
	}
        
	public void StartLevel(ref Rectangle viewRect)
	{
            playerSize = 1.0f;
            playerAnimation = 0.0f;
            playerRotation = 0.0f;
            playerAnimateState = 0;
            playerAttackHp = ATTACK_HP_MAX;
            playerColorEffect = Color.White;
            playerColorEffectTime = 0;
            playerShieldUp = 0;
            playerShieldRotation = 0;
		
		// The view rectangle is in play-area coordinates, so the player starts at the centre of
		// the current view.
		playerBkgPos = new Vector2(viewRect.X + viewRect.Width / 2, viewRect.Y + viewRect.Height / 2);
	}

	public void ActivateShield()
	{
            // Five seconds of shield. Because the state is left unchanged, a playerAnimation of 10
            // in state 0 or 1 is wrapped by 6.9 to about 3.1 in the next Update.
            playerShieldUp = (5* 1000);
		playerAnimation = 10f;
	}
	
        public void PlayerAnimateDamage(long hitDamage)
        {
            // Each damage point adds four flicker steps. Above 10 the value folds back into 1..10:
            // from 0, a hit of 3 gives 12, then 10 - 2 = 8.
            playerColorEffectTime += hitDamage * 4;
            if (playerColorEffectTime > 10)
            {
                playerColorEffectTime = 10 - (playerColorEffectTime % 10);
            }
        }

        public void Update(GameTime gameTime, NorroFenInput gameInput, ref Rectangle viewRect)
        {

            // Whenever this branch is taken, energy does not refill that frame, even if the attack
            // is refused for lack of energy.
            if (gameInput.btPressedButtonA()  && SvLevels.showLevelComplete == 0 && playerShieldUp == 0)
            {
                if (playerAttackHp > ATTACK_HP_COST)
                {
                    playerAnimateState = 2;
                    playerAnimation = 10.0f;

                    // Pan comes from the screen X set by the last Draw: 0 at the view centre, -2
                    // at the left edge and +2 at the right.
                    NorroFenPlayList.PlaySoundEffektPlayList( "player_attack", 1.0f, ((float)playerRect.X / viewRect.Width - 0.5f ) *4.0f);
                    playerAttackHp -= ATTACK_HP_COST;
                }
            }
            else
            {
                if (playerAttackHp < ATTACK_HP_MAX)
                {
                    // Refill is one point per millisecond, so going from 200 back to 5000 takes
                    // 4.8 seconds without pressing.
                    playerAttackHp+=gameTime.ElapsedGameTime.Milliseconds;
                    if (playerAttackHp > ATTACK_HP_MAX)
                    {
                        playerAttackHp = ATTACK_HP_MAX;
                    }
                }
            }

	    playerAcc = gameInput.PlayerMoveAcc();

            // The input becomes a target speed; Y is negated because screen Y grows downward.
            playerAcc.X = playerAcc.X * MAXSPEED;
		playerAcc.Y = playerAcc.Y * -MAXSPEED;
		
		// Speed moves toward the target by 0.08 per ms, e.g. 1.28 in a 16 ms frame; with no input
		// it stops on zero rather than stepping past it. While the level-complete screen shows,
		// only the friction branch runs.
		if (playerAcc.X > playerSpeed.X && SvLevels.showLevelComplete == 0)
		{
			playerSpeed.X += SPEEDRESPONSE * gameTime.ElapsedGameTime.Milliseconds;
			if (playerAcc.X == 0 && playerSpeed.X > 0) playerSpeed.X = 0;
		}
		else if (playerAcc.X < playerSpeed.X && SvLevels.showLevelComplete == 0)
		{
			playerSpeed.X -= SPEEDRESPONSE * gameTime.ElapsedGameTime.Milliseconds;
			if (playerAcc.X == 0 && playerSpeed.X < 0) playerSpeed.X = 0;
		}
		else
		{	
		  // Friction applies when speed already equals the target, or while the level-complete
		  // screen shows. At 16 ms a speed is divided by 1.08, and below 0.5 in magnitude it snaps
		  // to 0.
		  if (playerSpeed.X > MINSPEED || playerSpeed.X < -MINSPEED)
		  {
            playerSpeed.X /= (1f + FRICTION * gameTime.ElapsedGameTime.Milliseconds);
          }
		  else
		  {
              playerSpeed.X = 0;
		  }
		}
		
		// The vertical axis follows the same three branches as the horizontal one.
		if (playerAcc.Y > playerSpeed.Y && SvLevels.showLevelComplete == 0)
		{
			playerSpeed.Y += SPEEDRESPONSE * gameTime.ElapsedGameTime.Milliseconds;
			if (playerAcc.Y == 0 && playerSpeed.Y > 0) playerSpeed.Y = 0;
		}
		else if (playerAcc.Y < playerSpeed.Y && SvLevels.showLevelComplete == 0)
		{
			playerSpeed.Y -= SPEEDRESPONSE * gameTime.ElapsedGameTime.Milliseconds;
			if (playerAcc.Y == 0 && playerSpeed.Y < 0) playerSpeed.Y = 0;
		}
		else
		{	
		  if (playerSpeed.Y > MINSPEED || playerSpeed.Y < -MINSPEED)
		  {
            playerSpeed.Y /= (1f + FRICTION * gameTime.ElapsedGameTime.Milliseconds);
		  }
		  else
		  {
             playerSpeed.Y = 0;
		  }
		}

            // Movement is judged by the current speed, not by the input, so the player keeps the
            // moving animation while coasting under friction.
            if (playerSpeed.X != 0 || playerSpeed.Y != 0)
            {
                if (playerAnimateState == 0)
                {
                    playerAnimateState = 1;
                    playerAnimation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 400);
                    playerSizeTime = 0;
                    // Size is 0.9 + cos/10, which pulses between 0.8 and 1.0; time 0 gives 1.0, so
                    // the pulse starts without a jump.
                    playerSize = 0.9f + (float)( Math.Cos( playerSizeTime ) / 10);
                    playerRotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

                }
                else if (playerAnimateState == 1)
                {
                    playerAnimation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 200);
                    // The pulse phase advances one radian per 100 ms, one full pulse in about 628
                    // ms.
                    playerSizeTime += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 100);
                    playerSize = 0.9f + (float)( Math.Cos( playerSizeTime ) / 10);
                    playerRotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

                }
                else if (playerAnimateState == 2 || playerAnimateState == 3)
                {
                    playerAnimation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 75);
                }
            }
            else
            {
                if (playerAnimateState == 1)
                {
                    // After stopping, the pulse runs on until the size is above 0.95, then snaps
                    // to 1.0 and returns to state 0, which keeps the jump small.
                    if (playerSize > 0.95f)
                    {
                        playerAnimateState = 0;
                        playerSize = 1.0f;
                    }
                    else
                    {
                        playerSizeTime += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 100);
                        playerSize = 0.9f + (float)( Math.Cos( playerSizeTime ) / 10);
                    }
                    playerAnimation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 150)*2;
                    playerRotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
                }
                else if (playerAnimateState == 0)
                {
                    playerAnimation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 300)*2;
                    playerRotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 2000);
                }
                else if (playerAnimateState == 2 || playerAnimateState == 3)
                {
                    playerAnimation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 75);
                }
            }

            // An attack starts at 10 and advances one unit per 75 ms up to 16.9, about 518 ms in
            // all. The scale rises from 1.4 at 10 to 2.9 at 13 and falls back to 0.95 at 16.9.
            if (playerAnimateState == 2 || playerAnimateState == 3)
            {
                if (playerAnimation > 11.0f && playerAnimation < 15.0f)
                {
                    playerAnimateState = 3;
                }
                else
                {
                    playerAnimateState = 2;
                }

                if (playerAnimation > 13.0f)
                {
                    // Both formulas give 2.9 at 13, so the scale is continuous at the peak.
                    playerSize = 0.9f + (17.0f - playerAnimation) * 0.5f;
                }
                else
                {
                    playerSize = 0.9f + (playerAnimation - 9.0f) * 0.5f;
                }

                playerRotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 200);

                // Subtracting rather than zeroing keeps the leftover time for the normal cycle.
                if (playerAnimation >= 16.9f)
                {
                    playerAnimateState = 0;
                    playerAnimation -= 16.9f;
                }
            }
            else
            {
                // Outside attacks the counter cycles in [0, 6.9), which Draw maps to frames 0 to
                // 3. The size cap removes any scale left over from an attack.
                if (playerAnimation > 6.9f)
                {
                    playerAnimation -= 6.9f;
                }
                if (playerSize > 1.0f)
                {
                    playerSize = 1.0f;
                }
            }
            if (playerShieldUp > 0)
            {
                // The shield can overshoot below 0 by part of a frame, so it is clamped to exactly
                // 0, which the attack check tests for.
                playerShieldUp -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                if (playerShieldUp < 0)
                {
                    playerShieldUp = 0;
                }

                playerShieldRotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 200);
            }


            // The cast truncates toward zero, so at 16 ms frames a speed below 12.5 in magnitude
            // moves nothing that frame.
            playerBkgPos.X += (int)(playerSpeed.X * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds);
            playerBkgPos.Y += (int)(playerSpeed.Y * MOVERESPONSE * gameTime.ElapsedGameTime.Milliseconds);
            
            // A single add or subtract wraps the position; this holds while one frame's step is
            // smaller than the play area.
            if (playerBkgPos.X < 0)
                playerBkgPos.X += _playRect.Width;
            else if (playerBkgPos.X >= _playRect.Width)
                playerBkgPos.X -= _playRect.Width;

            if (playerBkgPos.Y < 0)
                playerBkgPos.Y += _playRect.Height;
            else if (playerBkgPos.Y >= _playRect.Height)
                playerBkgPos.Y -= _playRect.Height;
            
            int vecPlayerMapPosX = (int)playerBkgPos.X;
            int vecPlayerMapPosY = (int)playerBkgPos.Y;
		
            // The view can hang off the left or top edge with a negative X or Y. A player in the
            // far half is then moved one play-area width back into the view's coordinate range.
            if ( viewRect.X < 0 && vecPlayerMapPosX > (_playRect.Width / 2) )
            {
                vecPlayerMapPosX -= _playRect.Width;
            }
		
            if ( viewRect.Y < 0 && vecPlayerMapPosY > (_playRect.Height / 2) )
            {
                vecPlayerMapPosY -= _playRect.Height;
            }
            
            // Scrolls the view by the overshoot past the 300-pixel margin: with the view left at 0
            // and the player at 250, X becomes -50.
            if (vecPlayerMapPosX < viewRect.Left + BORDER_SIZE_WIDTH)
                viewRect.X -= (viewRect.Left + BORDER_SIZE_WIDTH) - vecPlayerMapPosX;
            else if (vecPlayerMapPosX > viewRect.Right - BORDER_SIZE_WIDTH)
                viewRect.X += vecPlayerMapPosX - (viewRect.Right - BORDER_SIZE_WIDTH);

            if (vecPlayerMapPosY < viewRect.Top + BORDER_SIZE_HEIGHT)
                viewRect.Y -= (viewRect.Top + BORDER_SIZE_HEIGHT) - vecPlayerMapPosY;
            else if (vecPlayerMapPosY > viewRect.Bottom - BORDER_SIZE_HEIGHT)
                viewRect.Y += vecPlayerMapPosY - (viewRect.Bottom - BORDER_SIZE_HEIGHT);

            // Keeps the view X in [-view width, play width - view width] and Y likewise, so it may
            // overhang the left and top edges but never the right or bottom.
            if (viewRect.X < -viewRect.Width)
                viewRect.X += _playRect.Width;
            else if (viewRect.Right > _playRect.Width)
                viewRect.X -= _playRect.Width;

            if (viewRect.Y < -viewRect.Height)
                viewRect.Y += _playRect.Height;
            else if (viewRect.Bottom > _playRect.Height)
                viewRect.Y -= _playRect.Height;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ref Rectangle viewRect)
        {

            // Matches the view adjustment in Update, so the sprite lands at the same place the
            // camera logic assumed.
            playerRect.X = (int)playerBkgPos.X - viewRect.X;
            playerRect.Y = (int)playerBkgPos.Y - viewRect.Y;

            if (viewRect.X < 0 && playerRect.X > (_playRect.Width / 2))
            {
                playerRect.X -= _playRect.Width;
            }
            if (viewRect.Y < 0 && playerRect.Y > (_playRect.Height / 2))
            {
                playerRect.Y -= _playRect.Height;
            }

            // The tint is picked from the count before the decrement, but the overlay test uses
            // the count after it. From a count of 4, the overlay shows on the next three draws and
            // not on the fourth; a 0 in the low bits keeps the previous tint.
            switch(playerColorEffectTime & 0x3)
            {
                case 1: playerColorEffect = Color.White * 0.1f; break;
                case 2: playerColorEffect = Color.White * 0.6f; break;
                case 3: playerColorEffect = Color.White * 0.1f; break;
            }
            if (playerColorEffectTime > 0)
            {
                playerColorEffectTime--;
            }

            if (playerAnimateState == 2 || playerAnimateState == 3)
            {
                // Counter values 10 to 13 pick indices 4 to 7 and 14 to 16 pick 6 down to 4, so
                // the attack plays 4,5,6,7,7,6,5.
                if (playerAnimation >= 14)
                {
                    spriteBatch.Draw(playerTexture[21 - (int)(playerAnimation)], new Vector2(playerRect.X, playerRect.Y), null, Color.White, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    if ((playerColorEffectTime & 0x3) >= 1)
                    {
                        spriteBatch.Draw(playerTextureRed[21 - (int)(playerAnimation)], new Vector2(playerRect.X, playerRect.Y), null, playerColorEffect, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    spriteBatch.Draw(playerTexture[(int)playerAnimation - 6], new Vector2(playerRect.X, playerRect.Y), null, Color.White, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    if ((playerColorEffectTime & 0x3) >= 1)
                    {
                        spriteBatch.Draw(playerTextureRed[(int)playerAnimation - 6], new Vector2(playerRect.X, playerRect.Y), null, playerColorEffect, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    }
                }
            }
            else
            {
                // Counter values 0 to 3 pick frames 0 to 3 and 4 to 6 pick 3 down to 1, so the
                // normal cycle ping-pongs 0,1,2,3,3,2,1.
                if (playerAnimation >= 4)
                {
                    spriteBatch.Draw(playerTexture[7 - (int)playerAnimation], new Vector2(playerRect.X, playerRect.Y), null, Color.White, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    if ((playerColorEffectTime & 0x3) >= 1)
                    {
                        spriteBatch.Draw(playerTextureRed[7 - (int)playerAnimation], new Vector2(playerRect.X, playerRect.Y), null, playerColorEffect, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    spriteBatch.Draw(playerTexture[(int)playerAnimation], new Vector2(playerRect.X, playerRect.Y), null, Color.White, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);

                    if ((playerColorEffectTime & 0x3) >= 1)
                    {
                        spriteBatch.Draw(playerTextureRed[(int)playerAnimation], new Vector2(playerRect.X, playerRect.Y), null, playerColorEffect, playerRotation, new Vector2(playerHalfRect.Width, playerHalfRect.Height), playerSize, SpriteEffects.None, 0);
                    }
                }
            }

            if (playerShieldUp > 0)
            {
                Color newShield = Color.White;
                // For the last two seconds the shield fades from 255 to 55 (155 at 1000 ms). RGB
                // are set equal to alpha, which keeps the colour premultiplied as SpriteBatch's
                // default alpha blending expects.
                if (playerShieldUp < 2000)
                {
                    newShield.A = (byte)(55 + (playerShieldUp * 0.1f));
                    newShield.R = newShield.A;
                    newShield.G = newShield.A;
                    newShield.B = newShield.A;
                }
                spriteBatch.Draw(playerShieldTexture, new Vector2(playerRect.X, playerRect.Y), null, newShield, playerShieldRotation, new Vector2(playerShieldTexture.Width / 2, playerShieldTexture.Height / 2), 1.0f, SpriteEffects.None, 0);
            }
        }
    }
}
