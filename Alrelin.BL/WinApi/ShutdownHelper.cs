/*
 * Restarts the machine at once by running shutdown -r -t 0 through cmd without a window. It does
 * not wait for the command to finish.
 */
using System.Diagnostics;

namespace Alrelin.BL.WinApi
{
  public sealed class ShutdownHelper
  {
    private ShutdownHelper() { }

    public static void DoShutdown()
    {
      Process p = new Process(); 
      p.StartInfo.CreateNoWindow = true;
      p.StartInfo.FileName = "cmd";
      p.StartInfo.Arguments = @"/c shutdown -r -t 0";
      p.StartInfo.RedirectStandardOutput = true;
      p.StartInfo.UseShellExecute = false;
      p.Start();
    }

      
  }
}
