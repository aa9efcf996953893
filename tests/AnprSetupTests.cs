using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.Auto;
using Alrelin.Auto.Controls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.Common.Controls;
using Alrelin.DominationWrapper;
using Mirivio.Extentions.Configuration.Implimentation;
using prinoVia;
using Xunit;
using ВидеоКлиент.Imp;
using static Tests.AnprChannelsTests;

namespace Tests
{
    /// <summary>
    /// The recognition server's setup (AppUI as AnprAppUITests starts it, on SQLSetup's demo database, against the video
    /// server stand-in): the channels' cameras chosen in the embedded control's tree from the servers its LAN search
    /// finds, and a cell's recognition parameters changed in "Режим настройки".
    /// </summary>
    [Collection("MariaDB")]
    public class AnprChannelsTests
    {
        internal static T Field<T>(object o, string name, Type type = null) =>
            (T)(type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        internal static object Call(object o, Type type, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>The program runs, logs in (root, then the video servers' account) and hands its main window to the
        /// steps, one a tick on the window's thread, each until it returns true; then it exits. Returns the step it
        /// stuck on (null: all done).</summary>
        internal static string Run(params Func<FormMainSDK, bool>[] steps)
        {
            string stuck = null;
            int step = 0, ticks = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList();
                if (++ticks > 300)
                {
                    timer.Stop();
                    stuck = "step " + step + "; " + string.Join(", ", forms.Select(f => f.GetType().Name + " '" + f.Text + "'"));
                    Application.Exit();
                    return;
                }
                var login = forms.OfType<FormDAAuthorisation>().FirstOrDefault();
                if (login != null)
                {
                    login.Password = "masterkey";
                    ((Button)login.AcceptButton).PerformClick();
                    return;
                }
                var video = forms.OfType<FormAuthorisation>().FirstOrDefault();
                if (video != null)
                {
                    Field<TextBox>(video, "textBoxLogin").Text = "admin";
                    Field<TextBox>(video, "textBoxPassword").Text = "secret";
                    Field<Button>(video, "buttonOK").PerformClick();
                    return;
                }
                var main = forms.OfType<FormMainSDK>().SingleOrDefault();
                // the steps begin once the start has run (the recognition control is made after the video servers' login):
                // a tick of the login dialog's closing loop also sees the main window alone, and a step's exception
                // there ends the start inside Mono's MapWindow, which then waits for ever
                if (main == null || forms.Count != 1 || Field<object>(main, "_recognizerControl", typeof(FormMainBase)) == null
                    || !steps[step](main) || ++step < steps.Length)
                    return;
                timer.Stop();
                Field<MenuItem>(main, "menuItemExit").PerformClick();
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
                AnprAppUITests.NewServerRun();
            }
            return stuck;
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        [Fact]
        public void AChannelsCameraChosenFromAServerTheSearchFoundIsStored()
        {
            AlrelinSQLSetupTests.FreshDatabase();
            AnprAppUITests.NewServerRun();
            LanSearchTests.ПоискНаЭтойМашине();
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 7002, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            MultiSelectTreeView дерево = null;
            Func<TreeNode> найденный = () => Nodes(дерево.Nodes).FirstOrDefault(n => n.Tag is IНайденныйСервер с && Equals(с.Host, адрес));
            Func<IВидеовход> камера = () => Nodes(дерево.Nodes).Select(n => n.Tag).OfType<IВидеовход>().FirstOrDefault(к => Equals(к.Host, адрес) && к.ПорядковыйНомер == 0);
            string видно = null;
            try
            {
                Assert.Null(Run(
                    main =>
                    {
                        // the channels' choice is open, its tree shows the server the search found where the user sees it
                        var control = Field<Domination.DominationControl>(main, "dominationControl", typeof(FormDominationBase));
                        var инспектор = Field<ВидеоКлиент.ИнспекторОбъектов>(Field<object>(control, "dominationControlInternal"), "инспекторОбъектов", typeof(ВидеоКлиент.главнаяФорма));
                        дерево = Field<MultiSelectTreeView>(инспектор, "деревоОбъектов");
                        var узел = найденный();
                        if (узел == null)
                            return false;
                        var точка = дерево.PointToScreen(new Point(узел.Bounds.X + 5, узел.Bounds.Y + узел.Bounds.Height / 2));
                        Control под = main;
                        for (Control c; (c = под.GetChildAtPoint(под.PointToClient(точка), GetChildAtPointSkip.Invisible)) != null; )
                            под = c;
                        видно = под.Name;
                        // its context menu (a right click): "Подключить"
                        Call(дерево, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, узел.Bounds.X + 5, узел.Bounds.Y + 2, 0));
                        дерево.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Подключить").PerformClick();
                        return true;
                    },
                    main =>
                    {
                        // its camera 1 dropped onto the first cell, then OK
                        var к = камера();
                        if (к == null)
                            return false;
                        var control = Field<Domination.DominationControl>(main, "dominationControl", typeof(FormDominationBase));
                        var r = control.VideoPanelsManager.Cells.First().GetCellBoundsInScreenCoords(false);
                        Call(((Cells.VideoPanelsManager)control.VideoPanelsManager).PrimaryVideoPanel, typeof(Control), "OnDragDrop", new DragEventArgs(new DataObject(
                            new ВидеоКлиент.utils.DragNDropData(к, null)), 0, r.X + r.Width / 2, r.Y + r.Height / 2, DragDropEffects.Copy, DragDropEffects.Copy));
                        Field<Button>(main, "buttonOK", typeof(FormDominationBase)).PerformClick();
                        return true;
                    }));
            }
            finally
            {
                стенд.Остановить();
            }
            Assert.Equal("деревоОбъектов", видно);
            // the first channel as the server reads it back: its name, host, port, camera
            var conf = ConfigManager.Instance.Current;
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            var ch = ChannelsRequester.GetChannels(conf.ApplicationKey).Single(c => c.channelIndex == 0);
            Assert.Equal("Канал 1 127.0.0.1 " + стенд.Порт + " 0", ch.channelName + " " + ch.ip + " " + ch.port + " " + ch.camIndex);
        }
    }

    /// <summary>The program's second run in one process stalls (Mono's WinForms keeps per-process state): a class of its own.</summary>
    [Collection("MariaDB")]
    public class AnprRecParamsTests
    {
        /// <summary>A fresh database and server run, with the channels as the channels' choice stores them: the first shows the started video-server stand-in's camera 1.</summary>
        internal static VideoServer.Сервер СКаналом()
        {
            AlrelinSQLSetupTests.FreshDatabase();
            AnprAppUITests.NewServerRun();
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var conf = ConfigManager.Instance.Current;
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            ChannelsRequester.SetChannels(Enumerable.Range(0, 4).Select(i => i == 0 ? new ChannelDescription("127.0.0.1", (ushort)стенд.Порт, 0, "Въезд", 0)
                : new ChannelDescription(null, 0, i, "Канал " + (i + 1), ChannelDescription.NoCamera)).ToArray(), conf.ApplicationKey);
            return стенд;
        }

        [Fact]
        public void ACellsRecognitionParametersChangedInSetupModeAreStored()
        {
            var стенд = СКаналом();
            var conf = ConfigManager.Instance.Current;
            RecognizerControlBase распознавание = null;
            try
            {
                Assert.Null(Run(
                    main =>
                    {
                        // recognition runs on the stored channels and the first cell has its picture; Программа -> Режим настройки
                        распознавание = Field<RecognizerControlBase>(main, "_recognizerControl", typeof(FormMainBase));
                        if (распознавание == null || !распознавание.HadBeenStarted || !распознавание.IsWorkingMode
                            || ((Alrelin.Auto.MyVideo.CellRecognizedBase)Field<Alrelin.Common.Video.VideoPanelBase>(распознавание, "_videoPanel", typeof(RecognizerControlBase))[0]).IsEmpty)
                            return false;
                        Field<MenuItem>(main, "menuItemChMode").PerformClick();
                        return true;
                    },
                    main =>
                    {
                        // a click on the first cell (its panel takes the button's release)
                        var панель = Field<Control>(распознавание, "_videoPanel", typeof(RecognizerControlBase));
                        var m = Message.Create(панель.Handle, 0x202, IntPtr.Zero, (IntPtr)((панель.Height / 4 << 16) | панель.Width / 4));
                        Call(панель, typeof(Control), "WndProc", m);
                        return true;
                    },
                    main =>
                    {
                        // the cell's parameters are offered: the plate size 192*48 is ticked too
                        var размер = Field<CheckBox>(распознавание, "CheckBoxNumberplateSize192x48", typeof(RecognizerControlBase));
                        if (!размер.Enabled || !размер.Visible)
                            return false;
                        размер.Checked = true;
                        return true;
                    }));
            }
            finally
            {
                стенд.Остановить();
            }
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            Assert.Equal(3 | 4, OptionsRequester.GetRecParams(conf, 0).carno_size_flags);
        }
    }
}
