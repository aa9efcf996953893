using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.Auto;
using Alrelin.Auto.Controls;
using Alrelin.Common.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recognition server from its start (AppUI: ApplicationBase.Inic(Win), Run) on the database SQLSetup
    /// installs in demo mode: the key stand-in finds no key, so the SDK demo server opens; a wrong password is
    /// refused, the administrator logs in, the main window shows and its exit item ends the program.
    /// </summary>
    [Collection("MariaDB")]
    public class AnprAppUITests
    {
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>A new run of the program: the server singletons and the logged-in user of an earlier run are gone.</summary>
        internal static void NewServerRun()
        {
            foreach (var t in new[] { typeof(Alrelin.BL.Net.Server), typeof(Alrelin.BL.Net.DARTServer) })
                t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Alrelin.BL.BD.AuthUserHelper).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // ApplicationBase.Inic subscribes the run's handlers to App's events; the program's process ends with its run
            foreach (var name in new[] { "UnhandledExeptionThrown", "ApplicationClosing" })
            {
                var field = typeof(App).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                var handlers = (Delegate)field.GetValue(null);
                foreach (var handler in handlers?.GetInvocationList() ?? new Delegate[0])
                    if (handler.Method.DeclaringType == typeof(ApplicationBase))
                        handlers = Delegate.Remove(handlers, handler);
                field.SetValue(null, handlers);
            }
        }

        [Fact]
        public void TheServerStartsInDemoModeRefusesAWrongPasswordAndShowsItsMainWindowAfterTheLogin()
        {
            AlrelinSQLSetupTests.FreshDatabase();
            NewServerRun();
            string refused = null, mainTitle = null, offered = null, stuck = null, user = null;
            bool loggedIn = false;
            var timer = new Timer { Interval = 200 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList();
                if (++ticks > 150)
                {
                    timer.Stop();
                    stuck = string.Join(", ", forms.Select(f => f.GetType().Name + " '" + f.Text + "'"));
                    Application.Exit();
                    return;
                }
                var login = forms.OfType<FormDAAuthorisation>().FirstOrDefault();
                if (login != null)
                {
                    // the users of the database are offered (root first); the first try goes with a wrong password
                    offered = login.UserName;
                    if (refused == null)
                    {
                        login.Password = "wrong";
                        ((Button)login.AcceptButton).PerformClick();
                        refused = login.Visible ? login.Controls.OfType<Label>().Single(l => l.ForeColor == System.Drawing.Color.Red).Text : "closed";
                    }
                    else
                    {
                        login.Password = "masterkey";
                        ((Button)login.AcceptButton).PerformClick();
                        loggedIn = true;
                    }
                    return;
                }
                var video = forms.OfType<FormAuthorisation>().FirstOrDefault();
                if (video != null)
                {
                    // the account of the video servers (none configured)
                    Field<TextBox>(video, "textBoxLogin").Text = "admin";
                    Field<TextBox>(video, "textBoxPassword").Text = "admin";
                    Field<Button>(video, "buttonOK").PerformClick();
                    return;
                }
                var main = forms.OfType<FormMainSDK>().SingleOrDefault();
                // the start has run (see AnprSetupTests.Run): an exit in the login dialog's closing loop ends the start
                if (loggedIn && main != null && forms.Count == 1 && AnprPrograms.Field<object>(main, "_recognizerControl") != null)
                {
                    timer.Stop();
                    mainTitle = main.Text;
                    user = Alrelin.BL.BD.AuthUserHelper.Instance.UserRights.Name;
                    // Программа -> Завершение работы: the administrator may exit
                    Field<MenuItem>(main, "menuItemExit").PerformClick();
                }
            };
            timer.Start();
            try
            {
                ApplicationBase.Inic(ApplicationType.Win);
                ApplicationBase.Run();
            }
            finally
            {
                timer.Dispose();
                NewServerRun();
            }
            Assert.Null(stuck);
            Assert.Equal("root", offered);
            Assert.Equal("Неверный пароль", refused);
            Assert.Equal("Domination АВТО Сервер Демо", mainTitle);
            Assert.False(ApplicationBase.CriticalError);
            Assert.Equal("root", user);
        }
    }
}
