using System;
using Alrelin.AppFramework;


namespace Alrelin.Auto
{
  public class AppArch
  {
    /// <summary>
    /// Runs before Main, so Inic always precedes Run.
    /// </summary>
    static AppArch()
    {
      ApplicationBase.Inic(ApplicationType.Archive);
    }

    /// <summary>
    /// Windows Forms requires a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      ApplicationBase.Run();
    }

  }
}
