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

    /// <summary>Plays a group's sound file (wav) without waiting for it to end.</summary>
    public static void PlaySound(string path)
    {
      new System.Media.SoundPlayer(path).Play();
    }
  }
}
