/*
 * Starts and runs the desktop application's main window, and keeps it running after recoverable
 * failures. Inic must be called first: it hooks the framework's closing and unhandled-exception
 * events and the AppDomain handler, then records whether framework initialization succeeded. Run
 * builds a main form chosen by application type and runs it in a loop. The exception handler sets
 * the shared NeedRun and CriticalError flags, which decide whether the loop builds a fresh form
 * for the same user or ends. After the loop, the logs are closed and the project options are
 * saved.
 */
using System;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL.WinApi;
using Alrelin.Auto.Controls;
using Alrelin.Auto.Core.Exeptions;
using Alrelin.Auto.Core.Options;
using Alrelin.BL.Exeptions;
using Alrelin.BL.Utils;
using Alrelin.Common.Controls;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Extentions.Loging;
using Alrelin.Auto.Properties;

namespace Alrelin.Auto
{
  public abstract class ApplicationBase
  {
    #region Static fields
    static bool _inicSuccess;
    static User _user;
    /// <summary>
    /// Starts true, so a Run that returns before its loop still reports a critical error; Run
    /// clears it just before the first form. Both flags are volatile because the exception handler
    /// may set them on a different thread from the one testing the loop condition.
    /// </summary>
    static volatile bool _criticalError = true;
    static volatile bool _needRun;
    #endregion

    #region Public methods
    public static void Inic(ApplicationType type)
    {
      // Subscribing before InicializeApplication is called means events raised during
      // initialization already reach these handlers.
      App.ApplicationClosing += new App.ApplicationClosingHandler(CloseMainForm);
      App.UnhandledExeptionThrown += new App.UnhandledExceptionThrownHandler(App_UnhandledExceptionThrown);
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

      _inicSuccess = App.InicializeApplication(type, false);
    }

    public static void Run()
    {
      if (!_inicSuccess)
        return;
      // Refuses to start when the application's mutex already exists, unless the named
      // configuration mutex also exists; the message tells the user that a recognition program is
      // already running.
      if (Mutex.IsExists() && !Mutex.IsExists("DominationAutoConfig"))
      {
        MessageBox.Show(string.Format("Программа {0} или {1} уже запущена. Запуск двух программ распознавания невозможен.", "Domination АВТО Сервер", "Domination АВТО Архив"), App.Name,
          MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return;
      }

      try
      {
        bool firstTime = true;
        _criticalError = false;
        do
        {
          FormMainBase form;
          if (App.ApplicationType == ApplicationType.Auto)
            form = new FormMain();
          else if (App.ApplicationType == ApplicationType.Archive)
            form = new MainFormArch();
          else
            form = new FormMainSDK();
          // The first form starts with no user; each later pass hands over the user saved from the
          // previous form, so a restart after a recoverable error keeps the same user.
          if (firstTime)
            firstTime = false;
          else
            form.DominationUser = _user;
          // Cleared before every run, so only an exception handled during this run can request
          // another pass.
          NeedRun = false;
          App.Run(form);
          _user = form.DominationUser;
        } while (NeedRun && !CriticalError);
      }
      catch (SQLServerOpenException)
      {
        CriticalError = true;
        CloseMainForm("Связь с сервером базы данных прервана, работа программы не возможна.\nПерезагрузите компьютер. Если перезагрузка не помогла, запустите DominationAuto - Config, задайте порт сервера базы данных.");
      }
      catch (ObjectDisposedException)
      {
        CriticalError = true;
        //Если возникла критическая ошибка, то окно могло не закрыться.
        CloseMainForm(null);
      }

      // Reached after a normal end and after either caught exception; any other exception skips
      // this cleanup.
      Log.CloseInstant();
      ReadWriteLog.CloseInstant();
      ProjectOptions.SaveInstanceIfExists();
    }

    public static bool NeedRun
    {
      get { return _needRun; }
      set { _needRun = value; }
    }

    public static bool CriticalError
    {
      get { return _criticalError; }
      set { _criticalError = value; }
    }
    #endregion

    #region Private methods

    private static void CloseMainForm(string message)
    {
      FormDominationBase.Exit(message);
    }

    private static string App_UnhandledExceptionThrown(Exception exc)
    {
      if (exc is SQLServerOpenException)
      {
        _criticalError = true;
        _needRun = false;
        return "Связь с сервером базы данных прервана, работа программы не возможна.\nПерезагрузите компьютер. Если перезагрузка не помогла, запустите DominationAuto - Config, задайте порт сервера базы данных.";
      }

      // Recognition and lock-timeout exceptions are treated as recoverable; anything else, apart
      // from the database exception above, is fatal.
      RecognizeException exception1 = exc as RecognizeException;
      LockTimeoutException exception2 = exc as LockTimeoutException;

      // Fatal case: stops the loop, logs the exception and returns the text to show the user.
      if (exception1 == null && exception2 == null)
      {
        _criticalError = true;
        _needRun = false;
        Log.AddString("Fatal Error!!!");
        Log.Add(exc);
        return string.Format("Необработанное исключение, один из потоков прерван: {0}. Если ошибка будет повторяться, свяжитесь с разработчиком.\r\n\r\nНажмите OK для завершения работы приложения", exc.Message);
      }

      // Recoverable case: restarts the recognition threads and sets NeedRun, so Run builds a new
      // form once the current App.Run returns; returning null means there is no message to show.
      RecognizerControl.RestartAllRecognizeThreads();
      Log.AddLog(exception1, "Перехвачено исключение библиотеки распознавания");
      _needRun = true;
      return null;
    }

    static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      App.ProcessUnhandledException(sender, e);
    }

    #endregion
  }
}
