using System.Runtime.InteropServices;

namespace Alrelin.BL.WinApi
{
  public class Beeper
  {

    [DllImport("kernel32.dll")]
    public static extern int Beep(int nFreq, int nDuration);


    public static void Beep()
    {
      // Fixed 600 Hz tone for 100 ms used as the input error signal.
      Beep(600, 100);
    }
  }
}
