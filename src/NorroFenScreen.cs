/*
 * Geometry helpers for a play field that wraps at its edges, so distances and left/right or
 * up/down decisions take the shorter way around. Every helper reads the static playRect and
 * playRectHalf, which must be set before any call. The X tests read playRectHalf, while the Y
 * comparison halves playRect.Height itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NorroFen
{
	public class NorroFenScreen
	{
        public static Rectangle playRect;
        public static Rectangle playRectHalf;


        /// <summary>
        /// When an axis difference exceeds half the field, it is replaced by its magnitude minus
        /// the full size, which is the wrapped distance with a negative sign that squaring removes.
        /// With width 2000, x1 10 and x2 1990 give 1980, which becomes -20. The test is strict, so
        /// circles exactly touching do not hit.
        /// </summary>
        public static bool circlesHitBox(int x1, int y1, int radius1, int x2, int y2, int radius2)
        {
			int difX = x2 - x1;
			int difY = y2 - y1;
			int sumR = radius1 + radius2;
            if (Math.Abs(difX) > playRectHalf.Width)  difX = Math.Abs(difX) - playRect.Width;
            if (Math.Abs(difY) > playRectHalf.Height) difY = Math.Abs(difY) - playRect.Height;
			if (difX * difX + difY * difY < sumR * sumR) return true;
			return false;
		}


        /// <summary>
        /// Float positions are truncated to int before the test.
        /// </summary>
        public static bool HitBoxValid(Vector2 b1, int radius1, Vector2 b2, int radius2)
        {
            return circlesHitBox((int)b1.X, (int)b1.Y, radius1, (int)b2.X, (int)b2.Y, radius2);
        }

        /* x1 right x2 ? 1 : x1 left x2 ?-1 : 0 */
        public static int CompareXPosLeftRight(float x1, float x2)
        {
            return CompareXPosLeftRight((int) x1, (int) x2);
        }

        /* x1 right x2 ? 1 : x1 left x2 ?-1 : 0 */
        public static int CompareXPosLeftRight(int x1, int x2)
        {
            if (x1 == x2) return 0;
            if (x1 > x2)
            {
                if (x1 - x2 < playRectHalf.Width) return 1;
                return -1;
            }
            if (x2 - x1 < playRectHalf.Width) return -1;
            return 1;
        }

        /* y1 down y2 ? -1 : y1 up y2 ? 1 : 0 */
        public static int CompareYPosUpDown(float y1, float y2)
        {
            return CompareYPosUpDown((int) y1, (int)y2);
        }
        /* y1 down y2 ? -1 : y1 up y2 ? 1 : 0 */
        public static int CompareYPosUpDown(int y1, int y2)
        {
            if (y1 == y2) return 0;
            if (y1 > y2)
            {
                if (y1 - y2 < playRect.Height / 2) return 1;
                return -1;
            }
            if (y2 - y1 < playRect.Height / 2) return -1;
            return 1;
        }
	}
}
