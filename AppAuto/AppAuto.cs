using System;
using Alrelin.AppFramework;


namespace Alrelin.Auto
{
  public class AppAuto
  {
    /// <summary>
    /// Runs before Main, so Inic always precedes Run.
    /// </summary>
    static AppAuto()
    {
      ApplicationBase.Inic(ApplicationType.Auto);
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
