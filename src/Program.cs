/*
 * Runs the game's loop, then disposes the game when the loop returns.
 */
namespace NorroFen
{
    static class Program
    {
        static void Main()
        {
            using (NorroFenGame game = new NorroFenGame())
            {
                game.Run();
            }
        }
    }
}
