// Stand-in for the Xbox's Thread.SetProcessorAffinity: this machine has no hardware threads for
// the game to pin a thread to, so the system schedules it.
namespace System.Threading
{
    public static class ThreadAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
