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
      // The LAN search of the embedded video control goes to the program's setting ServersSearchAddress, where it is
      // given (as the client program hands on its own); otherwise to the control's default.
      var адресПоиска = System.Configuration.ConfigurationManager.AppSettings["ServersSearchAddress"];
      if (адресПоиска != null)
        ВидеоКлиент.Логика.StartupSettings.Instance.ServersSearchAddress = адресПоиска;
      ApplicationBase.Run();
    }

  }
}
