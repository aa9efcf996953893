/*
 * Runs as a Windows Forms tray application with no main window at start. It reads camera entries
 * from an ini file, builds an AutotourLogic from them, starts it, and exposes that same object
 * through a WCF ServiceHost. Messages from the logic's Error, Info and Debug events go to NLog,
 * and an open MainForm shows them. Error messages also show as a balloon tip on the tray icon.
 * Init must run before Application.Run: it sets the ini path and the tray icon that Start and the
 * log handlers rely on. Dispose reverses Start through Stop.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using NLog;
using System.ServiceModel;
using System.Collections.Generic;

namespace AxisService
{
    static class Program
    {
        /// <summary>
        /// Owns the tray icon, logic, service host and the optional window, and routes log events
        /// among them.
        /// </summary>
        class ProgramApplicationContext : ApplicationContext
        {
            private ServiceHost serviceHost;
            private NotifyIcon trayIcon;
            private MainForm mainForm;
            private AutotourLogic logic;

            /// <summary>
            /// Set in Init and read by Start, so Init must run before Start.
            /// </summary>
            private string iniFilePath;

            public void Init()
            {
                // The file lives in the user's application data folder, e.g.
                // ...\Torlarex\Domination\Autotour.ini, since ChangeExtension replaces the last
                // segment's extension.
                iniFilePath = Path.ChangeExtension(Path.Combine( 
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Path.Combine (CompanyName, ProductName, Title) ), "ini");
                
                trayIcon             = new NotifyIcon();
                trayIcon.Icon        = new System.Drawing.Icon(this.GetType(), "Icon.ico");
                trayIcon.ContextMenu = createMenu();
                trayIcon.Text        = Title;
                trayIcon.Visible     = true;
                // Double-click does the same as choosing the first menu item. The count check
                // avoids indexing an empty menu.
                trayIcon.DoubleClick+= (sender, args) =>
                {
                    if (trayIcon.ContextMenu.MenuItems.Count > 0)
                    {
                        trayIcon.ContextMenu.MenuItems[0].PerformClick();
                    }
                };

                // Start runs last because its error path calls logError, which needs trayIcon to
                // exist.
                Start();
            }

            protected override void Dispose(bool disposing)
            {
                // Logic and host are released before the tray icon is removed.
                Stop();
                trayIcon.Dispose();
                base.Dispose(disposing);
            }

            private void Start()
            {
                // If reading fails, conf stays null and AutotourLogic is still built and run with
                // null.
                AutotourSettings conf = null;
                try
                {
                    conf = readIniFile(iniFilePath);
                }
                catch (Exception ex)
                {
                    logError("Ошибка чтения файла с настройками : " + ex.Message);
                }
                logic = new AutotourLogic( conf );
                logic.Error += logError;
                logic.Debug += logDebug;
                logic.Info += logInfo;
                logic.Run();

                // The host serves the running logic instance. If Open throws, the field is nulled
                // so Stop skips Close, and the logic keeps running without the WCF endpoint.
                serviceHost = new ServiceHost( logic );
                try
                {
                    serviceHost.Open();
                }
                catch (Exception e)
                {
                    logError("Ошибка запуска службы WCF: " + e.Message);
                    serviceHost = null;
                }
            }

            private void Stop()
            {
                // Fields are nulled after release, so a second Stop does nothing. Handlers are
                // removed before Dispose, so events raised during disposal are not logged here.
                if (logic != null)
                {
                    logic.Error -= logError;
                    logic.Debug -= logDebug;
                    logic.Info -= logInfo;
                    logic.Dispose();
                    logic = null;
                }
                if (serviceHost != null)
                {
                    serviceHost.Close();
                    serviceHost = null;
                }
            }

            /// <summary>
            /// Item order matters: the tray double-click fires item 0, which is "Открыть".
            /// </summary>
            private ContextMenu createMenu()
            {
                return new ContextMenu
                {
                    MenuItems =
                    {
                        {
                            "Открыть",
                            (sender, args) =>
                            {
                                // Only one window exists at a time. FormClosed clears the field,
                                // so the next click builds a new window and replays the stored
                                // messages.
                                if (mainForm == null)
                                {
                                    mainForm = new MainForm();
                                    mainForm.Icon = trayIcon.Icon;
                                    // Only messages that went through logInfo or logError are
                                    // stored, so debug output is not replayed.
                                    foreach (var msg in messages)
                                    {
                                        mainForm.LogError(msg);
                                    }

                                    mainForm.FormClosed += (_sender, e) =>
                                    {
                                        mainForm = null;
                                    };
                                }

                                mainForm.Show();
                            }
                        },
                        {
                            "Выход",
                            (sender, args) =>
                            {
                                this.ExitThread();
                            }
                        }
                    }
                };
            }

            private static AutotourSettings readIniFile(string iniFilePath)
            {
                AutotourSettings result = new AutotourSettings();
                // A line such as "cam1=root@secret" gives host "cam1", name "root" and password
                // "secret". Because .+ is greedy, a name containing '@' splits at the last '@'.
                var reSection = new Regex(@"(?<host>.+)=(?<name>.+)@(?<password>.+)");

                using (var fileStream = new FileStream(iniFilePath, FileMode.Open, FileAccess.Read))
	            {
                    using (var reader = new StreamReader(fileStream))
                    {
                        // Counts every line from 1, including skipped ones, so the error text
                        // matches the file's line number.
                        var lineno = 1;
                        while(!reader.EndOfStream)
                        {
                            var line = reader.ReadLine();
                            // Lines starting with '#' are skipped, and lines that don't match the
                            // pattern are silently ignored.
                            if (!line.StartsWith("#"))
                            {
                                var mSection = reSection.Match(line);
                                // Only failures from CamSetting or Add get the line number. A
                                // missing file throws from FileStream unwrapped, and Start catches
                                // it.
                                try
                                {
                                    if (mSection.Success)
                                    {
                                        result.Add(new CamSetting(mSection.Groups["host"].Value, mSection.Groups["name"].Value, mSection.Groups["password"].Value));
                                    }
                                }
                                catch (Exception e)
                                {
                                    throw new Exception("Чтение конфигурации: ошибка в строке " + lineno + " : " + e.Message, e);
                                }
                            }
                            lineno++;
                        }
                    }
	            }

                return result;
            }

            private void logError(string msg)
            {
                // An error is first stored and shown like an info message, then shown as a 2000 ms
                // balloon.
                logInfo(msg);
                trayIcon.ShowBalloonTip(2000, "Ошибка!", msg, ToolTipIcon.Error);
            }

            private void logInfo(string msg)
            {
                // Info, error and debug messages all go to NLog at Debug level.
                nlog.Debug(msg);
                if (mainForm != null)
                {
                    mainForm.LogError(msg);
                }
                // Kept for the whole process lifetime so that a window opened later can show
                // earlier messages.
                messages.Add(msg);
            }

            private void logDebug(string msg)
            {
                nlog.Debug(msg);
                if (mainForm != null)
                {
                    mainForm.LogDebug(msg);
                }
            }

            private List<string> messages = new List<string>();

            private static readonly Logger nlog = LogManager.GetCurrentClassLogger();
        }
        
        private static string CompanyName = "Torlarex";
        private static string ProductName = "Domination";
        private static string Title = "Autotour";
        /// <summary>
        /// Combines ProductName with a fixed suffix.
        /// </summary>
        public  static readonly string WindowTitle = ProductName + " Axis PTZ Автотур";

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var ctx = new ProgramApplicationContext();
            // Init starts the logic and host before the message loop begins. The loop then runs
            // until the "Выход" item calls ExitThread.
            ctx.Init();
            Application.Run(ctx);
        }

    }
}
