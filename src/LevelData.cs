/*
 * Holds one level's settings as plain data: a background colour, then a speed and eight counts for
 * the bac groups, then a speed and four counts for the pwrup groups. The constructor copies each
 * argument into the field of the same name, with no checks or defaults.
 */
using Microsoft.Xna.Framework.Graphics;

namespace NorroFen
{
    /// <summary>
    /// Background colour of a level: the background texture and the particle colour set.
    /// </summary>
    public enum BKGCOLOR
    {
        BkgPink,
        BkgRed,
        BkgGreen,
        BkgBlue
    }

    /// <summary>
    /// Because LevelData is a struct, it is copied whenever it is assigned or passed by value, so
    /// changing a copy leaves the original unchanged.
    /// </summary>
    public struct LevelData
    {
        public long levelNumber;
        public BKGCOLOR levelColor;
        public float bacSpeed;
        public long bac1Count;
        public long bac2Count;
        public long bac3Count;
        public long bac4Count;
        public long bac5Count;
        public long bac10Count;
        public long bac11Count;
        public long bac20Count;
        public float pwrupSpeed;
        public long pwrupHp1Count;
        public long pwrupHp2Count;
        public long pwrupShieldCount;
        public long pwrupAttackCount;

        /// <summary>
        /// The parameters follow the order the fields are declared in. Each parameter has the same
        /// name as its field, so each assignment needs this. to reach the field rather than the
        /// parameter.
        /// </summary>
        public LevelData(long levelNumber, BKGCOLOR levelColor, float bacSpeed, long bac1Count, long bac2Count, long bac3Count, long bac4Count, long bac5Count, long bac10Count, long bac11Count, long bac20Count, float pwrupSpeed, long pwrupHp1Count, long pwrupHp2Count, long pwrupShieldCount, long pwrupAttackCount)
        {
            this.levelNumber = levelNumber;
            this.levelColor = levelColor;
            this.bacSpeed = bacSpeed;
            this.bac1Count = bac1Count;
            this.bac2Count = bac2Count;
            this.bac3Count = bac3Count;
            this.bac4Count = bac4Count;
            this.bac5Count = bac5Count;
            this.bac10Count = bac10Count;
            this.bac11Count = bac11Count;
            this.bac20Count = bac20Count;
            this.pwrupSpeed = pwrupSpeed;
            this.pwrupHp1Count = pwrupHp1Count;
            this.pwrupHp2Count = pwrupHp2Count;
            this.pwrupShieldCount = pwrupShieldCount;
            this.pwrupAttackCount = pwrupAttackCount;
        }
    }
}
