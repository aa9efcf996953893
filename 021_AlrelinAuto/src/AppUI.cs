using System;
using System.Windows.Forms;
using Alrelin.AppFramework;


namespace Alrelin.Auto
{
  public class AppUI
  {
    /// <summary>
    /// Runs before Main, so Inic always precedes Run.
    /// </summary>
    static AppUI()
    {
      ApplicationBase.Inic(ApplicationType.Win);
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
