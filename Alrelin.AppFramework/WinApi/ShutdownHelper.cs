/*
 * Restarts the machine at once by starting cmd, with no window, to run the shutdown command; the
 * call returns without waiting.
 */
using System.Diagnostics;

namespace Alrelin.AppFramework.WinApi
{
    public sealed class ShutdownHelper
    {
        private ShutdownHelper()
        {
        }

        public static void DoShutdown()
        {
            Process processShutdown = new Process();
            // -r requests a restart and -t 0 a zero-second delay.
            processShutdown.StartInfo.Arguments = @"/c shutdown -r -t 0";
            processShutdown.StartInfo.CreateNoWindow = true;
            processShutdown.StartInfo.FileName = "cmd";
            processShutdown.StartInfo.RedirectStandardOutput = true;
            processShutdown.StartInfo.UseShellExecute = false;
            processShutdown.Start();
        }
    }
}
