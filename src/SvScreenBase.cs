/*
 * Shared base for game screens. LoadContent gives each screen its own content manager, loads the
 * menu and controller fonts if they are not already set, and stores the screen rectangle.
 * UnLoadContent releases that manager, so it must follow LoadContent. Initialize, Update and Draw
 * are empty hooks for derived screens. The help-text methods only choose a start position and then
 * call DrawControlText, which draws a string one character at a time. It switches to the
 * controller font wherever a marker brings in a button glyph, and scales both fonts by
 * SvScreenManager.Instance.titleSafeAreaScale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace NorroFen
{
    public class SvScreenBase
    {
        /// <summary>
        /// One-character strings drawn with the controller font. They are placed in text after a
        /// '¤' marker and a two-digit scale, as in "¤10" + ct_A, and the font defines their glyphs.
        /// </summary>
        protected static readonly String ct_LeftThumbstick      = " ";
        protected static readonly String ct_DirectionalPad      = "!";
        protected static readonly String ct_RightThumbstick     = "\"";
        protected static readonly String ct_BACK                = "#";
        protected static readonly String ct_Guide               = "$";
        protected static readonly String ct_START               = "%";
        protected static readonly String ct_X                   = "&";
        protected static readonly String ct_A                   = "'";
        protected static readonly String ct_Y                   = "(";
        protected static readonly String ct_B                   = ")";
        protected static readonly String ct_RightShoulder       = "*";
        protected static readonly String ct_RightTrigger        = "+";
        protected static readonly String ct_LeftTrigger         = ",";
        protected static readonly String ct_LeftShoulder        = "-";
        // player skils
        protected static readonly String ct_PwrUpAttack         = ".";
        protected static readonly String ct_PwrUpShield         = "/";
        protected static readonly String ct_PwrUpHp1            = "0";
        protected static readonly String ct_PwrUpHp2            = "1";

        protected ContentManager content;
        public SpriteFont menuFont;
        protected SpriteFont controllerFont;
        protected Rectangle bkgRectangle;
        /// <summary>
        /// LoadContent sets this to false; derived screens toggle and read it.
        /// </summary>
        protected Boolean   btGamePaused;


        public virtual void Initialize()
        { }

        public virtual void LoadContent(ContentManager Content, Rectangle screenSize)
        {
            // Each screen gets a separate manager over the shared service provider, so
            // UnLoadContent frees only what this screen loaded through it.
            content = new ContentManager(Content.ServiceProvider, "Content");

            // A font is loaded only if it is not yet assigned, so a font set before LoadContent is
            // kept.
            if (menuFont == null) {
                menuFont = content.Load<SpriteFont>("Fonts/Font26");
            }

            if (controllerFont == null) {
                controllerFont = content.Load<SpriteFont>("Fonts/xboxControllerSpriteFont");
            }

            bkgRectangle = screenSize;
            btGamePaused = false;
        }     


        public virtual void UnLoadContent()
        {
            content.Unload();
        }

        
        public virtual void Update(GameTime gameTime, NorroFenInput gameInput)
        { }


        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        { }


        public virtual void DrawHelpText(SpriteBatch spriteBatch, String helpText, Color colorText)
        {
            // X is fixed at 500, and Y is 50 pixels above the bottom of the manager's title-safe
            // area.
            Vector2 textPosition = new Vector2(500, SvScreenManager.Instance.titleSafeArea.Y + SvScreenManager.Instance.titleSafeArea.Height - 50);

            DrawControlText(spriteBatch, textPosition, helpText, colorText);
        }


        public virtual void DrawGameHelpText(SpriteBatch spriteBatch, String helpText, Color colorText, float X, float Y)
        {
            // Y counts up from the bottom of the rectangle given to LoadContent, so a height of
            // 720 and a Y of 300 give 420.
            Vector2 textPosition = new Vector2(X, bkgRectangle.Height - Y);

            DrawControlText(spriteBatch, textPosition, helpText, colorText);
        }


        public virtual void DrawControlText(SpriteBatch spriteBatch, Vector2 textPosition, String controlText, Color colorText)
        {
            // LineSpacing / 2 is integer division done before scaling, so a spacing of 37 gives
            // 18; the controller origin is moved a further 20 units and scaled the same way.
            Vector2 menuFontOrigin      = new Vector2(0, (menuFont.LineSpacing  / 2) * SvScreenManager.Instance.titleSafeAreaScale);
            Vector2 controllerFontOrigin= new Vector2(0, (controllerFont.LineSpacing  / 2 - 20) * SvScreenManager.Instance.titleSafeAreaScale);

            float   controlScale = 0.8f * SvScreenManager.Instance.titleSafeAreaScale;

            // X advances by each character's measured width times its own scale, so plain text and
            // button glyphs line up on one row.
            for (int i = 0; i < controlText.Length; i++)
            {
                String  s = controlText.Substring(i, 1);
                // A marker is '¤', then two decimal digits, then one glyph character; if the
                // marker is incomplete, Substring or int.Parse throws.
                if( s == "¤" )
                {
                    i += 1; // start length
                    // The two digits scale the glyph: "10" gives 0.5 × safe-area scale × 10 / 10,
                    // which is half the safe-area scale, against 0.8 for plain text.
                    float   controlScale2 = 0.5f * SvScreenManager.Instance.titleSafeAreaScale * int.Parse(controlText.Substring(i, 2)) / 10f;
                    // This leaves i on the glyph character, and the loop's i++ then moves past it.
                    i += 2; // next len & char

                    s = controlText.Substring(i, 1);

                    Vector2 posControllerFont = textPosition;
                            // The glyph is lifted by 3 divided by the scale, so the lift grows as
                            // the scale shrinks.
                            posControllerFont.Y -= 3 / SvScreenManager.Instance.titleSafeAreaScale;

                    // Glyphs are drawn white whatever colorText is.
                    spriteBatch.DrawString(controllerFont, s, posControllerFont, Color.White, 0, controllerFontOrigin, controlScale2,
                        SpriteEffects.None, 0.0f);
                    textPosition.X += controllerFont.MeasureString(s).X * controlScale2;
                }
                else
                {
                    spriteBatch.DrawString(menuFont, s, textPosition, colorText, 0, menuFontOrigin, controlScale,
                        SpriteEffects.None, 0.0f);
                    textPosition.X += menuFont.MeasureString(s).X * controlScale;
                }
            }
        }
    }
}
