using System;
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

    /// <summary>
    /// Plays a sound file (wav) without waiting for it to end; false when the file cannot be
    /// played (missing, not a wav).
    /// </summary>
    public static bool PlaySound(string path)
    {
      try
      {
        new System.Media.SoundPlayer(path).Play();
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
