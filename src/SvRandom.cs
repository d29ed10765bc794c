using System;

namespace NorroFen
{
    /// <summary>
    /// Holds one shared generator so score pop-ups and other callers draw from the same sequence;
    /// it stays null until InitRamdomSeed runs.
    /// </summary>
    public class SvRandom
    {
        public static Random random = null;

        /// <summary>
        /// Initialize a seed for a RandomGenerator
        /// </summary>
        public static void InitRamdomSeed()
        {
            //Seed random number generator
            random = new Random();
        }
   }
}
