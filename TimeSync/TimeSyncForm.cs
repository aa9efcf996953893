/*
 * Runs the time-sync program as a single instance that lives in the tray. It builds on
 * главнаяФорма, removes the video parts and keeps the server inspector and the log. Each connected
 * server's СинхронизацияВремени event goes to a group or individual controller, chosen from the
 * user settings. Restoring the window from the tray may first ask for the login. Closing the
 * window only hides it, unless the Exit menu or the end of the session asks to quit, and in that
 * case the message loop stops. The nested СвойстваПроекта dialog edits only server autosearch and
 * group sync.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using vi;
using System.Threading;
using System.Drawing;
using BalloonCS;
using commonUtils;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Логика;
using ILoginManager = ВидеоКлиент.Логика.ILoginManager;

namespace TimeSync
{
    public class TimeSyncForm : главнаяФорма
    {
        /// <summary>
        /// System-wide mutex name. A second copy of the program finds it taken and leaves Main at
        /// once.
        /// </summary>
        const string MutexName = "DominationTimeSync";

        System.ComponentModel.IContainer components;
        /// <summary>
        /// Static so that it stays held for the whole message loop and is released as the last step
        /// of Main.
        /// </summary>
        static Mutex mutex;

        private Version version = new Version(1, 0, 0);
        private IКонтроллёрСинхронизацииВремени контроллёрСинхронизацииВремени;
        /// <summary>
        /// True means a tray restore must pass the login dialog first. It is reloaded from
        /// LogOutOnMinimaze on project load and on every minimise, and cleared after a matching
        /// login.
        /// </summary>
        bool спрашиватьЛогин = true;
        /// <summary>
        /// Non-null only while the login dialog is open, so a second tray click brings that dialog
        /// forward instead of opening another.
        /// </summary>
        ВходDialog входDialog = null;
        /// <summary>
        /// завершаемРаботу marks a quit from the Exit menu. вышли makes the shutdown path in
        /// главнаяФорма_Closing run only once.
        /// </summary>
        bool завершаемРаботу, вышли;
        Project project;
        private ContextMenu contextMenu_Иконки;
        private MenuItem menuItem_Свернуть;
        private MenuItem menuItem_Развернуть;
        private MenuItem menuItem_Войти;
        private NotifyIcon notifyIcon;
        private Button button_ПодводкаВремени;
        private HoverBalloon baloonFor_button_ПодводкаВремени;

        public TimeSyncForm(УправляемаяФорма управляемаяФорма) : base(управляемаяФорма)
        {
            Title = "Синхронизация времени серверов Domination";
            управляемаяФорма.Text = Title;
            управляемаяФорма.TopMost = false;
            управляемаяФорма.LogSystem = this;
        }

        /// <summary>
        /// The base builds its controls first, so the hiding and removing below act on existing
        /// controls. Проект_AfterLoad is called directly once, so the menu check and
        /// спрашиватьЛогин match the current project without waiting for the next load.
        /// </summary>
        protected override void наляпатьКонтролы()
        {
            base.наляпатьКонтролы();
            InitializeComponent();
            menuItem_Autologin.Click += menuItem_Autologin_Click;
            SuspendLayout();

            button_ПодключитьВинт.Visible = false;
            menuItem_Вид.Visible = false;
            menuItem_ЛокСобытия.Visible = false;
            menuItem_ЛокПолитикаБезопасности.Visible = false;
            menuItem_СохранитьКак.Visible = false;
            Controls.Remove(VideoPanel);
            Controls.Remove(разделительРабочегоПространства);
            Controls.Remove(ползунок);
            panel_ДиалогаИИнспектора.Dock = DockStyle.Fill;
            button_X.Visible = false;
            Controls.SetChildIndex(panel_ДиалогаИИнспектора, 0);
            log.Height = 200;
            log.SimpleMode = true;
            // The new button takes the place of the local storage button, which
            // InitializeComponent hides.
            button_ПодводкаВремени.Location = button_ПодключитьЛокХранилище.Location;
            ResumeLayout();

            Project.AfterLoad += Проект_AfterLoad;
            Project.BeforeSave += Проект_BeforeSave;
            Проект_AfterLoad(Project);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TimeSyncForm));
            this.contextMenu_Иконки = new System.Windows.Forms.ContextMenu();
            this.menuItem_Свернуть = new System.Windows.Forms.MenuItem();
            this.menuItem_Развернуть = new System.Windows.Forms.MenuItem();
            this.menuItem_Войти = new System.Windows.Forms.MenuItem();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.button_ПодводкаВремени = new System.Windows.Forms.Button();
            this.panel_КнопокВИнспекторе.SuspendLayout();
            // 
            // инспекторОбъектов
            // 
            this.инспекторОбъектов.Name = "инспекторОбъектов";
            // 
            // разделительРабочегоПространства
            // 
            this.разделительРабочегоПространства.Name = "разделительРабочегоПространства";
            // 
            // panel_менюИТулбаров
            // 
            this.panel_менюИТулбаров.Name = "panel_менюИТулбаров";
            // 
            // panel_Тулбара
            // 
            this.panel_Тулбара.Name = "panel_Тулбара";
            // 
            // panel_Видов
            // 
            this.panel_Видов.Name = "panel_Видов";
            // 
            // тулбар
            // 
            this.тулбар.Name = "тулбар";
            this.тулбар.Visible = false;
            // 
            // тулБарВидов
            // 
            this.тулБарВидов.Name = "тулБарВидов";
            // 
            // imageList_дляТулБараКомманд
            // 
            this.imageList_дляТулБараКомманд.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_дляТулБараКомманд.ImageStream")));
            // 
            // myMenu2
            // 
            this.myMenu2.Name = "myMenu2";
            // 
            // панельПроигрывателя
            // 
            this.панельПроигрывателя.Name = "панельПроигрывателя";
            // 
            // panel_ИнспектораОбъектовИПанелиПроигрывателя
            // 
            this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Name = "panel_ИнспектораОбъектовИПанелиПроигрывателя";
            // 
            // ползунок
            // 
            this.ползунок.Name = "ползунок";
            // 
            // button_X
            // 
            this.button_X.Name = "button_X";
            // 
            // panel_Плеера
            // 
            this.panel_Плеера.Name = "panel_Плеера";
            // 
            // панельЭкспорта
            // 
            this.панельЭкспорта.Name = "панельЭкспорта";
            // 
            // button_ПодключитьЛокХранилище
            // 
            this.button_ПодключитьЛокХранилище.Name = "button_ПодключитьЛокХранилище";
            this.button_ПодключитьЛокХранилище.Visible = false;
            // 
            // panel_КнопокВИнспекторе
            // 
            this.panel_КнопокВИнспекторе.Controls.Add(this.button_ПодводкаВремени);
            this.panel_КнопокВИнспекторе.Name = "panel_КнопокВИнспекторе";
            this.panel_КнопокВИнспекторе.Size = new System.Drawing.Size(152, 16);
            this.panel_КнопокВИнспекторе.Controls.SetChildIndex(this.button_ПодводкаВремени, 0);
            this.panel_КнопокВИнспекторе.Controls.SetChildIndex(this.button_ПодключитьЛокХранилище, 0);
            this.panel_КнопокВИнспекторе.Controls.SetChildIndex(this.button_ПодключитьВинт, 0);
            // 
            // разделительНижний
            // 
            this.разделительНижний.Name = "разделительНижний";
            // 
            // log
            // 
            this.log.Name = "log";
            // 
            // panel_ДиалогаИИнспектора
            // 
            this.panel_ДиалогаИИнспектора.Name = "panel_ДиалогаИИнспектора";
            // 
            // button_ПодключитьВинт
            // 
            this.button_ПодключитьВинт.Name = "button_ПодключитьВинт";
            // 
            // contextMenu_Иконки
            // 
            this.contextMenu_Иконки.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Свернуть,
            this.menuItem_Развернуть,
            this.menuItem_Войти});
            this.contextMenu_Иконки.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // 
            // menuItem_Свернуть
            // 
            this.menuItem_Свернуть.DefaultItem = true;
            this.menuItem_Свернуть.Index = 0;
            this.menuItem_Свернуть.Text = "Свернуть";
            this.menuItem_Свернуть.Visible = false;
            this.menuItem_Свернуть.Click += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // menuItem_Развернуть
            // 
            this.menuItem_Развернуть.DefaultItem = true;
            this.menuItem_Развернуть.Index = 1;
            this.menuItem_Развернуть.Text = "Развернуть";
            this.menuItem_Развернуть.Visible = false;
            this.menuItem_Развернуть.Click += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // menuItem_Войти
            // 
            this.menuItem_Войти.DefaultItem = true;
            this.menuItem_Войти.Index = 2;
            this.menuItem_Войти.Text = "Вход в систему";
            this.menuItem_Войти.Click += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenu = this.contextMenu_Иконки;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Domination - Подводка времени";
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // button_ПодводкаВремени
            // 
            this.button_ПодводкаВремени.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_ПодводкаВремени.BackgroundImage")));
            this.button_ПодводкаВремени.Location = new System.Drawing.Point(104, 0);
            this.button_ПодводкаВремени.Name = "button_ПодводкаВремени";
            this.button_ПодводкаВремени.Size = new System.Drawing.Size(18, 16);
            this.button_ПодводкаВремени.TabIndex = 6;
            this.button_ПодводкаВремени.Click += new System.EventHandler(this.button_ПодводкаВремени_Click);
            // 
            // TimeSyncForm
            // 
            this.Name = "TimeSyncForm";
            this.panel_КнопокВИнспекторе.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing) { if (disposing && components != null) components.Dispose(); base.Dispose(disposing); }

        [STAThread]
        public static void Main()
        {
            bool createdNew;
            // Asks for initial ownership. If another process already holds the name, createdNew is
            // false and nothing else runs.
            mutex = new Mutex(true, MutexName, out createdNew);
            if (!createdNew) return;

            Thread.CurrentThread.Name = "GUI Thread";
            // The search for servers and the group time sync go to the address of the program's setting, as the client's do.
            var адресПоиска = System.Configuration.ConfigurationManager.AppSettings["ServersSearchAddress"];
            if (!string.IsNullOrEmpty(адресПоиска))
                StartupSettings.Instance.ServersSearchAddress = адресПоиска;

            var управляемаяФорма = new УправляемаяФорма();
            var timeSyncForm = new TimeSyncForm(управляемаяФорма);
            timeSyncForm.Dock = DockStyle.Fill;
            управляемаяФорма.Controls.Add(timeSyncForm);
            // Creates the window handles without showing the window, so only the tray icon appears
            // at start.
            управляемаяФорма.CreateControl();

            // Loads the packet constants from the embedded table before start connects to
            // anything.
            packetParser.packetConsts.Deserialize(magicDataStream);

            timeSyncForm.start(null, null);
            управляемаяФорма.Проект = timeSyncForm.рабочийПроект;

            timeSyncForm.notifyIcon.Visible = true;

            // Runs without a main form, so the loop ends only when Application.Exit is called in
            // главнаяФорма_Closing.
            Application.Run();

            timeSyncForm.Dispose();

            mutex.ReleaseMutex();
        }

        protected override About new_About()
        {
            var result = base.new_About();
            result.label_Версия.Text = version.ToString();
            return result;
        }

        protected override void menuItem_Помощь_Click(object sender, EventArgs e)
        {
            var helpForm = new HelpForm();
            // Opened from the menu, the checkbox is hidden and the stored help-on-start flag is
            // left unchanged.
            helpForm.ShowOnStart_Visible = false;
            helpForm.ShowDialog(this);
        }

        private void показатьСправку()
        {
            // Shown on every restore from the tray while the flag is true. Whatever the checkbox
            // holds when the dialog closes is stored, so unchecking it stops later shows.
            if (!project.ShowHelpOnStart)
                return;
            var helpForm = new HelpForm();
            helpForm.ShowOnStart_Visible = true;
            helpForm.ShowOnStart = true;
            helpForm.ShowDialog(this);
            project.ShowHelpOnStart = helpForm.ShowOnStart;
        }

        protected override void createToolTips()
        {
            base.createToolTips();
            baloonFor_button_ПодводкаВремени = new HoverBalloon();
            baloonFor_button_ПодводкаВремени.SetToolTip(button_ПодводкаВремени, false);
            baloonFor_button_ПодводкаВремени.Text = "Включить/выключить подводку времени";
        }

        protected override ВидеоКлиент.utils.Dialogs.СвойстваПроекта создатьДиалогСвойствПроекта(ПользовательскиеУстановкиType установки)
        {
            return new TimeSync.СвойстваПроекта(установки, this);
        }

        protected override void VideoPanel_Start()
        {
        }

        protected override void перейтиВВидОтладочногоМонитора(Сервер сервер, bool архив) { }

        protected override void логикаИзмененияВысотыЛога(ПользовательскиеУстановкиType установки) { }

        protected override void логикаИзмененияШириныИнспектора(ПользовательскиеУстановкиType установки) { }

        /// <summary>
        /// A controller is created only when the wanted kind differs from the current one. For
        /// example, switching group sync on while an individual controller exists replaces it, and
        /// applying the same setting again keeps the existing controller.
        /// </summary>
        protected override void применитьПользовательскиеУстановки(ПользовательскиеУстановкиType установки)
        {
            base.применитьПользовательскиеУстановки(установки);

            if (установки.ГрупповаяПодводкаВремени)
            {
                if (!(контроллёрСинхронизацииВремени is КонтроллёрГрупповойСинхронизацииВремени))
                    контроллёрСинхронизацииВремени = new КонтроллёрГрупповойСинхронизацииВремени((ILogSystem)this, (ILoginManager)this, UDPClient);
            }
            else
                if (!(контроллёрСинхронизацииВремени is КонтроллёрИндивидуальнойСинхронизацииВремени))
                    контроллёрСинхронизацииВремени = new КонтроллёрИндивидуальнойСинхронизацииВремени((ILogSystem)this);
        }

        protected override void действияПриЛогине()
        {
            // The credentials go to the server factory before the profile settings are applied and
            // the servers are connected. A failing Hello is swallowed, so the login event is still
            // logged.
            фабрикаСерверов.сменаПользователя(Имя, Пароль);

            установитьНастройкиИзПрофиля();
            ConnectServers();
            try
            {
                UDPClient.Hello();
            }
            catch { }

            log_добавитьСобытие(new Событие(string.Format(res_GetString(Сообщение.ВходПользователя), Имя), ТипСобытияEnum.Информация));

            OnAfterLogin();
        }

        protected override void создатьВнутреннийОбъекты()
        {
            base.создатьВнутреннийОбъекты();

            фабрикаСерверов.ТолькоПодводкаВремени = true;
        }

        protected override void действияПриПодключенииСервера(Сервер сервер)
        {
            base.действияПриПодключенииСервера(сервер);
            // Hooks each server as it connects, so every server's sync requests reach
            // сервер_СинхронизацияВремени.
            сервер.СинхронизацияВремени += new СерверHandler(сервер_СинхронизацияВремени);
        }

        void сервер_СинхронизацияВремени(Сервер сервер)
        {
            // Requests that arrive before the user settings create a controller are dropped.
            if (контроллёрСинхронизацииВремени != null)
                контроллёрСинхронизацииВремени.синхронизация(сервер);
        }

        protected override void первоначальныйЛогин()
        {
            ((TProject)Project).Load("TimeSync");
            // Both the project and the profile use the fixed name TimeSync rather than a user
            // name.
            открытьПрофиль("TimeSync");
        }

        protected override void открытьПрофиль(string userName)
        {
            // Runs only on the first call. Without a stored login, Имя and Пароль keep their
            // current values.
            if (неЗалогинились)
            {
                //чтобы не перезаписать существующий логин на пустой
                project.извлечьЛогин(ref Имя, ref Пароль);
                неЗалогинились = false;
            }
        }

        protected override XMLProject создатьПроект(string path)
        {
            project = new Project(path, version);
            return project;
        }

        void Проект_AfterLoad(IXmlStorage sender)
        {
            // The Autologin check mirrors LogOutOnMinimaze: checked means the login is asked.
            спрашиватьЛогин = project.LogOutOnMinimaze;
            menuItem_Autologin.Checked = спрашиватьЛогин;
        }

        void Проект_BeforeSave(IXmlStorage sender)
        {
            project.запомнитьЛогин(Имя, Пароль);
        }

        /// <summary>
        /// Serves the tray double-click and all three icon menu items. The login loop repeats until
        /// the entered name and password equal Имя and Пароль, and Cancel leaves with the window
        /// unchanged. The window is then hidden if visible and shown otherwise. The finally block
        /// clears входDialog and refreshes the menu on every path.
        /// </summary>
        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (входDialog != null)
            {
                входDialog.Focus();
                входDialog.Activate();
                return;
            }
            
            try
            {
                while (спрашиватьЛогин)
                {
                    входDialog = new ВходDialog(this.настройки);
                    входDialog.Имя = Имя;
                    // With no stored login (a new install) the name is typed, and the name and password given become the program's login.
                    входDialog.ИмяФиксировано = Имя != string.Empty;

                    if (входDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // With no name yet, the typed values go to relogin, and the comparison
                        // below then decides whether the loop ends.
                        if (Имя == string.Empty)
                            relogin(входDialog.Имя, входDialog.Пароль);
                        if (входDialog.Имя == Имя && входDialog.Пароль == Пароль)
                            спрашиватьЛогин = false;
                    }
                    else
                        return;
                }
                
                if (управляемаяФорма.Visible)
                    OnMinimaze();
                else
                {
                    управляемаяФорма.Show();
                    //вовзращаем форму из минимизированного состояния, если надо
                    if (управляемаяФорма.WindowState == FormWindowState.Minimized)
                        управляемаяФорма.WindowState = FormWindowState.Normal;
                    управляемаяФорма.Activate();

                    videoPanel.FormMinimize = false;
                    // Help is offered only when the window is brought up, never when it is hidden.
                    показатьСправку();
                }
            }
            finally
            {
                входDialog = null;
                обновитьМенюИконки();
            }
        }

        protected override void menuItem_Выход_Click(object sender, System.EventArgs e)
        {
            завершаемРаботу = true;
            управляемаяФорма.Close();
        }

        void OnMinimaze()
        {
            // Reloaded on every hide, so with LogOutOnMinimaze set the next restore asks the login
            // again.
            спрашиватьЛогин = project.LogOutOnMinimaze;
            управляемаяФорма.Hide();
            обновитьМенюИконки();
        }

        private void обновитьМенюИконки()
        {
            // While a login is needed only the login item shows. Otherwise exactly one of the
            // restore and minimise items shows, picked by Visible, which is false while the host
            // window is hidden.
            menuItem_Развернуть.Visible = !спрашиватьЛогин && !Visible;
            menuItem_Свернуть.Visible = !спрашиватьЛогин && Visible;
            menuItem_Войти.Visible = спрашиватьЛогин;
        }

        protected override void главнаяФорма_Closing(object sender, CancelEventArgs e)
        {
            // Anything other than a session end or the Exit menu cancels the close and hides the
            // window to the tray.
            if (управляемаяФорма.QueryEndSession || завершаемРаботу)
            {
                // Application.Exit below asks this window again (Mono): the program stops and saves its profile once
                if (вышли)
                    return;
                вышли = true;
                base.главнаяФорма_Closing(sender, e);
                // The tray icon is hidden before the loop stops.
                notifyIcon.Visible = false;
                Application.Exit();
            }
            else
            {
                e.Cancel = true;
                OnMinimaze();
            }
        }

        private void menuItem_Autologin_Click(object sender, EventArgs e)
        {
            // Only the stored setting changes here. спрашиватьЛогин picks it up at the next
            // minimise or project load.
            menuItem_Autologin.Checked = !menuItem_Autologin.Checked;
            project.LogOutOnMinimaze = menuItem_Autologin.Checked;
        }

        private void button_ПодводкаВремени_Click(object sender, EventArgs e)
        {
            // Each selected server flips on its own, so a mixed selection stays mixed. Nodes
            // that are not a Сервер are skipped.
            foreach (var объект in инспекторОбъектов.SelectedObjects)
            {
                var сервер = объект as Сервер;
                if (сервер != null)
                    сервер.ВключенаСинхронизацияВремени = !сервер.ВключенаСинхронизацияВремени;
            }
        }

      /// <summary>
      /// Read once in Main by packetParser.packetConsts.Deserialize.
      /// </summary>
      static byte[] magicDataStream = new byte[] { 
        0x56, 0x49, 0x50, 0x41, 0x4b, 0x53, 0x52, 0x55, 0x10, 0x00, 0x00, 0x00, 0x0c, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x10, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00
      };
    }

    /// <summary>
    /// Settings dialog reduced to the general tab, with a group time-sync checkbox added to it.
    /// </summary>
    public class СвойстваПроекта : ВидеоКлиент.utils.Dialogs.СвойстваПроекта
    {
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox checkBox_ГрупповаяПодводкаВремени;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.checkBox_ГрупповаяПодводкаВремени = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tabPage_Общие.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOK
            // 
            this.buttonOK.Name = "buttonOK";
            // 
            // groupBox1
            // 
            this.groupBox1.Name = "groupBox1";
            // 
            // подложка
            // 
            this.подложка.Name = "подложка";
            // 
            // groupBox3
            // 
            this.groupBox3.Name = "groupBox3";
            // 
            // checkBox_АвтопоискСерверов
            // 
            this.checkBox_АвтопоискСерверов.Name = "checkBox_АвтопоискСерверов";
            // 
            // checkBox_ВремяВтитрах
            // 
            this.checkBox_ВремяВтитрах.Name = "checkBox_ВремяВтитрах";
            // 
            // groupBox_СигналТревоги
            // 
            this.groupBox_СигналТревоги.Name = "groupBox_СигналТревоги";
            // 
            // groupBox2
            // 
            this.groupBox2.Name = "groupBox2";
            // 
            // groupBoxMonitors
            // 
            this.groupBoxMonitors.Name = "groupBoxMonitors";
            // 
            // groupBox_ЦветТитров
            // 
            this.groupBox_ЦветТитров.Name = "groupBox_ЦветТитров";
            // 
            // checkBox_ДатаВтитрах
            // 
            this.checkBox_ДатаВтитрах.Name = "checkBox_ДатаВтитрах";
            // 
            // groupBox_ГрафУскорение
            // 
            this.groupBox_ГрафУскорение.Name = "groupBox_ГрафУскорение";
            // 
            // groupBox_ФонТитров
            // 
            this.groupBox_ФонТитров.Name = "groupBox_ФонТитров";
            // 
            // tabControl
            // 
            this.tabControl.Name = "tabControl";
            // 
            // tabPage_СнимкиЗаписи
            // 
            this.tabPage_СнимкиЗаписи.Name = "tabPage_СнимкиЗаписи";
            // 
            // tabPage_Общие
            // 
            this.tabPage_Общие.Controls.Add(this.checkBox_ГрупповаяПодводкаВремени);
            this.tabPage_Общие.Name = "tabPage_Общие";
            this.tabPage_Общие.Controls.SetChildIndex(this.checkBox_ГрупповаяПодводкаВремени, 0);
            this.tabPage_Общие.Controls.SetChildIndex(this.checkBox_АвтопоискСерверов, 0);
            // 
            // сomboBox_Ускорение
            // 
            this.сomboBox_Ускорение.Name = "сomboBox_Ускорение";
            // 
            // checkBox_ГрупповаяПодводкаВремени
            // 
            this.checkBox_ГрупповаяПодводкаВремени.Location = new System.Drawing.Point(16, 48);
            this.checkBox_ГрупповаяПодводкаВремени.Name = "checkBox_ГрупповаяПодводкаВремени";
            this.checkBox_ГрупповаяПодводкаВремени.Size = new System.Drawing.Size(184, 40);
            this.checkBox_ГрупповаяПодводкаВремени.TabIndex = 25;
            this.checkBox_ГрупповаяПодводкаВремени.Text = "Групповая подводка времени";
            this.toolTip.SetToolTip(this.checkBox_ГрупповаяПодводкаВремени, "При групповой подводке времени всем серверам Domination в сети посылается новое значение времени, которое они должны установить.");
            // 
            // СвойстваПроекта
            // 
            this.Name = "СвойстваПроекта";
            this.tabPage_Общие.ResumeLayout(false);

        }

        public СвойстваПроекта(ПользовательскиеУстановкиType установки, IMessageBoxManager messageBoxManager) : base(установки, false, messageBoxManager)
        {
            InitializeComponent();
            // Every tab except the general one is removed.
            tabControl.TabPages.Clear();
            tabControl.TabPages.Add(tabPage_Общие);

            checkBox_ГрупповаяПодводкаВремени.Checked = установки.ГрупповаяПодводкаВремени;
        }

        /// <summary>
        /// Empty, because the snapshot and recording tab is removed and its folders are not
        /// checked.
        /// </summary>
        protected override void проверкаПапокСнимковИЗаписей() { }

        /// <summary>
        /// Does not call the base method, so only these two fields are written and every other
        /// field of установки keeps its value.
        /// </summary>
        protected override void построитьУстановки(ПользовательскиеУстановкиType установки)
        {
            установки.АвтопоискСерверов = checkBox_АвтопоискСерверов.Checked;
            установки.ГрупповаяПодводкаВремени = checkBox_ГрупповаяПодводкаВремени.Checked;
        }
    }
}
