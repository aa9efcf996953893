using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using Cells;
using Clients;
using Connections;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;
using ВидеоКлиент.UI.TreeOfViews;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
	/// <summary>
	/// The client's main form (its main half; the designer half lays out the controls). It joins the
	/// server and storage dispatchers, the object inspector, the player panel, the views tree and the
	/// video panels, and carries the program through login, the project and the commands of its
	/// menu and toolbar. The configurator, TimeSync and the ActiveX control derive from it.
	/// </summary>
	public abstract partial class главнаяФорма : vi.IMessageBoxManager, IДиалогManager
	{
		#region controls of the designer half

		/// <summary>Image indexes of the sound button, on and off.</summary>
		protected const int иконкаЗвука = 11;
		protected const int иконкаЗвукаВыкл = 12;
		/// <summary>Image index (views toolbar) of the button that starts switching views by timer.</summary>
		protected const int индексИконкиСтартТаймера = 18;

		protected System.Windows.Forms.MainMenu mainMenu;
		protected System.Windows.Forms.MenuItem menuItem_Проект;
		protected System.Windows.Forms.MenuItem menuItem_СвойстваПроекта;
		protected System.Windows.Forms.MenuItem menuItem_ЛокСобытия;
		protected System.Windows.Forms.MenuItem menuItem_ЛокПолитикаБезопасности;
		protected System.Windows.Forms.MenuItem menuItem_НастройкаПолитикиБезопасности;
		protected System.Windows.Forms.MenuItem menuItem_СменаПароляПолитикиБезопасности;
		protected System.Windows.Forms.MenuItem menuItem_Сохранить;
		protected System.Windows.Forms.MenuItem menuItem_СохранитьКак;
		protected System.Windows.Forms.MenuItem menuItem_РазделительВПроекте;
		protected System.Windows.Forms.MenuItem menuItem_Autologin;
		protected System.Windows.Forms.MenuItem menuItem_Login;
		protected System.Windows.Forms.MenuItem menuItem_Выход;
		protected System.Windows.Forms.MenuItem menuItem_Вид;
		protected System.Windows.Forms.MenuItem menuItem_ВидНовый;
		protected System.Windows.Forms.MenuItem menuItem_ВидРедактировать;
		protected System.Windows.Forms.MenuItem menuItem_ВидУдалить;
		protected System.Windows.Forms.MenuItem menuItem_ВидКопировать;
		protected System.Windows.Forms.MenuItem menuItem_РазделительВВиде;
		protected System.Windows.Forms.MenuItem menuItem_Вид_Очистить;
		protected System.Windows.Forms.MenuItem menuItem_Помощь;
		protected System.Windows.Forms.MenuItem menuItem_Справка;
		protected System.Windows.Forms.MenuItem menuItem_РазделительВПомощи;
		protected System.Windows.Forms.MenuItem menuItem_About;
		protected System.Windows.Forms.ImageList imageList_дляТулБараКомманд;
		protected System.Windows.Forms.ImageList imageList_ДляВидов;
		protected System.Windows.Forms.ContextMenu contextMenu_ИнспектораОбъектов;
		protected System.Windows.Forms.Splitter разделительРабочегоПространства;
		protected System.Windows.Forms.Panel panel_менюИТулбаров;
		protected System.Windows.Forms.Panel panel_тулбоксов;
		protected System.Windows.Forms.Panel panel_Видов;
		protected MyMenu.ScrollableToolBox тулБарВидов;
		protected System.Windows.Forms.Panel panel_Тулбара;
		protected System.Windows.Forms.ToolBar тулбар;
		protected System.Windows.Forms.ToolBarButton toolBarButton_разделитель1;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Map;
		protected System.Windows.Forms.ToolBarButton toolBarButton_ViewsTree;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Панель;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Log;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Снимок;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Print;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Запись;
		protected System.Windows.Forms.ToolBarButton toolBarButton_TrueSize;
		protected System.Windows.Forms.ToolBarButton separator;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Sound;
		protected System.Windows.Forms.ToolBarButton toolBarButton_separator2;
		protected System.Windows.Forms.ToolBarButton toolBarButton_PlayBack;
		protected System.Windows.Forms.ToolBarButton toolBarButton_Play;
		protected MyMenu.MyMenu myMenu2;
		protected System.Windows.Forms.ContextMenu contextMenu_Виды;
		protected System.Windows.Forms.ToolBarButton separator1;
		protected System.Windows.Forms.ToolBarButton разделительРеальныхИАрхивныхВидов;
		protected System.Windows.Forms.Panel panel_ИнспектораОбъектовИПанелиПроигрывателя;
		protected internal ВидеоКлиент.ИнспекторОбъектов инспекторОбъектов;
		protected System.Windows.Forms.Splitter splitter;
		protected System.Windows.Forms.Panel panel_Плеера;
		protected ВидеоКлиент.ПанельПроигрывателя панельПроигрывателя;
		protected ВидеоКлиент.utils.Ползунок ползунок;
		protected System.Windows.Forms.Panel panel_X;
		protected System.Windows.Forms.CheckBox button_KeepRatio;
		protected System.Windows.Forms.Button button_X;
		protected System.Windows.Forms.Panel panel_КнопокВИнспекторе;
		protected ВидеоКлиент.UI.CommandsToolbar inspectorToolbar;
		protected System.Windows.Forms.Splitter разделительНижний;
		protected System.Windows.Forms.Panel panel_ДиалогаИИнспектора;
		protected ВидеоКлиент.utils.Log log;
		protected System.Drawing.Size Size;

		#endregion

		#region the form and its state

		/// <summary>
		/// The one main form of the program; the model's classes write to its log through it.
		/// </summary>
		public static главнаяФорма ГлавнаяФорма { get; private set; }

		/// <summary>
		/// The text of a message of the client (Сообщение, StringConsts); the form's resources may
		/// hold a localized text under the message as its name, else the message itself is shown.
		/// </summary>
		public static string res_GetString(string сообщение)
		{
			try
			{
				var текст = ресурсыСообщений.GetString(сообщение);
				if (!string.IsNullOrEmpty(текст))
					return текст;
			}
			catch (System.Resources.MissingManifestResourceException) { }
			return сообщение;
		}

		static readonly System.Resources.ResourceManager ресурсыСообщений =
			new System.Resources.ResourceManager(typeof(главнаяФорма));

		protected readonly IУправляемаяФорма управляемаяФорма;
		protected readonly bool oneInstance;
		protected readonly string profile;
		protected readonly IRestarter restarter;

		/// <summary>Title of the program window; a derived form sets its own.</summary>
		protected string Title;

		protected Настройки настройки;
		protected string Имя = string.Empty;
		protected string Пароль = string.Empty;
		protected bool вошлиАнонимно;
		/// <summary>True until a name and password were taken from a login or the profile.</summary>
		protected bool неЗалогинились = true;

		protected СистемныеОбъекты системныеОбъекты;
		protected TTCPClientList ClientList;
		protected Clients.TServerList ServerList;
		protected Decoders.DecodersManager decodersManager;
		protected PlayerEventListener players;
		/// <summary>The servers' decoded archive frames on their way to the players' list, one after another.</summary>
		private System.Threading.Tasks.Task кадрыСерверов = System.Threading.Tasks.Task.CompletedTask;
		/// <summary>The frames of each player on their way to the players' list: its acknowledgements are held back while any waits.</summary>
		private readonly Dictionary<IPlayer, int> ждущиеКадры = new Dictionary<IPlayer, int>();
		/// <summary>The time (ms) of the frame or sound that the players' list put out last.</summary>
		private long выведено;
		private utils.КнопкаВоспр кнопкаВоспр;
		private utils.КнопкаВоспрНазад кнопкаВоспрНазад;
		protected ФабрикаСерверов фабрикаСерверов;
		protected ДиспетчерСерверов диспетчерСерверов;
		protected ДиспетчерХранилищ диспетчерХранилищ;
		private PinsPresenterLogic pinsPresenterLogic;
		private PinsImageList pinsImageList;
		private МеханизмПлавногоВключения25ксПриОткрытииВида механизмПлавногоВключения;
		private VideoPanelsLogic videoPanelsLogic;
		private МеханизмРедактированияДетекторов механизмРедактированияДетекторов;
		private МеханизмРедактированияPrivacyZone механизмРедактированияPrivacyZone;
		private МеханизмРедактированияТочекСоответствия механизмРедактированияТочекСоответствия;
		private CLIDispatcher cliDispatcher;
		private JoystickLogic joystickLogic;
		private PTZLogic ptzLogic;
		private МеханизмУправленияПодчинённойПоворотнойКамерой подчинённаяPTZКамера;
		private Логика.Интеграция.ИнтеграцияСОрион интеграцияСОрион;
		private Imp.События.ДиспетчерТрВида диспетчерТрВида;
		private Imp.События.МенеджерЛокальныхСобытий менеджерЛокальныхСобытий;
		private EmailSystem почта;
		/// <summary>The alarms' sounds (winmm); its default is the project's preset "Сигнал тревоги".</summary>
		private readonly SoundSystem звуки = new SoundSystem();
		private readonly Dictionary<Сервер, AnalyticsEventsDispatcher> аналитикаСерверов = new Dictionary<Сервер, AnalyticsEventsDispatcher>();
		protected PresentersManager presentersManager;
		protected TreeViewPresenter treeViewPresenter;
		protected AutoSearchServersLogic autoSearchServersLogic;
		protected GUILogic guiLogic;
		protected readonly Таймер секундныйТаймер = new Таймер(1000, true);
		private IVideoWatchdog videoWatchdog;
		protected МеханизмПереключенияВидовПоТаймеру механизмПереключенияВидовПоТаймеру;
		protected ДиспетчерОткрытияВидовПоТревоге диспетчерОткрытияВидовПоТревоге;
		protected ToolBarButton кнопкаПереключенияВидовПоТаймеру;
		protected ViewsTreeProject viewsTreeProject;
		protected Security.ЛогикаВызоваДиалогаНастроек логикаЛокПолитики;
		protected Button button_ПодключитьВинт;
		protected Button button_ПодключитьЛокХранилище;


		/// <summary>Builders the ActiveX control hands in for parts that live outside this library.</summary>
		protected Func<ExportPanel> CreateExportPanel;
		/// <summary>The export panel in the player panel's place (the host's, or the plain one of the client).</summary>
		protected ExportPanel панельЭкспорта;
		protected Func<ISoundWrapper> InitSoundFunc;
		protected Func<bool, string, uint, Delegate, Delegate, Логика.Интеграция.IOrionConnectionWrapper> InitOrionConnectionFunc;

		private XMLProject проект;
		private ВидType вид;
		private bool открываетсяВид;
		/// <summary>Reports the user's actions to the users-actions observer.</summary>
		protected IUsersActionsLogger usersActionsLogger;
		private readonly Dictionary<Keys, Tuple<NetAddress, int>> горячиеКлавиши = new Dictionary<Keys, Tuple<NetAddress, int>>();

		#endregion

		#region constructors

		/// <summary>
		/// For a host without a window of its own (the ActiveX control): the form stands for its
		/// window itself.
		/// </summary>
		protected главнаяФорма()
			: this(new NullФорма(), false, null, null)
		{
			((NullФорма)управляемаяФорма).Stub = this;
		}

		protected главнаяФорма(IУправляемаяФорма управляемаяФорма)
			: this(управляемаяФорма, false, null, null)
		{
		}

		/// <param name="oneInstance">only one copy of the program may run</param>
		/// <param name="profile">the user profile to open without asking, or null</param>
		/// <param name="restarter">restarts the program after settings that need it, or null</param>
		protected главнаяФорма(IУправляемаяФорма управляемаяФорма, bool oneInstance, string profile, IRestarter restarter)
		{
			ГлавнаяФорма = this;
			this.управляемаяФорма = управляемаяФорма;
			this.oneInstance = oneInstance;
			this.profile = profile;
			this.restarter = restarter;
			Title = StringConsts.DominationTitle;
			InitializeComponent();
			button_ПодключитьВинт = new Button { Size = new Size(18, 16), Location = new Point(80, 0), Text = "H" };
			button_ПодключитьЛокХранилище = new Button { Size = new Size(18, 16), Location = new Point(104, 0), Text = "L" };
			button_ПодключитьЛокХранилище.Click += button_ПодключитьЛокХранилище_Click;
			button_ПодключитьВинт.Click += (s, e) => new Логика.ПодключениеВинта.ЛогикаПодключенияВинта(this, диспетчерХранилищ, рабочийПроект).вызвать(this);
			panel_КнопокВИнспекторе.Controls.Add(button_ПодключитьВинт);
			panel_КнопокВИнспекторе.Controls.Add(button_ПодключитьЛокХранилище);
			button_ПодключитьВинт.BringToFront(); // over the inspector's toolbar, which fills the panel
			button_ПодключитьЛокХранилище.BringToFront();
			кнопкаПереключенияВидовПоТаймеру = new ToolBarButton { Style = ToolBarButtonStyle.ToggleButton, ToolTipText = "Переключать виды по таймеру", ImageIndex = индексИконкиСтартТаймера };
			тулБарВидов.ToolBar.ImageList = imageList_ДляВидов;
			тулБарВидов.ToolBar.ButtonClick += тулБарВидов_ButtonClick;
			TreeOfViewsLogic.LogSystem = this;
			TreeOfViewsLogic.Commands = new ViewCommands(вид => сменаВида(вид.имя), редактироватьВид, новыйВид);
			управляемаяФорма.Closing += главнаяФорма_Closing;
		}

		#endregion

		#region start, login, profile

		/// <summary>
		/// Sets the client going: the inner objects, the login (with the given name, or the
		/// profile's, or asked), then the controls that need the loaded project.
		/// </summary>
		public virtual void start(string login, string password)
		{
			initInternal(login, password);
			наляпатьКонтролы();
			createToolTips();
			VideoPanel_Start();
			запуститьКоманды();
			запуститьПсевдосервер();
			отметитьТекущийВидВЗаголовке();
		}

		/// <summary>Stops the client: servers, storages and threads; the project is saved.</summary>
		public virtual void stop()
		{
			секундныйТаймер.Enabled = false;
			open1stViewLogic?.Stop();
			usersActionsLogger?.Logout();
			(usersActionsLogger as IDisposable)?.Dispose();
			диспетчерОткрытияВидовПоТревоге?.Dispose();
			менеджерЛокальныхСобытий?.Dispose();
			диспетчерТрВида?.Dispose();
			autoSearchServersLogic?.Dispose();
			if (Project != null && Project.Savable)
				Project.Save();
			if (диспетчерСерверов != null)
				foreach (var сервер in диспетчерСерверов.Подключённые.ToList())
					диспетчерСерверов.отключить(сервер);
			диспетчерХранилищ?.ВыключитьВсех();
			остановитьПсевдосервер();
			VideoPanelsManager?.Dispose();
			ServerList?.Abort();
			ClientList?.Abort();
			// the decoders the cameras gave back to the pools: a PRO camera's decoder holds a port of the native player library,
			// whose thread would keep the program from ending
			decodersManager?.Dispose();
		}

		/// <summary>Logs in again under another name: the servers are dropped and the new profile opened.</summary>
		public virtual void relogin()
		{
			if (Project != null && Project.Savable)
				Project.Save();
			закрытьВид();
			удалитьВсеСервера();
			usersActionsLogger?.Logout();
			OnLogout?.Invoke();
			неЗалогинились = true;
			спроситьИмяИоткрытьПрофиль();
			действияПриЛогине();
			OnReLogin?.Invoke();
			отметитьТекущийВидВЗаголовке();
		}

		/// <summary>Logs in again under the given name and password, without asking.</summary>
		public virtual void relogin(string login, string password)
		{
			if (Project != null && Project.Savable)
				Project.Save();
			закрытьВид();
			удалитьВсеСервера();
			usersActionsLogger?.Logout();
			OnLogout?.Invoke();
			Имя = login ?? string.Empty;
			Пароль = password ?? string.Empty;
			вошлиАнонимно = string.IsNullOrEmpty(login);
			неЗалогинились = false;
			открытьПрофиль(Имя);
			действияПриЛогине();
			OnReLogin?.Invoke();
			отметитьТекущийВидВЗаголовке();
		}

		protected virtual void initInternal(string login, string password)
		{
			SetupObjects();

			if (login != null)
			{
				Имя = login;
				Пароль = password ?? string.Empty;
				вошлиАнонимно = false;
				неЗалогинились = false;
				открытьПрофиль(Имя);
			}
			else
				первоначальныйЛогин();

			действияПриЛогине();
		}

		/// <summary>The settings of the program and the client's inner objects.</summary>
		protected void SetupObjects()
		{
			// A host's impersonateSettings before start has chosen them already.
			настройки = настройки ?? new Настройки(Title);
			создатьВнутреннийОбъекты();
		}

		/// <summary>
		/// The first login of the program: the profile named on the command line, or the stored
		/// name and password when logging in automatically, else asked.
		/// </summary>
		protected virtual void первоначальныйЛогин()
		{
			if (!string.IsNullOrEmpty(profile))
			{
				Имя = profile;
				Пароль = настройки.ПоследнийЛогин == profile ? настройки.ПоследнийПароль ?? string.Empty : string.Empty;
				неЗалогинились = false;
				открытьПрофиль(Имя);
			}
			else if (настройки.ПоследнийПароль != null && !string.IsNullOrEmpty(настройки.ПоследнийЛогин))
			{
				Имя = настройки.ПоследнийЛогин;
				Пароль = настройки.ПоследнийПароль;
				неЗалогинились = false;
				открытьПрофиль(Имя);
			}
			else
				спроситьИмяИоткрытьПрофиль();
		}

		/// <summary>
		/// Asks the name and password (ВходDialog refuses an empty name); cancelling it logs in
		/// anonymously. Then the user's profile is opened.
		/// </summary>
		protected virtual void спроситьИмяИоткрытьПрофиль()
		{
			using (var входDialog = new ВходDialog(настройки))
			{
				if (входDialog.ShowDialog(УправляемаяФорма) == DialogResult.OK)
				{
					Имя = входDialog.Имя;
					Пароль = входDialog.Пароль;
					вошлиАнонимно = false;
					настройки.ПоследнийЛогин = Имя;
				}
				else
				{
					Имя = string.Empty;
					Пароль = string.Empty;
					вошлиАнонимно = true;
				}
			}
			неЗалогинились = false;
			открытьПрофиль(Имя);
		}

		/// <summary>
		/// Loads the user's profile into the project and builds the views tree of it.
		/// </summary>
		protected virtual void открытьПрофиль(string userName)
		{
			Project.Load(вошлиАнонимно ? StringConsts.ЛОКАЛЬНЫЙ_ПОЛЬЗОВАТЕЛЬ : userName);

			TreeOfViewsLogic.OnLogin(Project,
			                         viewsTreeProject,
			                         вошлиАнонимно,
			                         !вошлиАнонимно && логикаЛокПолитики.Политика.Профиль,
			                         contextMenu_Виды,
			                         тулБарВидов,
			                         скорректироватьМенюРедактированиеИУдаление,
			                         кнопкаПереключенияВидовПоТаймеру_Обновить,
			                         кнопкаПереключенияВидовПоТаймеру,
			                         механизмПереключенияВидовПоТаймеру,
			                         разделительРеальныхИАрхивныхВидов);
		}

		/// <summary>
		/// The project of the client: the views tree over the XML profile with the alarm view.
		/// </summary>
		protected virtual XMLProject создатьПроект(string path)
		{
			viewsTreeProject = new ViewsTreeProject(null);
			return new ПроектСТрВидом(path, VersionInfo.Instance, viewsTreeProject);
		}

		/// <summary>
		/// After a login: the servers' factory takes the user, the profile's settings are applied,
		/// the profile's servers are connected and the login is logged.
		/// </summary>
		protected virtual void действияПриЛогине()
		{
			фабрикаСерверов.сменаПользователя(Имя, Пароль);
			установитьНастройкиИзПрофиля();
			запуститьЛокальныеСобытия();
			ConnectServers();
			// The link to the "Орион" security system, when the user's profile asks for it.
			интеграцияСОрион?.Dispose();
			интеграцияСОрион = new Логика.Интеграция.ИнтеграцияСОрион(проект, this, собственныйАдрес(), диспетчерСерверов,
				this, секундныйТаймер, this, управляемаяФорма);
			интеграцияСОрион.init(УправляемаяФорма, InitOrionConnectionFunc);
			log_добавитьСобытие(new Событие(string.Format(res_GetString(Сообщение.ВходПользователя), вошлиАнонимно ? "guest" : Имя), ТипСобытияEnum.Информация));
			usersActionsLogger?.Login(вошлиАнонимно ? "guest" : Имя);
			открытьПервыйВид();
			OnAfterLogin();
		}

		/// <summary>
		/// The profile's local events: the alarm view's cells (the project asks its dispatcher for
		/// them) and the rules, timers and zones the servers' objects fire.
		/// </summary>
		private void запуститьЛокальныеСобытия()
		{
			менеджерЛокальныхСобытий?.Dispose();
			диспетчерТрВида?.Dispose();
			var тревожныйВид = рабочийПроект.GetViewAttributes(ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД);
			диспетчерТрВида = new Imp.События.ДиспетчерТрВида(this, тревожныйВид?.числоЯчеек ?? 1);
			if (проект is ПроектСТрВидом проектСТрВидом)
				проектСТрВидом.ДиспетчерТрВида = диспетчерТрВида;
			почта = почта ?? new EmailSystem(this);
			почта.DeserializeSettings(проект);
			менеджерЛокальныхСобытий = new Imp.События.МенеджерЛокальныхСобытий(диспетчерТрВида, диспетчерОткрытияВидовПоТревоге,
				this, звуки, почта);
			менеджерЛокальныхСобытий.Загрузить(проект);
		}

		/// <summary>This machine's network address (IPv4), the loopback when it has none.</summary>
		private static System.Net.IPAddress собственныйАдрес()
		{
			try
			{
				return System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName())
					.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? System.Net.IPAddress.Loopback;
			}
			catch (System.Net.Sockets.SocketException)
			{
				return System.Net.IPAddress.Loopback;
			}
		}

		/// <summary>Raised after each login, when the profile's servers are being connected.</summary>
		public event EventHandler AfterLogin;

		protected void OnAfterLogin()
		{
			AfterLogin?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Connects the servers and storages the profile names.</summary>
		protected void ConnectServers()
		{
			var hosts = new List<Host>();
			Project.GetServerList(ref hosts);
			foreach (var host in hosts)
			{
				var attributes = Project.GetServerAttributes(host);
				if (attributes != null && !attributes.Checked)
				{
					if (host is NetAddress address && диспетчерСерверов.найти(address, СостоянияСерверов.Все) == null)
						диспетчерСерверов.создатьНеподключённыйСервер(address);
					continue;
				}
				if (host is NetAddress na)
					подключитьСервер(na);
				else if (host is PathString path)
					диспетчерХранилищ.подключитьХранилище(path);
			}
		}

		/// <summary>
		/// Connects the server at the address, or gives the one already connected or connecting.
		/// </summary>
		protected IСерверВДиспетчере подключитьСервер(NetAddress address)
		{
			var сервер = диспетчерСерверов.найти(address, СостоянияСерверов.Подключаемый | СостоянияСерверов.Подключённый) as IСерверВДиспетчере;
			if (сервер != null)
				return сервер;
			return диспетчерСерверов.подключить(address);
		}

		/// <summary>Opens the view the user had last, else the first view of the profile.</summary>
		private void открытьПервыйВид()
		{
			var виды = рабочийПроект.GetViewList(вошлиАнонимно);
			if (виды.Count == 0)
				return;
			var последний = рабочийПроект.Settings?.LastActiveView;
			var первый = виды.FirstOrDefault(v => (string)v.имя == последний) ?? виды[0];
			сменаВида(первый.имя);
		}

		#endregion

		#region inner objects and controls

		/// <summary>
		/// The client's objects: the project, the network lists, decoders, the servers' factory and
		/// dispatcher, the storages' dispatcher, the presenters of the object inspector, the video
		/// panels and the logic of views by timer and by alarm.
		/// </summary>
		protected virtual void создатьВнутреннийОбъекты()
		{
			// One project file a program in the user's data folder; each user has a section in it.
			Directory.CreateDirectory(Helpers.AppDataPath);
			проект = создатьПроект(Path.Combine(Helpers.AppDataPath, Title + StringConsts.xml_extension));
			// The users' actions go to the observer that the shipped endpoint file names; without the file, nowhere.
			usersActionsLogger = File.Exists(Path.Combine(Path.GetDirectoryName(typeof(UsersActionsObserverLogger).Assembly.Location), UsersActionsObserverLogger.ConfigFileName))
				? new UsersActionsObserverLogger() : (IUsersActionsLogger)new UsersActionsLoggerStub();

			логикаЛокПолитики = new Security.ЛогикаВызоваДиалогаНастроек(проект, this);
			логикаЛокПолитики.СменаПолитикиБезопасности += логика => установитьПолитикуБезопасности(логика.Политика);

			системныеОбъекты = new СистемныеОбъекты
			{
				logSystem = this,
				диалогManager = this,
				рабочийПроект = проект,
				менеджерВидов = this,
				synchronizeInvoke = this,
				настройки = настройки,
				ObjectsInspector = инспекторОбъектов,
				ObjectsFactory = new ObjectsFactory(),
				XMSDKManager = new Imp.ZenroRixRegistrator.XMSDKLibManager(),
				// the IP cameras' catalogue ships beside the programs
				IPCamDescriptions = new IPCamDescriptionList(Path.GetDirectoryName(typeof(главнаяФорма).Assembly.Location), this),
			};

			ClientList = new TTCPClientList(this, false);
			ServerList = new Clients.TServerList(this);
			var decodersFactory = new Decoders.DecodersFactory(this, new MemoryWatcher(), секундныйТаймер, настройки.MaxSkipIFrames);
			decodersManager = new Decoders.DecodersManager(decodersFactory, this, () => false);
			системныеОбъекты.DecodersManager = decodersManager;
			var soundManager = new SoundManager(Handle, this, InitSoundFunc);
			системныеОбъекты.SoundManager = soundManager;
			// A player's decoded picture or sound goes to the players' list, which puts them out in time order (so the play time
			// goes on) to the cells showing that camera and to the sound output; while the list holds that source's previous one it
			// waits off the decode threads (a decode thread must not wait), a storage's on the storage's read thread, a server's one
			// after another with the player's acknowledgements held back, and is dropped once play stops: a storage is read, and a
			// server sends, as fast as they are taken.
			Func<Decoders.IDecoder, IStreamClient, bool> вСписокПлееров = (decoder, client) =>
			{
				var плеер = ((client as Decoders.ClientDataMemento)?.OriginalClient ?? client) as IPlayer;
				if (плеер == null)
					return false;
				lock (ждущиеКадры)
				{
					ждущиеКадры[плеер] = ждущиеКадры.TryGetValue(плеер, out int ждут) ? ждут + 1 : 1;
					плеер.SuspendACK();
				}
				Action взять = () =>
				{
					if (!players.AddClientAsync(client, decoder) && !players.AddClient(client, decoder))
						client.OutDecodedBuffer.setReaded("главнаяФорма: play stopped");
					lock (ждущиеКадры)
						if (--ждущиеКадры[плеер] == 0)
							плеер.ResumeACK();
				};
				if (плеер is Clients.StoragePlayer хранилище)
					хранилище.ПотокЧтения.BeginInvoke(взять, null);
				else
					lock (players)
						кадрыСерверов = кадрыСерверов.ContinueWith(t => взять());
				return true;
			};
			// the live sound to the output
			decodersManager.SoundDecoded += (decoder, client, буфер) => { if (!вСписокПлееров(decoder, client)) soundManager.звукДекодирован(decoder, client, буфер); };
			players = new PlayerEventListener(панельПроигрывателя, logErrors => системныеОбъекты.SoundManager?.звук_ClearBuffer(logErrors), decodersManager, this);
			// The players' day lists go to the player's logic on this thread.
			players.ПолучениеСпискаДнейСЗаписями += плеер => BeginInvoke((Action)(() => полученСписокДнейСЗаписями(плеер)));
			players.ПолучениеСпискаЗаписейДня += плеер => BeginInvoke((Action)(() => логикаПлеера?.полученСписокДняСЗаписями(плеер, инспекторОбъектов.ВыбранныйОбъект)));
			decodersManager.ImageDecoded += (decoder, client, buffer) => { if (!вСписокПлееров(decoder, client)) живойКадрДекодирован(decoder, client, buffer); };
			players.OnImageOutputCallback += (decoder, client) =>
			{
				выведено = client.OutDecodedBuffer.TimeStampMs;
				var тип = client.OutBuffer_PacketType;
				if (тип.IsSound())
				{
					// The archive sound: the first stream put out after play (or a rewind) takes the output, played while
					// the sound matches the picture.
					var источник = client.OutBuffer_ImageHeaderCopy.source;
					if (players.ВоспроизводимЗвук(-1, EPacketType.ptNone))
						players.БудемВоспроизводитьЗвук(источник, тип);
					экспортироватьЗвук(client.OutDecodedBuffer.WavBuf, client.OutBuffer_ImageHeaderCopy.time);
					soundManager.вывести(decoder, client, client.OutDecodedBuffer, !players.отброситьЗвук && players.ВоспроизводимЗвук(источник, тип));
					return;
				}
				var ячейки = VideoPanelsManager?.Cells.Where(c => !c.IsEmpty && Equals(c.Host, client.Host) && c.SourceNo == client.OutBuffer_ImageHeaderCopy.source).ToList();
				if (ячейки?.Count > 0)
					ячейки.ForEach(ячейка => ячейка.GrabDecodedBuffers(client.OutDecodedBuffer));
				else
					client.OutDecodedBuffer.setReaded("главнаяФорма: no cell");
			};
			панельПроигрывателя.Play += players.play;
			панельПроигрывателя.PlayBack += players.playBack;
			панельПроигрывателя.Stop += players.stop;
			панельПроигрывателя.Play += (s, e) => usersActionsLogger.PlayerStart(Вид, камерыВида, Utils.TimeConverter.timeIndex2time(players.PlayTime), 1);
			панельПроигрывателя.PlayBack += (s, e) => usersActionsLogger.PlayerStart(Вид, камерыВида, Utils.TimeConverter.timeIndex2time(players.PlayTime), -1);
			панельПроигрывателя.Stop += (s, user) => usersActionsLogger.PlayerStop(Вид, камерыВида, Utils.TimeConverter.timeIndex2time(players.PlayTime));
			панельПроигрывателя.СекНазад += players.СекНазад;
			панельПроигрывателя.СекВперёд += players.СекВперёд;
			панельПроигрывателя.КадрНазад += players.КадрНазад;
			панельПроигрывателя.КадрВперёд += players.КадрВперёд;
			панельПроигрывателя.ИзмененаСкорость += players.измененаСкорость;
			панельПроигрывателя.ИзмененоЧислоСекунд += players.измененоЧислоСекунд;
			панельПроигрывателя.menuItem_Экспорт_Click = menuItem_Экспорт_Click;
			панельПроигрывателя.toolBarButton_Sound_Click = (sender, e) => звук();
			панельПроигрывателя.toolBarButton_Sound_Enabled = () => toolBarButton_Sound.Enabled;
			панельПроигрывателя.toolBarButton_Sound_ImageIndex = () => toolBarButton_Sound.ImageIndex;
			панельПроигрывателя.СбросМеханизмаПереходаКПоследнейЗаписи = () => ВключенМеханизмПереходаКПоследнейЗаписи = false;
			ползунок.ПеремещениеБегунка += players.перемотка;
			// the players' data ended (each stopped at its records' end, or start going back): the frames read before the end are put
			// out first (the decoders and the list still hold some when it comes), until the list has put out where the players
			// stopped or puts out nothing for 2 s; then the players' list stands there and the panel stops, not by the user
			players.OnPos += (sender, e) =>
			{
				if (e.NewValue != 0 || !IsHandleCreated)
					return;
				var позиции = players.Players.Cast<IPlayer>().Select(p => p.ПозицияПлеера).Where(p => p > 0).ToList();
				uint до = позиции.Count == 0 ? 0 : players.Direction < 0 ? позиции.Min() : позиции.Max();
				System.Threading.Tasks.Task.Run(() =>
				{
					var стоит = DateTime.Now;
					for (long было = выведено; до != 0 && выведено / 1000 != до && DateTime.Now - стоит < TimeSpan.FromSeconds(2); System.Threading.Thread.Sleep(100))
						if (выведено != было)
						{
							было = выведено;
							стоит = DateTime.Now;
						}
					BeginInvoke((Action)(() =>
					{
						if (до != 0)
							players.Rewind((int)до);
						панельПроигрывателя.stop();
					}));
				});
			};
			кнопкаВоспр = new utils.КнопкаВоспр(панельПроигрывателя, toolBarButton_Play);
			кнопкаВоспрНазад = new utils.КнопкаВоспрНазад(панельПроигрывателя, toolBarButton_PlayBack);

			фабрикаСерверов = new ФабрикаСерверов(Имя, Пароль, decodersManager, системныеОбъекты, ClientList, ServerList,
				new АдаптивнаяПодпискаНаВидео(секундныйТаймер),
				ServerBiosTimeObserver.Create(проект, this, this, false),
				ServerTimeObserver.Create(this, this, () => Имя),
				false);
			фабрикаСерверов.СозданиеПодключённого += сервер => действияПриПодключенииСервера(сервер);

			treeViewPresenter = new TreeViewPresenter(this);
			var коммандеры = new ContextMenuCommandersPresenter(this, () => диспетчерСерверов, () => рабочийПроект, системныеОбъекты,
				инспекторОбъектов.переименоватьВыбранныйОбъект, () => UDPClient);
			presentersManager = new PresentersManager(this, () => инспекторОбъектов.ВключенАрхивныйВид, коммандеры, инспекторОбъектов, treeViewPresenter);
			диспетчерСерверов = new ДиспетчерСерверов(фабрикаСерверов, presentersManager);
			системныеОбъекты.ServersManager = диспетчерСерверов;
			диспетчерСерверов.ПодключениеСервера += сервер =>
			{
				if (сервер is Сервер s)
				{
					// a server connected from the UI stays in the profile: it is connected again at the next login
					if (рабочийПроект.GetServerAttributes(s.Host) == null)
						рабочийПроект.SetServer(new ServerAttributes(s.Host, true, PathString.Empty, false));
					// its clock sync is the profile's "autosync": switched on again once the server is ready, kept at each switch
					s.СерверПодключён += _ =>
					{
						if (рабочийПроект.GetServerAttributes(s.Host)?.AutoSync == true)
							s.ВключенаСинхронизацияВремени = true;
					};
					s.СинхронизацияВремени += _ =>
					{
						var атрибуты = рабочийПроект.GetServerAttributes(s.Host);
						if (атрибуты == null)
							return;
						атрибуты.AutoSync = s.ВключенаСинхронизацияВремени;
						рабочийПроект.SetServer(атрибуты);
					};
					// its archive's export folder is the profile's "export": given at the connect, kept and shown at each change
					s.ПутьЭкспорта = рабочийПроект.GetServerAttributes(s.Host)?.Export ?? PathString.Empty;
					s.ПутьЭкспортаИзменён += _ =>
					{
						инспекторОбъектов.Refresh(); // (its row is set by a side dialog, not by the grid)
						var атрибуты = рабочийПроект.GetServerAttributes(s.Host);
						if (атрибуты == null)
							return;
						атрибуты.Export = s.ПутьЭкспорта;
						рабочийПроект.SetServer(атрибуты);
					};
					OnСерверПодключён?.Invoke(s);
				}
			};
			диспетчерСерверов.ОтключениеСервера += сервер =>
			{
				if (сервер is Сервер s)
				{
					lock (аналитикаСерверов)
						if (аналитикаСерверов.TryGetValue(s, out var аналитика))
						{
							аналитика.Dispose();
							аналитикаСерверов.Remove(s);
						}
					общиеДействияПриВыключенииУдаленииСерверов(s.Host, false);
					OnСерверОтключён?.Invoke(s);
				}
			};
			диспетчерХранилищ = new ДиспетчерХранилищ(presentersManager, системныеОбъекты, хранилище => хранилище.СерверПодключён += s =>
			{
				if (IsHandleCreated) // a storage is read in the background, as a server connects: the view opened before it was ready gets its cameras
					BeginInvoke((Action)(() => поставитьКамерыВПустыеЯчейки(хранилище.Host)));
			});

			// A live view with 25 fps PRO cameras opens through one MPEG decoder until each camera
			// has shown a frame or 5 seconds have gone.
			механизмПлавногоВключения = new МеханизмПлавногоВключения25ксПриОткрытииВида(диспетчерСерверов, decodersManager);
			секундныйТаймер.Tick += (sender, e) => механизмПлавногоВключения.ОтработалТаймаут(Environment.TickCount);
			// the statistics tick of the connected servers' cameras (their buffer warnings)
			секундныйТаймер.Tick += (sender, e) =>
			{
				foreach (var сервер in диспетчерСерверов.Подключённые.OfType<Сервер>())
					foreach (var камера in сервер.Видеоустройства)
						камера.таймерСтатистики_Tick(секундныйТаймер.Interval);
			};
			// A camera on the panels whose stream stopped is subscribed again.
			videoWatchdog = new VideoWatchdog(this);
			секундныйТаймер.Tick += (sender, e) => ПереподписатьсяЕслиЗависли(секундныйТаймер.Interval);

			autoSearchServersLogic = new AutoSearchServersLogic(диспетчерСерверов, проект,
				общиеДействияПриВыключенииУдаленииСерверов, this, ClientList, () => вошлиАнонимно, ServerList);

			var forcedStretch = настройки.ForcedStretchDevices
				.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(VideoDeviceInfoPattern.Parse).Where(p => p != null).ToList();
			VideoPanelsManager = new VideoPanelsManager(false, this, forcedStretch, настройки.UseSafeYUVConvertion);
			// The debug command line's commands (loggers on/off, a note to a camera's viewers).
			cliDispatcher = new CLIDispatcher(сообщение => log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.Информация)),
				() => системныеОбъекты);

			// Each video panel takes cameras dropped from the tree, selects the cell clicked and zooms
			// the cell double-clicked.
			// The keys and the mouse over a cell steer its PTZ camera (unless a zone or a detector field is being edited there).
			ptzLogic = new PTZLogic(this, панель => (панель as IVideoPanel)?.ClearZoomRect(), () => VideoPanelsManager.Panels, () => { });
			подчинённаяPTZКамера = new МеханизмУправленияПодчинённойПоворотнойКамерой(диспетчерСерверов, this);
			videoPanelsLogic = new VideoPanelsLogic(VideoPanel_DragEnter, VideoPanel_DragDrop, VideoPanel_MouseUp, VideoPanel_MouseMove, ptzLogic.VideoPanel_MouseWheel,
				VideoPanel_MouseDown, ptzLogic.VideoPanel_MouseLeave, VideoPanel_DoubleClick, null,
				() => рабочийПроект.GetПользовательскиеУстановки().GetVideoPanelSettings(),
				(sender, e) => ptzLogic.главнаяФорма_KeyDown(e, камераВыбраннойЯчейки), (sender, e) => ptzLogic.главнаяФорма_KeyUp(камераВыбраннойЯчейки(), e));
			// A detector's row chosen in the inspector shows its field in the camera's cells for editing (a click fills,
			// another button clears); choosing another row keeps the field on the server.
			механизмРедактированияДетекторов = new МеханизмРедактированияДетекторов(VideoPanelsManager, инспекторОбъектов.ПанельКомманд, инспекторОбъектов, this);
			механизмРедактированияPrivacyZone = new МеханизмРедактированияPrivacyZone(VideoPanelsManager, инспекторОбъектов.ПанельКомманд, this, секундныйТаймер);
			механизмРедактированияТочекСоответствия = new МеханизмРедактированияТочекСоответствия(диспетчерСерверов, VideoPanelsManager, инспекторОбъектов.ПанельКомманд, this, секундныйТаймер);
			SelectedGridItemChangedEventHandler строкаДетектора = (s, e) =>
			{
				var детектор = e.NewSelection?.Value as Детектор ?? (e.NewSelection?.Value as РисованиеСвязка)?.ДваДетектора.Тревога;
				if (детектор != null)
					механизмРедактированияДетекторов.начатьРедактированиеЗонДетекции(детектор);
				else
					механизмРедактированияДетекторов.закончитьРедактированиеЗонДетекцииДляВсехИПоказДляВсехКроме(null);
				if (e.NewSelection?.Value is PrivacyZone зона)
					механизмРедактированияPrivacyZone.начатьРедактирование(зона);
				else
					механизмРедактированияPrivacyZone.закончитьРедактирование();
				// the slave PTZ camera's calibration points row: clicks on the camera's cell place the current point
				if (e.NewSelection?.Value is ТочкиСоответствия точки)
					механизмРедактированияТочекСоответствия.начатьРедактированиеТочекСоответствия(точки);
				else
					механизмРедактированияТочекСоответствия.закончитьРедактированиеТочекСоответствия();
			};
			инспекторОбъектов._СменаАктивногоЭлементаВПанелиСвойств += строкаДетектора;
			инспекторОбъектов.СменаАктивногоЭлементаВПанелиСвойств += строкаДетектора;
			VideoPanelsManager.PanelAdded += videoPanelsLogic.AddPanel;
			VideoPanelsManager.PanelRemoved += videoPanelsLogic.RemovePanel;
			// The pins' state icons and titles in the cells of the objects the pins are bound to.
			// the pins' icons: the built-in state icons from the inspector's images and the files of Icons
			pinsImageList = new PinsImageList(инспекторОбъектов.ImageList);
			pinsPresenterLogic = new PinsPresenterLogic(системныеОбъекты.ObjectsFactory, VideoPanelsManager, pinsImageList.ImageList, проект, this);
			pinsPresenterLogic.Init();

			механизмПереключенияВидовПоТаймеру = new МеханизмПереключенияВидовПоТаймеру(секундныйТаймер,
				() => рабочийПроект.GetViewList(вошлиАнонимно),
				() => рабочийПроект.ИндексКнопкиПереключенияВидов, this, this);
			диспетчерОткрытияВидовПоТревоге = new ДиспетчерОткрытияВидовПоТревоге(this, управляемаяФорма, секундныйТаймер, new SystemTimeService(), this);
			// While an alarm view is held, the views do not change by timer.
			диспетчерОткрытияВидовПоТревоге.добавитьМеханизмСБлокировкой(механизмПереключенияВидовПоТаймеру);

			инспекторОбъектов.LogSystem = this;
			инспекторОбъектов.InitUILogic(проект, this, treeViewPresenter);
			// What the editors and converters of the inspector's rows ask of the grid.
			инспекторОбъектов.добавитьСервис(typeof(IДиалогManager), this);
			инспекторОбъектов.добавитьСервис(typeof(CommonControls.Dialogs.IДиалогManager), this);
			инспекторОбъектов.добавитьСервис(typeof(ILogSystem), this);
			инспекторОбъектов.добавитьСервис(typeof(СистемныеОбъекты), системныеОбъекты);
			инспекторОбъектов.добавитьСервис(typeof(ДиспетчерСерверов), диспетчерСерверов);
			инспекторОбъектов.добавитьСервис(typeof(ДиспетчерХранилищ), диспетчерХранилищ);
			инспекторОбъектов.добавитьСервис(typeof(IHotKeysManager), this);
			инспекторОбъектов.добавитьСервис(typeof(TProject), рабочийПроект);
			инспекторОбъектов.добавитьСервис(typeof(Domination.VideoOutput.IVideoPanelsManager), VideoPanelsManager);
			инспекторОбъектов.добавитьСервис(typeof(vi.IHaspProtection), new vi.HaspProtection());
			инспекторОбъектов.добавитьСервис(typeof(IPinsImageList), pinsImageList);
			инспекторОбъектов.добавитьСервис(typeof(IPCamDescriptionList), системныеОбъекты.IPCamDescriptions);
			инспекторОбъектов.добавитьСервис(typeof(НастройкиОбщие), new НастройкиОбщие(камера => VideoPanelsManager.PrimaryVideoPanel?.UseYUV == true));
		}

		/// <summary>The machine's clock for the alarm views.</summary>
		private class SystemTimeService : ITimeService
		{
			public DateTime Now => DateTime.Now;
		}

		/// <summary>
		/// Puts the controls together once the project is loaded: the main menu on the window, the
		/// primary video panel, the sizes of the inspector and the log from the user's settings.
		/// </summary>
		protected virtual void наляпатьКонтролы()
		{
			SuspendLayout();
			// The main menu is drawn on the form's own menu bar, so it stays with the form in any host.
			myMenu2.Меню = mainMenu;
			myMenu2.Хозяин = this;

			var установки = Project.GetПользовательскиеУстановки();
			var panel = VideoPanelsManager.CreatePrimaryPanel(установки.Monitor, установки.ГрафУскорение);
			if (вид != null)
				VideoPanelsManager.UpdateCells(вид.Panels); // the view opened at login came before its panel: its cells now
			if (panel is Control control)
			{
				control.Dock = DockStyle.Fill;
				Controls.Add(control);
				control.BringToFront();
			}

			guiLogic = new GUILogic(управляемаяФорма, this, panel_ДиалогаИИнспектора, разделительРабочегоПространства,
				log, разделительНижний, panel_менюИТулбаров, panel, ползунок,
				Project, this, button_KeepRatio, log.button_KeepRatio);

			// A camera dropped on a view button goes into a free cell of that view.
			new МеханизмНатягиванияКамерыВЗначокВида(тулБарВидов, рабочийПроект, () => вид, перетаскиваемаяКамера, добавитьВСвободнуюЯчейку);
			if (настройки.ПоказыватьКомандыОтладки)
				log.Controls.Add(new utils.CommandLineTextBox { Dock = DockStyle.Bottom, Command = cliDispatcher.OnCommand });
			панельЭкспорта = CreateExportPanel?.Invoke() ?? new ExportPanelStub();
			панельЭкспорта.Dock = DockStyle.Fill;
			панельЭкспорта.Visible = false;
			панельЭкспорта.ПутьЭкспортаВидаИзменён += путь =>
			{
				if (вид == null || вид.ПутьЭкспорта == путь)
					return;
				вид.ПутьЭкспорта = путь;
				рабочийПроект.SetView(вид);
			};
			panel_Плеера.Controls.Add(панельЭкспорта);
			if (вид != null)
				настроитьПлеерДляВида(вид); // the archive view opened at login came before the export panel: its player's logic now
			ResumeLayout();

			управляемаяФорма.Resize += (sender, e) => guiLogic.Process();
			// the cells' places on the screen follow the window's (its place is known once it is shown)
			EventHandler расставитьЯчейки = (sender, e) => videoPanel?.CalculateBounds();
			управляемаяФорма.Move += расставитьЯчейки;
			if (УправляемаяФорма != null)
				УправляемаяФорма.Shown += расставитьЯчейки;
			применитьПользовательскиеУстановки(установки);
		}

		/// <summary>The tooltips of the toolbar buttons.</summary>
		protected virtual void createToolTips()
		{
			toolBarButton_Map.ToolTipText = "Карта";
			toolBarButton_ViewsTree.ToolTipText = "Дерево видов";
			toolBarButton_Панель.ToolTipText = "Панель объектов";
			toolBarButton_Log.ToolTipText = "Журнал событий";
			toolBarButton_Снимок.ToolTipText = "Снимок";
			toolBarButton_Print.ToolTipText = "Печать";
			toolBarButton_Запись.ToolTipText = "Запись";
			toolBarButton_TrueSize.ToolTipText = "Истинный размер";
			toolBarButton_Sound.ToolTipText = "Звук";
			toolBarButton_PlayBack.ToolTipText = "Воспроизведение назад";
			toolBarButton_Play.ToolTipText = "Воспроизведение";
		}

		/// <summary>Starts drawing of the video panels.</summary>
		protected virtual void VideoPanel_Start()
		{
			VideoPanelsManager.Start();
		}

		#endregion

		#region properties the derived forms and the model use

		public XMLProject Project => проект;
		public TProject рабочийПроект => проект;
		public TProject активныйПроект => проект;
		/// <summary>The open view; the empty live view while none is open (the views' users read it without a check).</summary>
		public ВидType Вид => вид ?? ВидType.Пустой;
		public VideoPanelsManager VideoPanelsManager { get; private set; }
		/// <summary>The primary video panel.</summary>
		public IVideoPanel videoPanel => VideoPanelsManager?.PrimaryVideoPanel;
		public Control VideoPanel => VideoPanelsManager?.PrimaryVideoPanel as Control;
		public ДиспетчерСерверов ДиспетчерСерверов => диспетчерСерверов;
		public ДиспетчерХранилищ ДиспетчерХранилищ => диспетчерХранилищ;
		public IUDPClient UDPClient => autoSearchServersLogic?.UdpClient;
		/// <summary>
		/// The window the client lives in; the host program of the ActiveX control gives its own
		/// (the login dialog is owned by it).
		/// </summary>
		public Form УправляемаяФорма
		{
			get => управляемаяФорма as Form ?? окноХозяина;
			set => окноХозяина = value;
		}

		private Form окноХозяина;

		/// <summary>The client's shared objects (decoders, dialogs, settings) for the host program.</summary>
		public СистемныеОбъекты СистемныеОбъекты => системныеОбъекты;

		public event СерверHandler OnСерверПодключён;
		public event СерверHandler OnСерверОтключён;
		public delegate void OnImageHandler(IStreamClient client, int source, uint time_sec);

		/// <summary>A live picture of a camera was decoded (its client holds it; its source and time).</summary>
		public event OnImageHandler OnImage;

		public delegate void ТревогаДляActiveXHandler(IВидеовход камера, uint маскаЗон, СобытиеКамеры событиеКамеры);

		/// <summary>A camera's alarm (its zones and kind), for the ActiveX host.</summary>
		public event ТревогаДляActiveXHandler ТревогаДляActiveX;

		/// <summary>A camera reported an alarm: the host and the Orion link learn of it.</summary>
		protected void OnТревогаКамеры(IВидеовход камера, uint маскаЗон, СобытиеКамеры событиеКамеры)
		{
			ТревогаДляActiveX?.Invoke(камера, маскаЗон, событиеКамеры);
			интеграцияСОрион?.тревога(камера, маскаЗон, событиеКамеры);
		}

		/// <summary>Searching the network for servers (the UDP hello) is on.</summary>
		protected bool АвтопоискСерверов
		{
			get => фабрикаСерверов != null && фабрикаСерверов.АвтопоискСерверов;
			set
			{
				// Before start (a host's designer code) there is no server factory yet: start applies the profile's setting.
				if (фабрикаСерверов == null)
					return;
				фабрикаСерверов.АвтопоискСерверов = value;
				if (value)
					autoSearchServersLogic.SendHelloMessage();
				else
					autoSearchServersLogic.DeleteFoundedServers();
			}
		}

		/// <summary>The local security policy menu can be used.</summary>
		public bool LocalSecurityMenuItemEnabled
		{
			get => menuItem_ЛокПолитикаБезопасности.Enabled;
			set => menuItem_ЛокПолитикаБезопасности.Enabled = value;
		}

		/// <summary>Nothing in the project may change while logged in anonymously.</summary>
		public bool ИзмененияРазрешены => !вошлиАнонимно;

		/// <summary>The services the plug-ins and modules ask for.</summary>
		public ServiceContainer создатьСервисы()
		{
			var services = new ServiceContainer();
			services.AddService(typeof(ILoginManager), this);
			services.AddService(typeof(IViewManager), this);
			services.AddService(typeof(IМенеджерВидов), this);
			services.AddService(typeof(CommonControls.Dialogs.IДиалогManager), this);
			services.AddService(typeof(ILogSystem), this);
			services.AddService(typeof(IXmlStorage), проект);
			services.AddService(typeof(IServersManager), диспетчерСерверов);
			services.AddService(typeof(IMainMenu), new MainMenuService(mainMenu));
			services.AddService(typeof(IPropertiesManager), инспекторОбъектов.PropertiesManager);
			services.AddService(typeof(IContextMenuCommander), инспекторОбъектов.AdditionalContextMenuCommandManager);
			services.AddService(typeof(Decoders.IDecodersManager), decodersManager);
			return services;
		}

		#endregion

		#region servers and storages

		/// <summary>The server came up: its pictures come to this form.</summary>
		protected virtual void действияПриПодключенииСервера(Сервер сервер)
		{
			сервер.setOnImageListener(this);
			менеджерЛокальныхСобытий?.выставитьЛокальныеСобытия(сервер);
			сервер.ТревогаНаКамере += OnТревогаКамеры;
			// Ready, it has its cameras: they get their local rules and the Orion link learns of them.
			сервер.СерверПодключён += s =>
			{
				менеджерЛокальныхСобытий?.выставитьЛокальныеСобытия(сервер);
				foreach (var камера in сервер.Видеоустройства.OfType<Видеовход>())
					интеграцияСОрион?.действиеДляКаждойПодключённойКамеры(камера);
				// the open view's empty cells on this server get their cameras and the view its sound, as открытьВид puts them in
				if (IsHandleCreated)
					BeginInvoke((Action)(() =>
					{
						поставитьКамерыВПустыеЯчейки(сервер.Host);
						if (вид != null && рабочийПроект.GetSoundAttributes(вид.имя, out var хостЗвука, out var номерЗвука) && Equals(хостЗвука, сервер.Host)
							&& сервер.Аудиоустройства[номерЗвука] is IАудиоустройство звукВида && звукВида != системныеОбъекты.SoundManager?.АктивныйАудиоКанал)
							комманда_Звук_Выводить(звукВида, EventArgs.Empty);
					}));
			};
			сервер.СерверОтключён += s =>
			{
				foreach (var камера in сервер.Видеоустройства.OfType<Видеовход>())
					интеграцияСОрион?.действиеДляКаждойОтключённойКамеры(камера);
			};
			// The server's video analytics events reach its IP cameras.
			lock (аналитикаСерверов)
				if (сервер.соединение.Server != null && !аналитикаСерверов.ContainsKey(сервер))
					аналитикаСерверов[сервер] = new AnalyticsEventsDispatcher(сервер.соединение.Server, сервер.Видеоустройства);
		}

		/// <summary>
		/// What is done for a server switched off or removed: its cameras leave the current view
		/// and, when removed, the project forgets it.
		/// </summary>
		protected void общиеДействияПриВыключенииУдаленииСерверов(Host host, bool удалён)
		{
			if (VideoPanelsManager != null)
			{
				var ячейки = VideoPanelsManager.Cells.Where(c => Equals(c.Host, host)).ToList();
				var бывшие = ячейки.Select(c => c.Tag).OfType<IИсточникВидеоСигнала>().ToList(); // (the server is no longer among the connected ones)
				// a virtual view keeps no cells of its own: the switched-off server's wait there for its connect (поставитьКамерыВПустыеЯчейки)
				var все = VideoPanelsManager.Cells.ToList();
				if (!удалён && вид != null && вид.Виртуальный)
					foreach (var c in ячейки.Where(c => c.Tag is IВидеовход && !вид.Cells.Any(к => к.cell_no == все.IndexOf(c))))
						вид.Cells.Add(свойстваЯчейки((IВидеовход)c.Tag, c));
				ячейки.ForEach(c => c.Clear());
				отключитьКамерыВнеВида(бывшие); // their players leave the players' list
			}
			if (удалён && проект != null)
				рабочийПроект.RemoveServer(host);
		}

		private void удалитьВсеСервера()
		{
			foreach (var сервер in диспетчерСерверов.Подключённые.Concat(диспетчерСерверов.Подключаемые).ToList())
				диспетчерСерверов.удалитьСервер(сервер);
			foreach (var сервер in диспетчерСерверов.Неподключённые.ToList())
				диспетчерСерверов.удалитьНеподключённый(сервер);
			диспетчерХранилищ.УдалитьВсех();
		}

		void OnImageListener.OnImage(Connections.TClient sender, Buffers.TBuffer buffer)
		{
			if (PacketTypeHelper.IsVideo(buffer.PacketType))
				механизмПлавногоВключения?.сигналОтКамеры(new МаркерИсточника(sender.Host, buffer.ImageHeader.source, ТипИсточникаEnum.ПРО25камера));
		}

		#endregion

		#region views

		/// <summary>Opens the project's view of that name.</summary>
		protected void сменаВида(string имяВида)
		{
			var новый = рабочийПроект.GetViewAttributes(имяВида);
			if (новый == null)
				return;
			открытьВид(новый);
		}

		void IМенеджерВидов.сменаВидаНезакрываяДиалоги(string имяВида) => сменаВида(имяВида);

		void IМенеджерВидов.открытьВиртуальныйВид() => открытьВид(new ВидType(GridType.RowsByColumns, "", true, 1, 1));

		void IМенеджерВидов.открытьВиртуальныйВид(ВидType вид) => открытьВид(вид);

		void IМенеджерВидов.закрытьВиртуальныйВид() => отключитьКамерыВнеВида(закрытьВид());

		/// <summary>
		/// Lays the view's panels out and puts each of its cameras into its cell.
		/// </summary>
		private void открытьВид(ВидType новый)
		{
			var бывшие = закрытьВид();
			var звукВида = рабочийПроект.GetSoundAttributes(новый.имя, out var хостЗвука, out var номерЗвука) && хостЗвука is NetAddress адресЗвука
				? (диспетчерСерверов.найти(адресЗвука, СостоянияСерверов.Подключённый) as Сервер)?.Аудиоустройства[номерЗвука] : null;
			// the view's sound replaces the one played, as its cameras replace the cells' (no view is open here: the views keep their sounds)
			if (системныеОбъекты.SoundManager?.АктивныйАудиоКанал is IАудиоустройство бывшийЗвук && бывшийЗвук != звукВида)
				комманда_Звук_Убрать(бывшийЗвук, EventArgs.Empty);
			вид = новый;
			фасадВида = новый.вРеальномВремени ? new Views.RealTimeViewFacade() : (Views.ViewFacadeBase)new Views.PlayerViewFacade(players, панельПроигрывателя);
			открываетсяВид = true;
			механизмПлавногоВключения?.происходитОткрытиеВида(новый, рабочийПроект);
			if (!новый.Виртуальный && рабочийПроект.Settings != null)
				рабочийПроект.Settings.LastActiveView = новый.имя;
			настроитьПлеерДляВида(новый);
			VideoPanelsManager.UpdateCells(новый.Panels);
			foreach (CellType cell in новый.Cells)
				поставитьКамеруВЯчейку(cell.host, cell.source, VideoPanelsManager.Cells.ElementAtOrDefault(cell.cell_no), cell);
			if (звукВида != null && звукВида != системныеОбъекты.SoundManager?.АктивныйАудиоКанал)
				комманда_Звук_Выводить(звукВида, EventArgs.Empty);
			отключитьКамерыВнеВида(бывшие);
			открываетсяВид = false;
			OnИзменёнВид();
			usersActionsLogger?.OpenView(новый, камерыВида);
		}

		/// <summary>Empties the cells; the cameras they showed.</summary>
		private IEnumerable<IИсточникВидеоСигнала> закрытьВид()
		{
			if (VideoPanelsManager == null)
				return Enumerable.Empty<IИсточникВидеоСигнала>();
			if (вид != null)
				usersActionsLogger?.CloseView(вид, камерыВида);
			var бывшие = камерыВида();
			foreach (var cell in VideoPanelsManager.Cells)
				cell.Clear();
			вид = null;
			фасадВида.OnClosing();
			фасадВида = new Views.EmptyViewFacade();
			return бывшие;
		}

		/// <summary>The open view as the plug-ins see it: it tells when it closes and when a camera leaves it.</summary>
		public CommonControls.Interfaces.IView CurrentView => фасадВида;

		private Views.ViewFacadeBase фасадВида = new Views.EmptyViewFacade();

		/// <summary>Puts the camera of a server or a storage into the cell (a live view's cell settings go to the camera); an error code when it cannot.</summary>
		private ErrorCodes поставитьКамеруВЯчейку(Host host, int номерКамеры, IVideoCell cell, CellType настройки = null)
		{
			if (cell == null)
				return ErrorCodes.InvalidArgument;
			var бывшая = камераЯчейки(cell);
			var сервер = источникЯчейки(host);
			if (сервер == null)
				return ErrorCodes.ServerDisconnect;
			var камера = сервер.Видеоустройства[номерКамеры]; // (a storage keeps its cameras' numbers, with gaps)
			if (камера == null)
				return ErrorCodes.InvalidSource;
			cell.Host = host;
			cell.SourceNo = номерКамеры;
			cell.Caption = камера.ToString();
			// the camera of the cell, as the snapshot, detectors, pins and privacy zones read it
			cell.Tag = камера;
			if (pinsPresenterLogic != null) // the icons of the pins shown on the camera, at once (not at their next state change)
				cell.TitlesIcons.SetList(pinsPresenterLogic.GetIcons(камера.Маркер));
			if (настройки != null && вид.вРеальномВремени)
				камера.ПолучатьКадрыПоЗапросу = cell.ПолучаемКадрыПоЗапросу = настройки.ПолучатьКадрыПоЗапросу;
			if (вид != null && !вид.вРеальномВремени && камера.ОбъектВПлеере is ВидеоВПлеере вПлеере)
			{
				// An archive view plays the camera's records: the server's player is made, listened to and asked for
				// its days (a request made before the player's login is sent at login).
				сервер.включитьПросмотрЗаписи(false);
				if (!players.Contains(сервер.Плеер))
					players.Add(сервер.Плеер);
				players.Speed = панельПроигрывателя.СкоростьПроигрывателя; // frames come as fast as they are taken: the list paces them at the panel's speed (x1 at first; 0 puts them out unpaced)
				сервер.ДобавилиФайлЗаписи -= файлЗаписиДобавлен; // one handler a server (each of its cameras comes here)
				сервер.ДобавилиФайлЗаписи += файлЗаписиДобавлен;
				вПлеере.ФильтрКамеры = utils.ФильтрКамерыEnum.Всё;
				вПлеере.подключиться();
				сервер.Плеер.GetDaysList(); // (a player new to a playing view joins it when its days come: полученСписокДнейСЗаписями)
			}
			else if ((сервер as Сервер)?.найтиВидеоКлиента(номерКамеры) is Clients.TVideoClient клиент)
				клиент.Subscribe();
			else
				камера.подключиться(); // a live camera's stream: its video client subscribes once it has logged in
			if (настройки != null && вид.вРеальномВремени)
			{
				if (настройки.timegap > 0 && !камера.ПолучатьКадрыПоЗапросу)
					(сервер as Сервер)?.установитьСкоростьДляВидеоПотока(номерКамеры, настройки.timegap, -1); // the cell's own viewing speed (0: the camera's)
				var картинка = камера.НастройкиИзображения; // the cell's picture settings go to the camera's decoder
				картинка.ЯркостьДекодера = настройки.Яркость;
				картинка.КонтрастДекодера = настройки.Контраст;
				картинка.ГаммаДекодера = настройки.Гамма;
				// so do the cell's full-frame mode, slave PTZ use, sound, resolution strategy and delta mode (sent only when they differ)
				if ((камера.ПолучатьКартинку == utils.ПолучатьКартинкуEnum.Кадрами) != настройки.FullFrame)
					камера.ПолучатьКартинку = настройки.FullFrame ? utils.ПолучатьКартинкуEnum.Кадрами : utils.ПолучатьКартинкуEnum.Полями;
				if (камера.ИспользоватьУправляемуюPTZКамеру != настройки.ИспользоватьУправляемуюPTZКамеру)
					камера.ИспользоватьУправляемуюPTZКамеру = настройки.ИспользоватьУправляемуюPTZКамеру;
				if (настройки.soundHost == host && камера.ВыводимыйЗвук != настройки.soundNo)
					камера.ВыводимыйЗвук = настройки.soundNo;
				if (камера is IPКамера ip && (int)ip.ResolutionStrategy != настройки.ResolutionStrategy)
					ip.ResolutionStrategy = (utils.ResolutionStrategyType)настройки.ResolutionStrategy;
				if (камера is IPКамера ipc && (int)ipc.ManyDeltaForUI != настройки.ManyDeltaMode)
					ipc.ManyDeltaForUI = (utils.ManyDeltaMode)настройки.ManyDeltaMode;
			}
			OnCamAdded(камера, cell);
			if (!открываетсяВид)
				usersActionsLogger?.AddCam(камера);
			отключитьКамерыВнеВида(new[] { бывшая });
			return ErrorCodes.Success;
		}

		/// <summary>The open view's empty cells on the server or storage (the view opened before it was ready) get their cameras, as открытьВид puts them in
		/// (a named view's cells as the project keeps them now: closing the views tree's window reads the views anew, and a camera put in afterwards goes into the new copy, not into the view object opened before).</summary>
		private void поставитьКамерыВПустыеЯчейки(Host host)
		{
			var ячейкиВида = вид == null ? null : вид.Виртуальный ? вид.Cells : (рабочийПроект.GetViewAttributes(вид.имя) ?? вид).Cells;
			foreach (CellType cell in ячейкиВида ?? new List<CellType>())
				if (Equals(cell.host, host) && VideoPanelsManager.Cells.ElementAtOrDefault(cell.cell_no) is IVideoCell ячейка && ячейка.IsEmpty)
					поставитьКамеруВЯчейку(cell.host, cell.source, ячейка, cell);
		}

		/// <summary>The archive's sound goes to the export panel's writer while a WAV or an AVI export runs.</summary>
		private unsafe void экспортироватьЗвук(Buffers.TWaveBuffer wave, uint time)
		{
			var wav = панельЭкспорта.записьWAV;
			var avi = (панельЭкспорта as ПанельЭкспорта)?.записьAVI;
			if (wave.size > 0)
				fixed (byte* data = wave.data)
				{
					if (панельЭкспорта.IsWavRecording && wav != null)
						try
						{
							wav.PushWave(data, (uint)wave.size, time, (uint)wave.SamplesPerSecond);
						}
						catch (Exception ex)
						{
							// the writer opens its file at the first sound: its error ends the export as the panel's own catch at the writer's creation does
							BeginInvoke((Action)(() =>
							{
								if (панельЭкспорта.записьWAV != wav)
									return;
								log_добавитьСобытие(new vi.Событие("Ошибка экспорта в wav-файл :" + ex.Message, vi.ТипСобытияEnum.Ошибка));
								(панельЭкспорта as ПанельЭкспорта)?.stop();
							}));
						}
					if (панельЭкспорта.IsAviRecording && avi != null)
					{
						// the AVI's sound stream is 16000 Hz (DominationFilter AviWriter): a slower sound goes in with each sample repeated
						var pcm = new short[wave.size / 2 * 16000 / wave.SamplesPerSecond];
						for (int i = 0; i < pcm.Length; i++)
							pcm[i] = ((short*)data)[i * wave.SamplesPerSecond / 16000];
						fixed (short* p = pcm)
							avi.PushWave(p, pcm.Length * 2, time);
					}
				}
		}

		/// <summary>A server recorded a new file (raised on its connection's thread): an autoplaying archive view plays it.</summary>
		private void файлЗаписиДобавлен(object sender, uint time, uint duration, uint alarm, uint motion, uint record, byte sound, uint ex_sound)
		{
			if (IsHandleCreated)
				BeginInvoke((Action)(() => autoplayController?.OnAddFile(sender)));
		}

		/// <summary>A live camera's decoded frame goes to the host program (OnImage: the picture of the frame, its source and time)
		/// and to every cell showing it (the first one read lets the decoder go on; the others copy the frame under its
		/// bitmap's lock); a synchronized decoder's packet is given back.</summary>
		private void живойКадрДекодирован(Decoders.IDecoder decoder, IStreamClient client, Buffers.TDecodedBuffer buffer)
		{
			var заголовок = client.OutBuffer_ImageHeaderCopy;
			OnImage?.Invoke(client, заголовок.source, заголовок.time);
			if (decoder.IsSynchronized)
				client.OutBuffer_Release("главнаяФорма: a live frame");
			var ячейки = ((client as Decoders.ClientDataMemento)?.OriginalClient ?? client) is IVideoClient видео
				? VideoPanelsManager?.Cells.Where(c => !c.IsEmpty && Equals(c.Host, client.Host) && c.SourceNo == видео.SourceNo).ToList() : null;
			if (ячейки?.Count > 0)
				ячейки.ForEach(ячейка => ячейка.GrabDecodedBuffers(buffer));
			else
				buffer.setReaded("главнаяФорма: no cell");
		}

		/// <summary>The cameras in the cells of the open view.</summary>
		private IEnumerable<IИсточникВидеоСигнала> камерыВида()
			=> VideoPanelsManager.Cells.Select(камераЯчейки).Where(к => к != null).ToList();

		private IВидеовход камераЯчейки(IVideoCell cell)
			=> !cell.IsEmpty && источникЯчейки(cell.Host) is IСервер сервер ? сервер.Видеоустройства[cell.SourceNo] : null;

		/// <summary>The connected server, or the ready storage (a folder or disk), of the host.</summary>
		private IСервер источникЯчейки(Host host)
			=> host is NetAddress na ? диспетчерСерверов.найти(na, СостоянияСерверов.Подключённый) as Сервер
			   : диспетчерХранилищ.Найти(host as FileSystemSource) is Хранилище хранилище && хранилище.Готов ? хранилище : null;

		/// <summary>The user took the cell's camera out of the view.</summary>
		private void убратьКамеру(IVideoCell cell)
		{
			var камера = камераЯчейки(cell);
			if (камера != null)
			{
				usersActionsLogger?.RemoveCam(камера);
				фасадВида.OnCamRemoved(камера);
			}
			cell.Clear();
			отключитьКамерыВнеВида(new[] { камера });
		}

		/// <summary>The cameras that left the cells close their live video connection unless a live cell still shows them; their servers'
		/// and storages' players leave the players' list unless an archive cell still shows a camera of theirs.</summary>
		private void отключитьКамерыВнеВида(IEnumerable<IИсточникВидеоСигнала> бывшие)
		{
			// (in an archive view a server's camera still shown keeps no live stream; a storage's keeps its link to the storage's player)
			var показываются = вид == null || вид.вРеальномВремени ? камерыВида() : камерыВида().Where(к => к is ВидеоВХранилище);
			foreach (var камера in бывшие.OfType<IВидеовход>().Except(показываются).Distinct().ToList())
				камера.отключиться();
			var вАрхиве = вид?.вРеальномВремени == false ? камерыВида().OfType<IВидеовход>().Select(к => к.Сервер).ToList() : new List<IСервер>();
			foreach (var сервер in бывшие.OfType<IВидеовход>().Select(к => к.Сервер).Except(вАрхиве).Distinct().ToList())
				players.Remove(сервер.Плеер);
		}

		ErrorCodes IМенеджерВидов.добавитьКамеруВВиртуальныйВид(string host, int source, OperationResultHandler resultCallback)
			=> ((IViewManager)this).добавитьКамеруВВиртуальныйВид(Host.TryParse(host), source, resultCallback);

		ErrorCodes IViewManager.добавитьКамеруВВиртуальныйВид(Host host, int номерКамеры, OperationResultHandler результат)
		{
			var cell = VideoPanelsManager.Cells.FirstOrDefault(c => c.IsEmpty);
			return результатЧерезОбработчик(поставитьКамеруВЯчейку(host, номерКамеры, cell), результат);
		}

		/// <summary>With a callback the final result goes through it and the call answers PKTEC_PROCESSING (so the SDK
		/// link, which answers an immediate code itself, answers once); without one the call answers the result.</summary>
		private static ErrorCodes результатЧерезОбработчик(ErrorCodes result, OperationResultHandler результат)
		{
			if (результат == null)
				return result;
			результат(result);
			return ErrorCodes.PKTEC_PROCESSING;
		}

		ErrorCodes IViewManager.добавитьКамеруВВид(Host host, int номерКамеры)
			=> поставитьКамеруВЯчейку(host, номерКамеры, VideoPanelsManager.Cells.FirstOrDefault(c => c.IsEmpty));

		ErrorCodes IViewManager.добавитьКамеруВВид(Host host, int номерКамеры, IVideoCell ячейка, bool подключатьОтключённую, OperationResultHandler результат)
		{
			if (подключатьОтключённую && host is NetAddress na)
				подключитьСервер(na);
			return результатЧерезОбработчик(поставитьКамеруВЯчейку(host, номерКамеры, ячейка ?? VideoPanelsManager.Cells.FirstOrDefault(c => c.IsEmpty)), результат);
		}

		ErrorCodes IМенеджерВидов.добавитьКамеруВВид(string host, int source, TVideoCell cell, bool connectDisconnected, OperationResultHandler resultCallback)
			=> ((IViewManager)this).добавитьКамеруВВид(Host.TryParse(host), source, cell, connectDisconnected, resultCallback);

		ErrorCodes IViewManager.убратьКамеруИзВида(Host host, int номерКамеры)
		{
			var cell = VideoPanelsManager.GetCellBySource(номерКамеры, host);
			if (cell == null)
				return ErrorCodes.InvalidSource;
			убратьКамеру(cell);
			return ErrorCodes.Success;
		}

		ErrorCodes IМенеджерВидов.убратьКамеруИзВида(string host, int source)
			=> ((IViewManager)this).убратьКамеруИзВида(Host.TryParse(host), source);

		/// <summary>A camera was put into a cell of the view.</summary>
		protected virtual void OnCamAdded(IВидеовход камера, IVideoCell cell)
		{
		}

		/// <summary>The current view changed.</summary>
		protected virtual void OnИзменёнВид()
		{
			отметитьТекущийВидВЗаголовке();
			скорректироватьМенюРедактированиеИУдаление();
		}

		/// <summary>The window's title names the program and the current view.</summary>
		protected virtual void отметитьТекущийВидВЗаголовке()
		{
			var программа = режимOEM ? string.Empty : Title;
			управляемаяФорма.Text = вид == null || string.IsNullOrEmpty(вид.имя) ? программа : режимOEM ? (string)вид.имя : программа + " - " + вид.имя;
		}

		/// <summary>Editing and deleting a view is offered only for a view of the project.</summary>
		protected void скорректироватьМенюРедактированиеИУдаление()
		{
			var естьВид = вид != null && !вошлиАнонимно && рабочийПроект.GetViewAttributes(вид.имя) != null;
			menuItem_ВидРедактировать.Enabled = естьВид;
			menuItem_ВидУдалить.Enabled = естьВид;
			menuItem_ВидКопировать.Enabled = естьВид;
			menuItem_Вид_Очистить.Enabled = естьВид;
			menuItem_ВидНовый.Enabled = !вошлиАнонимно;
		}

		/// <summary>Views are being switched by timer.</summary>
		private bool переключениеПоТаймеру;

		/// <summary>
		/// The timer button shows whether views are switched by timer; it works only when there is
		/// more than one view to switch between.
		/// </summary>
		protected void кнопкаПереключенияВидовПоТаймеру_Обновить()
		{
			кнопкаПереключенияВидовПоТаймеру.Enabled = рабочийПроект.GetViewList(вошлиАнонимно).Count > 1;
			кнопкаПереключенияВидовПоТаймеру.Pushed = переключениеПоТаймеру;
		}

		private void переключатьВидыПоТаймеру(bool включить)
		{
			if (включить == переключениеПоТаймеру)
				return;
			переключениеПоТаймеру = включить;
			if (включить && вид != null)
				механизмПереключенияВидовПоТаймеру.start(вид);
			else
				механизмПереключенияВидовПоТаймеру.stop();
			кнопкаПереключенияВидовПоТаймеру_Обновить();
		}

		#endregion

		#region user settings

		/// <summary>The profile's user settings applied to the form: sizes, visibility, search.</summary>
		protected void установитьНастройкиИзПрофиля()
		{
			применитьПользовательскиеУстановки(рабочийПроект.GetПользовательскиеУстановки());
		}

		protected virtual void применитьПользовательскиеУстановки(ПользовательскиеУстановкиType установки)
		{
			АвтопоискСерверов = установки.АвтопоискСерверов;
			log.ПорогЗначимостиСобытий = установки.LogEventsThreshold;
			звуки.DefaultSound = установки.ЗвукТревоги;
			VideoPanelsManager?.SetSettings(установки.GetVideoPanelSettings());
			логикаИзмененияШириныИнспектора(установки);
			логикаИзмененияВысотыЛога(установки);
			// The user's joystick steers the PTZ camera of the selected cell.
			joystickLogic?.Dispose();
			joystickLogic = new JoystickLogic(установки.JoystickSettings, this, камераВыбраннойЯчейки, cliDispatcher);
		}

		/// <summary>The camera shown in the selected cell, or null.</summary>
		private IВидеовход камераВыбраннойЯчейки()
		{
			var cell = VideoPanelsManager?.SelectedCell;
			if (cell == null || cell.IsEmpty || !(cell.Host is NetAddress адрес))
				return null;
			var сервер = диспетчерСерверов.найти(адрес, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null || cell.SourceNo < 0 || cell.SourceNo >= сервер.Видеоустройства.Count)
				return null;
			return сервер.Видеоустройства[cell.SourceNo];
		}

		protected virtual void логикаИзмененияШириныИнспектора(ПользовательскиеУстановкиType установки)
		{
			if (guiLogic != null)
				guiLogic.логикаИзмененияВидимостиИнспектора(установки.ИнспектораОбъектовВидим, установки);
		}

		protected virtual void логикаИзмененияВысотыЛога(ПользовательскиеУстановкиType установки)
		{
			if (guiLogic != null)
				guiLogic.логикаИзмененияВидимостиЛога(установки.ОкноСобытийВидимо, установки);
		}

		/// <summary>
		/// The profile's settings joined with the local security policy: what the policy forbids
		/// stays off whatever the profile says.
		/// </summary>
		protected void совместныеУстановкиПрофиляИЛокПолитикиБезопасности()
		{
			применитьПользовательскиеУстановки(рабочийПроект.GetПользовательскиеУстановки());
			установитьПолитикуБезопасности(логикаЛокПолитики.Политика);
		}

		protected virtual utils.Dialogs.СвойстваПроекта создатьДиалогСвойствПроекта(ПользовательскиеУстановкиType установки)
		{
			return new utils.Dialogs.СвойстваПроекта(установки, вошлиАнонимно, this);
		}

		/// <summary>Switches to the debugging monitor view of the server (live or archive).</summary>
		protected virtual void перейтиВВидОтладочногоМонитора(Сервер сервер, bool архив)
		{
			var вид = new ВидType(GridType.RowsByColumns, сервер.ToString(), !архив, 1, 1);
			открытьВид(вид);
			поставитьКамеруВЯчейку(сервер.Host, 0, VideoPanelsManager.Cells.FirstOrDefault());
		}

		#endregion

		#region menu commands

		protected virtual void menuItem_СвойстваПроекта_Click(object sender, EventArgs e)
		{
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			using (var диалог = создатьДиалогСвойствПроекта(установки))
			{
				if (диалог.ShowDialog(this) != DialogResult.OK)
					return;
			}
			рабочийПроект.SetПользовательскиеУстановки(установки);
			совместныеУстановкиПрофиляИЛокПолитикиБезопасности();
		}

		/// <summary>The local events: what the client does on the events of the servers' objects.</summary>
		protected virtual void menuItem_ЛокСобытия_Click(object sender, EventArgs e)
		{
			var инспектор = new ObjectInspectorService(инспекторОбъектов,
				маркер => Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, диспетчерХранилищ, маркер));
			var диалог = new utils.Dialogs.События.СписокЛокСобытийДиалог(диспетчерСерверов, проект, this, инспектор,
				почта, this);
			// The dialog edits the rules the client runs; saved, they run at once and stay in the profile.
			диалог.заполнитьСписки(менеджерЛокальныхСобытий.ВременныеЗоны, менеджерЛокальныхСобытий.СписокЛокСобытий,
				менеджерЛокальныхСобытий.СписокТаймеров, почта.Settings ?? new EmailSettings());
			диалог.OnSave += (d, зоны, события, таймеры, настройкиПочты) =>
			{
				менеджерЛокальныхСобытий.установить(зоны, события, таймеры);
				менеджерЛокальныхСобытий.Сохранить(проект);
				if (настройкиПочты != null)
				{
					почта.Settings = настройкиПочты;
					почта.SerializeSettings(проект);
				}
				foreach (var сервер in диспетчерСерверов.Подключённые.OfType<Сервер>())
					менеджерЛокальныхСобытий.выставитьЛокальныеСобытия(сервер);
			};
			показатьДиалогСбоку(диалог, (Action<IДиалог, CommonControls.Dialogs.IДиалогManager>)null);
		}

		/// <summary>The local security policy: its dialog of settings (asks the policy's password first).</summary>
		protected virtual void menuItem_НастройкаПолитикиБезопасности_Click(object sender, EventArgs e)
		{
			логикаЛокПолитики.настроить();
		}

		protected virtual void menuItem_СменаПароляПолитикиБезопасности_Click(object sender, EventArgs e)
		{
			логикаЛокПолитики.изменитьПароль();
		}

		/// <summary>
		/// Applies a local security policy: what it leaves off (snapshots, recording and export; the
		/// profile; logging in under another name) is switched off in the menus and toolbar.
		/// </summary>
		public void установитьПолитикуБезопасности(Security.ПолитикаБезопасностиНастраиваемая политика)
		{
			toolBarButton_Снимок.Enabled = политика.СнимкиЗаписьЭкспорт;
			toolBarButton_Запись.Enabled = политика.СнимкиЗаписьЭкспорт;
			toolBarButton_Print.Enabled = политика.СнимкиЗаписьЭкспорт;
			menuItem_Сохранить.Enabled = политика.Профиль;
			menuItem_СохранитьКак.Enabled = политика.Профиль;
			menuItem_СвойстваПроекта.Enabled = политика.Профиль;
			menuItem_Login.Enabled = политика.ВходВСистему;
		}

		protected virtual void Сохранить_Click(object sender, EventArgs e)
		{
			try
			{
				Project.Save();
			}
			catch (Exception ex)
			{
				logException(ex, "сохранении проекта");
			}
		}

		protected virtual void menuItem_СохранитьКак_Click(object sender, EventArgs e)
		{
			var диалог = new utils.Dialogs.ПрофильSaveAsDialog(this);
			показатьДиалогСбоку(диалог, (IДиалог sender2, CommonControls.Dialogs.IДиалогManager e2) =>
			{
				if (диалог.dialogResult != DialogResult.OK || string.IsNullOrEmpty(диалог.Имя))
					return;
				var файл = диалог.СохранятьВПользовательскуюПапку
					? диалог.ФайлВыбранныйПользователемДляСохранения
					: Path.Combine(Helpers.AppDataPath, диалог.Имя + StringConsts.xml_extension);
				try
				{
					Project.Save();
					Project.Document.Save(файл);
				}
				catch (Exception ex)
				{
					logException(ex, "сохранении профиля " + файл);
				}
			});
		}

		protected virtual void menuItem_Login_Click(object sender, EventArgs e)
		{
			relogin();
		}

		protected virtual void menuItem_Выход_Click(object sender, EventArgs e)
		{
			управляемаяФорма.Close();
		}

		protected virtual void menuItem_НовыйВид_Click(object sender, EventArgs e)
		{
			новыйВид(null);
		}

		protected virtual void menuItem_ВидРедактировать_Click(object sender, EventArgs e)
		{
			if (вид != null)
				редактироватьВид(вид);
		}

		protected virtual void menuItem_ВидУдалить_Click(object sender, EventArgs e)
		{
			if (вид == null)
				return;
			if (Question(string.Format("Удалить вид \"{0}\"?", вид.имя), Title, MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			var имя = (string)вид.имя;
			var бывшие = закрытьВид();
			рабочийПроект.RemoveView(имя, рабочийПроект.ИндексКнопкиПереключенияВидов);
			TreeOfViewsLogic.Refresh();
			открытьПервыйВид();
			отключитьКамерыВнеВида(бывшие);
			скорректироватьМенюРедактированиеИУдаление();
		}

		protected virtual void menuItem_ВидКопировать_Click(object sender, EventArgs e)
		{
			if (вид == null)
				return;
			var имена = рабочийПроект.GetViewList(вошлиАнонимно).Select(v => (string)v.имя).ToList();
			var имя = (string)вид.имя + " - копия";
			for (int i = 2; имена.Contains(имя); i++)
				имя = (string)вид.имя + " - копия " + i;
			var копия = new ВидType(вид.Panels[0].Type, имя, вид.вРеальномВремени, вид.Panels[0].Rows, вид.Panels[0].Columns);
			рабочийПроект.CloneView(вид, копия);
			TreeOfViewsLogic.Refresh();
			сменаВида(имя);
		}

		/// <summary>Clears the cells of the current view: its cameras leave it.</summary>
		protected virtual void menuItem_Вид_Очистить_Click(object sender, EventArgs e)
		{
			if (вид == null)
				return;
			var бывшие = камерыВида();
			foreach (var cell in VideoPanelsManager.Cells)
				cell.Clear();
			отключитьКамерыВнеВида(бывшие);
			// the project's view of that name, where the cells put in are kept: after the views tree window the views are read anew
			foreach (CellType cell in рабочийПроект.GetViewAttributes(вид.имя).Cells.ToList())
				рабочийПроект.RemoveCell(вид.имя, cell.cell_no);
		}

		protected virtual void menuItem_Помощь_Click(object sender, EventArgs e)
		{
			var справка = Path.Combine(Application.StartupPath, "Help.chm");
			if (!File.Exists(справка))
			{
				MessageBox(string.Format("Файл справки {0} не найден.", справка), Title);
				return;
			}
			Help.ShowHelp(this, справка);
		}

		protected virtual void menuItem_About_Click(object sender, EventArgs e)
		{
			using (var about = new_About())
				about.ShowDialog(this);
		}

		protected virtual About new_About()
		{
			return new About();
		}

		/// <summary>The close button of the inspector panel hides it.</summary>
		protected virtual void menuItem_Панель_Click(object sender, EventArgs e)
		{
			установитьВидимостьИнспектора(!panel_ДиалогаИИнспектора.Visible);
		}

		/// <summary>Connects a local storage (a folder of records) chosen in the dialog; the project keeps it.</summary>
		private void button_ПодключитьЛокХранилище_Click(object sender, EventArgs e)
		{
			var диалог = new ПодключитьЛокХранилищеDialog(this);
			показатьДиалогСбоку(диалог, (IДиалог d, CommonControls.Dialogs.IДиалогManager m) =>
			{
				if (диалог.dialogResult != DialogResult.OK)
					return;
				var путь = PathString.TryParse(диалог.Путь.Text);
				if (путь == null)
					return;
				диспетчерХранилищ.подключитьХранилище(путь);
				рабочийПроект.SetServer(new ServerAttributes(путь, true, PathString.Empty, false));
			});
		}

		/// <summary>Creates a view with the view editor; the new view is opened.</summary>
		private void новыйВид(Action<ВидType> создан)
		{
			var новый = new ВидType(GridType.RowsByColumns, "Вид " + (рабочийПроект.GetViewList(вошлиАнонимно).Count + 1), true, 2, 2);
			var редактор = new utils.Dialogs.РедакторВидаДиалог(новый, this);
			показатьДиалогСбоку(редактор, (IДиалог sender, CommonControls.Dialogs.IДиалогManager e) =>
			{
				if (редактор.dialogResult != DialogResult.OK)
					return;
				рабочийПроект.SetView(редактор.Вид);
				TreeOfViewsLogic.Refresh();
				создан?.Invoke(редактор.Вид);
				сменаВида(редактор.Вид.имя);
			});
		}

		private void редактироватьВид(ВидType старый)
		{
			var редактор = new utils.Dialogs.РедакторВидаДиалог(старый.Сlone(), this);
			показатьДиалогСбоку(редактор, (IДиалог sender, CommonControls.Dialogs.IДиалогManager e) =>
			{
				if (редактор.dialogResult != DialogResult.OK)
					return;
				рабочийПроект.ReplaceView(старый, редактор.Вид);
				TreeOfViewsLogic.Refresh();
				сменаВида(редактор.Вид.имя);
			});
		}

		#endregion

		#region toolbar

		/// <summary>The views toolbar: a favourite view opens, the timer button switches views by timer.</summary>
		private void тулБарВидов_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == кнопкаПереключенияВидовПоТаймеру)
				переключатьВидыПоТаймеру(!переключениеПоТаймеру);
			else
				TreeOfViewsLogic.OnButtonClick(e.Button);
		}

		protected virtual void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			var button = e.Button;
			if (button == toolBarButton_Map)
				показатьКарту();
			else if (button == toolBarButton_ViewsTree)
				TreeOfViewsLogic.ShowTree(this, button.Pushed = !TreeOfViewsLogic.TreeShown);
			else if (button == toolBarButton_Панель)
				установитьВидимостьИнспектора(!panel_ДиалогаИИнспектора.Visible);
			else if (button == toolBarButton_Log)
				LogShow(!log.Visible);
			else if (button == toolBarButton_Снимок)
				снимок();
			else if (button == toolBarButton_Print)
				печать();
			else if (button == toolBarButton_Запись)
				запись(button.Pushed);
			else if (button == toolBarButton_TrueSize)
				истинныйРазмер(button.Pushed);
			else if (button == toolBarButton_Sound)
				звук();
			else if (button == toolBarButton_PlayBack)
				кнопкаВоспрНазад.OnClick();
			else if (button == toolBarButton_Play)
				кнопкаВоспр.OnClick();
		}

		/// <summary>The floor plans window.</summary>
		private async void показатьКарту()
		{
			Imp.Plans.IPlansDependencyResolver планы = global::ВидеоКлиент.Imp.Plans.Views.PlansDependencyResolver.Instance;
			var провайдер = планы.GetPlanDataProvider(диспетчерСерверов, this, логикаЛокПолитики.Политика);
			await провайдер.StartPlansActivity();
			провайдер.Dispose();
		}

		/// <summary>Each camera on the panels of a ready server whose stream has sent nothing for longer than its client allows goes to the watchdog.</summary>
		private void ПереподписатьсяЕслиЗависли(int прошлоМс)
		{
			foreach (var камера in VideoPanelsManager.Cells.Select(c => c.Tag).OfType<Видеовход>().Distinct().Where(к => к.Сервер.Готов))
			{
				var client = камера.Сервер.найтиВидеоКлиента(камера.ПорядковыйНомер);
				if (client != null && client.Зависли(прошлоМс))
					videoWatchdog.OnFreeze(камера, client);
			}
		}

		/// <summary>A snapshot of the selected cell into the snapshots folder of the profile.</summary>
		private void снимок()
		{
			var cell = VideoPanelsManager.SelectedCell;
			if (cell == null || cell.IsEmpty)
				return;
			var путь = рабочийПроект.GetПользовательскиеУстановки().ПутьДляСнимков;
			if (string.IsNullOrEmpty(путь))
			{
				MessageBox(res_GetString(Сообщение.ПутьДляСнимковНеЗадан), Title);
				return;
			}
			new МеханизмСозданияСнимка(cell, путь, this, диспетчерСерверов, вид?.вРеальномВремени ?? true,
				ползунок.Время.Date, ползунок.Время.TimeOfDay).сделатьСнимок();
		}

		private void печать()
		{
			var cell = VideoPanelsManager.SelectedCell;
			if (cell == null || cell.IsEmpty)
				return;
			var заголовок = new ВыводНаПринтер.Заголовок { Время = DateTime.Now, Камера = cell.Caption, Сервер = cell.Host?.ToString() };
			var вывод = new ВыводНаПринтер(cell, заголовок, VideoPanel, this);
			cell.PrintImage(вывод.печать, 3000);
		}

		private void запись(bool включить)
		{
			var cell = VideoPanelsManager.SelectedCell;
			if (cell == null || cell.IsEmpty)
				return;
			cell.Recorded = включить;
		}

		private void истинныйРазмер(bool включить)
		{
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			установки.DrawTrueImageSize = включить;
			рабочийПроект.SetПользовательскиеУстановки(установки);
			VideoPanelsManager.SetSettings(установки.GetVideoPanelSettings());
		}

		private void звук()
		{
			var включён = toolBarButton_Sound.ImageIndex == иконкаЗвука;
			toolBarButton_Sound.ImageIndex = включён ? иконкаЗвукаВыкл : иконкаЗвука;
			системныеОбъекты.SoundManager?.установитьГромкость(включён ? -10000 : рабочийПроект.GetПользовательскиеУстановки().Громкость); // DirectSound's silence
		}

		#endregion

		#region layout handlers

		public void установитьВидимостьИнспектора(bool visible)
		{
			panel_ДиалогаИИнспектора.Visible = visible;
			разделительРабочегоПространства.Visible = visible;
			toolBarButton_Панель.Pushed = visible;
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			guiLogic?.логикаИзмененияВидимостиИнспектора(visible, установки);
			рабочийПроект.SetПользовательскиеУстановки(установки);
		}

		private void разделительРабочегоПространства_SplitterMoved(object sender, SplitterEventArgs e)
		{
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			guiLogic?.разделительРабочегоПространства_SplitterMoved(установки);
			рабочийПроект.SetПользовательскиеУстановки(установки);
		}

		private void разделительНижний_SplitterMoved(object sender, SplitterEventArgs e)
		{
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			guiLogic?.разделительНижний_SplitterMoved(установки);
			рабочийПроект.SetПользовательскиеУстановки(установки);
		}

		private void log_VisibleChanged(object sender, EventArgs e)
		{
			разделительНижний.Visible = log.Visible;
			toolBarButton_Log.Pushed = log.Visible;
		}

		private void инспекторОбъектов_СменаАктивногоЭлементаВПанелиСвойств(object sender, SelectedGridItemChangedEventArgs e)
		{
			menuItem_Сохранить.Enabled = Project?.Savable ?? false;
		}

		private void инспекторОбъектов_СменаАктивногоЭлементаВДеревеОбъектов(object sender, CollectionChangeEventArgs e)
		{
			if (e.Element is IОбъектСМаркером объект && VideoPanelsManager != null)
			{
				var маркер = объект.Маркер;
				var cell = VideoPanelsManager.GetCellBySource(маркер.Номер, маркер.Host);
				if (cell != null)
					VideoPanelsManager.SelectedCell = cell;
			}
			// a server chosen in the tree is the active server: the open dialogs (at the side or over the video) that follow it change to it
			if (e.Element is Сервер активныйСервер)
				foreach (var слушатель in panel_ДиалогаИИнспектора.Controls.Cast<Control>().Concat(Controls.Cast<Control>()).OfType<utils.Dialogs.IСлушательСменыАктивногоСервера>().ToList())
					слушатель.сменаСервера(активныйСервер);
		}

		private void инспекторОбъектов_СменаОтношенияРазмераПанелиСвойств(object sender, EventArgs e)
		{
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			if (вид == null || вид.вРеальномВремени)
				установки.ОтношениеРазмеровДереваОбъектовИПанелиСвойствReal = инспекторОбъектов.ОтношениеРазмераПанелиСвойств;
			else
				установки.ОтношениеРазмеровДереваОбъектовИПанелиСвойствArch = инспекторОбъектов.ОтношениеРазмераПанелиСвойств;
			рабочийПроект.SetПользовательскиеУстановки(установки);
		}

		/// <summary>A camera dragged from the inspector onto a video panel goes into the cell under the mouse.</summary>
		protected void VideoPanel_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = перетаскиваемаяКамера(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>The camera the inspector drags (its drag data, or the tree node of the older way).</summary>
		private static IВидеовход перетаскиваемаяКамера(DragEventArgs e)
		{
			return (e.Data.GetData(typeof(utils.DragNDropData)) as utils.DragNDropData)?.obj as IВидеовход
				?? (e.Data.GetData(typeof(TreeNode)) as TreeNode)?.Tag as IВидеовход;
		}

		/// <summary>The camera goes into the cell under the mouse; a named view keeps it in that cell.</summary>
		private void VideoPanel_DragDrop(object sender, DragEventArgs e)
		{
			var камера = перетаскиваемаяКамера(e);
			var cell = VideoPanelsManager.GetCellByCoords(new Domination.Drawing.AbsoluteCoords(e.X, e.Y));
			if (камера == null || cell == null)
				return;
			if (поставитьКамеруВЯчейку(камера.Host, камера.ПорядковыйНомер, cell) != ErrorCodes.Success)
				return;
			if (вид != null && !вид.Виртуальный)
				рабочийПроект.SetCell(вид.имя, свойстваЯчейки(камера, cell));
		}

		/// <summary>What a view keeps of a camera put into its cell: a live camera's own settings (speed, picture, slave PTZ).</summary>
		private CellType свойстваЯчейки(IВидеовход камера, IVideoCell cell)
		{
			var свойства = камера is Видеовход живая ? ПроектСТрВидом.CreateCellProperties(живая) : new CellType();
			свойства.cell_no = VideoPanelsManager.Cells.ToList().IndexOf(cell);
			свойства.host = камера.Host;
			свойства.source = камера.ПорядковыйНомер;
			свойства.soundHost = камера.Host; // the camera's sound is an input of its own server (the views file keeps the number with its host)
			return свойства;
		}

		/// <summary>The camera goes into the first free cell of the panel; a named view keeps it there.</summary>
		private void добавитьВСвободнуюЯчейку(IВидеовход камера)
		{
			var cell = VideoPanelsManager.Cells.FirstOrDefault(c => c.IsEmpty);
			if (cell == null || поставитьКамеруВЯчейку(камера.Host, камера.ПорядковыйНомер, cell) != ErrorCodes.Success)
				return;
			if (вид != null && !вид.Виртуальный)
				рабочийПроект.SetCell(вид.имя, свойстваЯчейки(камера, cell));
		}

		/// <summary>A click selects the cell under the mouse.</summary>
		private void VideoPanel_MouseDown(object sender, MouseEventArgs e)
		{
			var панель = sender as Control;
			if (панель == null)
				return;
			var точка = панель.PointToScreen(e.Location);
			var cell = VideoPanelsManager.GetCellByCoords(new Domination.Drawing.AbsoluteCoords(точка.X, точка.Y));
			if (cell != null)
				VideoPanelsManager.SelectedCell = cell;
			if (cell is IVideoCellDetector детекторы && механизмРедактированияДетекторов.редактируемЯчейку(детекторы))
				механизмРедактированияДетекторов.изменитьПолеДетектора(детекторы, детекторы.GetDetectorZone(точка.X, точка.Y), e.Button == MouseButtons.Left);
			if (механизмРедактированияPrivacyZone.Камера != null)
				механизмРедактированияPrivacyZone.обработатьКлик(new Domination.Drawing.AbsoluteCoords(точка.X, точка.Y));
			else if (ptzLogic.PTZКамераУправляемаяСМыши != null) // while the mouse steers, a button held zooms (left in, right out; PTZLogic's zoom timer repeats it until let go)
				ptzLogic.управлениеЗумом(ptzLogic.PTZКамераУправляемаяСМыши, e.Button, ptzLogic.ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
			else if (e.Button == MouseButtons.Left && !механизмРедактированияДетекторов.РедактируемДетекторы)
				(панель as IVideoPanel)?.SetZoomFirstPoint(new Domination.Drawing.ClientCoords(e.Location)); // a drag draws the zoom rectangle
		}

		/// <summary>
		/// A click on a cell: the slave PTZ camera of the cell's camera turns to the point clicked (to a rectangle drawn: zooms
		/// to it); without one the cell's camera is steered by the mouse from then on, in the rectangle drawn zoomed into
		/// (a second click, or leaving the panel, ends it and clears the rectangle).
		/// </summary>
		private void VideoPanel_MouseUp(object sender, MouseEventArgs e)
		{
			// while calibration points are edited, a click on the camera's cell places the current point
			if (механизмРедактированияТочекСоответствия.УправляемаяКамера != null && sender is Control p
				&& механизмРедактированияТочекСоответствия.обработатьКлик(new Domination.Drawing.AbsoluteCoords(p.PointToScreen(e.Location))))
				return;
			// a privacy zone or a detector's field being edited takes the clicks (letting go keeps the zone on the server)
			if (механизмРедактированияPrivacyZone.Камера != null)
				механизмРедактированияPrivacyZone.сохранитьРедактирование();
			if (механизмРедактированияPrivacyZone.Камера != null || механизмРедактированияДетекторов.РедактируемДетекторы)
				return;
			var cell = VideoPanelsManager.SelectedCell;
			if (e.Button != MouseButtons.Left || cell == null || cell.IsEmpty || !(sender is Control панель))
				return;
			var зона = (панель as IVideoPanel)?.ZoomRect.ToRectangle() ?? Rectangle.Empty; // the rectangle the drag drew (a click: the point)
			if (зона.Width == 0 || зона.Height == 0)
				зона = new Rectangle(e.Location, Size.Empty);
			var экран = панель.RectangleToScreen(зона);
			if (!подчинённаяPTZКамера.обработать(new Domination.Drawing.AbsoluteRectangle(экран.X, экран.Y, экран.Width, экран.Height), cell))
				ptzLogic.перейтиКУправлениюPTZСМыши(камераВыбраннойЯчейки(), cell, зона);
		}

		/// <summary>While the mouse steers a camera, its moves over the cell turn the camera; else a drag draws the zoom rectangle.</summary>
		private void VideoPanel_MouseMove(object sender, MouseEventArgs e)
		{
			механизмРедактированияТочекСоответствия.OnVideoPanelMouseMove(new Domination.Drawing.AbsoluteCoords(((Control)sender).PointToScreen(e.Location)));
			if (механизмРедактированияPrivacyZone.Камера != null)
				механизмРедактированияPrivacyZone.OnVideoPanelMouseMove((Control)sender, e); // draws the privacy zone being edited
			else if (ptzLogic.PTZКамераУправляемаяСМыши != null)
				ptzLogic.timerPTZ_Start(0);
			else if (e.Button == MouseButtons.Left && !механизмРедактированияДетекторов.РедактируемДетекторы)
				(sender as IVideoPanel)?.SetZoomSecondPoint(new Domination.Drawing.ClientCoords(e.Location));
		}

		/// <summary>A double click zooms the selected cell to the whole panel, or back.</summary>
		private void VideoPanel_DoubleClick(object sender, EventArgs e)
		{
			var cell = VideoPanelsManager.SelectedCell;
			if (cell == null)
				return;
			VideoPanelsManager.ExpandedCell = VideoPanelsManager.ExpandedCell == cell ? null : cell;
		}

		private void инспекторОбъектов_DragDrop(object sender, DragEventArgs e)
		{
			// A dragged view or camera dropped back on the inspector is not moved.
			e.Effect = DragDropEffects.None;
		}

		/// <summary>A view dragged onto the views toolbar (a node of the views tree) becomes a favourite (a camera: МеханизмНатягиванияКамерыВЗначокВида).</summary>
		private void тулБарВидов_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = видДляИзбранного(e) != null ? e.AllowedEffect : DragDropEffects.None;
		}

		private void тулБарВидов_DragDrop(object sender, DragEventArgs e)
		{
			if (видДляИзбранного(e) is ВидType вид)
				TreeOfViewsLogic.AddFavorite(вид);
		}

		private static ВидType видДляИзбранного(DragEventArgs e) => e.Data.GetData(typeof(ВидType)) as ВидType
			?? (((e.Data.GetData(typeof(TreeNode)) as TreeNode)?.Tag as commonUtils.TreeNode<ViewsTree.TreeObject>)?.Data as ViewsTree.ViewObject)?.View;

		/// <summary>Closing the window stops the client; the project is saved.</summary>
		protected virtual void главнаяФорма_Closing(object sender, CancelEventArgs e)
		{
			if (e.Cancel)
				return;
			stop();
			pinsPresenterLogic?.Dispose();
			интеграцияСОрион?.Dispose();
			joystickLogic?.Dispose();
			менеджерЛокальныхСобытий?.Dispose();
			диспетчерТрВида?.Dispose();
		}

		#endregion

		#region alarms (IУправление, IТревожныйВидService)

		private readonly HashSet<IОбъектСОповещением> оповещатели = new HashSet<IОбъектСОповещением>();

		void IУправление.подписатьсяНаИзменениеФильтров(IОбъектВДереве obj)
		{
			if (obj is INotifyPropertyChanged notify)
				notify.PropertyChanged += (sender, e) =>
				{
					if (вид != null && obj is IОбъектСМаркером объект)
						рабочийПроект.RemoveFilter(вид.имя, объект.Маркер);
				};
		}

		void IУправление.вызватьДиалогНовогоУстройства(Imp.Hardware.IODevices ioDevices)
		{
			показатьДиалогСбоку(new utils.Dialogs.ДиалогНовогоУстройства(ioDevices.Сервер, this), (Action<IДиалог, CommonControls.Dialogs.IДиалогManager>)null);
		}

		/// <summary>The notifier's alarms reach the form (once per notifier).</summary>
		void IУправление.настроитьСигналTревоги(IОбъектСОповещением оповещатель)
		{
			if (оповещатели.Contains(оповещатель))
				return;
			((IУправление)this).настроитьСигналTревогиБезусловно(оповещатель);
		}

		/// <summary>The notifier's alarms reach the form, set up anew even when they did before.</summary>
		void IУправление.настроитьСигналTревогиБезусловно(IОбъектСОповещением оповещатель)
		{
			оповещатель.Тревога -= оповещатель_Тревога;
			оповещатель.ТревогаДляActiveX -= оповещатель_ТревогаДляActiveX;
			оповещатель.Тревога += оповещатель_Тревога;
			оповещатель.ТревогаДляActiveX += оповещатель_ТревогаДляActiveX;
			оповещатели.Add(оповещатель);
		}

		/// <summary>An alarm: its event is logged and its alarm sound played.</summary>
		private void оповещатель_Тревога(IОбъектСОповещением оповещатель, ТревогаEventArgs args)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ТревогаHandler(оповещатель_Тревога), оповещатель, args);
				return;
			}
			if (args.Событие != null)
				log_добавитьСобытие(args.Событие);
			// its own sound, else its server's ("server.alarmsound"), else the project's preset
			var сигнал = оповещатель.СигналTревоги;
			if (string.IsNullOrEmpty(сигнал) && оповещатель is IИсточникСигнала источник && источник.Сервер is IОбъектСОповещением сервер)
				сигнал = сервер.СигналTревоги;
			звуки.Play(сигнал);
		}

		/// <summary>An alarm for the ActiveX host; the control overrides it.</summary>
		protected virtual void оповещатель_ТревогаДляActiveX(IОбъектСОповещением оповещатель, ТревогаEventArgs args)
		{
		}

		/// <summary>The alarm view's cell shows the camera (while the alarm view is open; opened, it asks the dispatcher).</summary>
		void Imp.События.IТревожныйВидService.Выводить(int номерЯчейки, МаркерИсточника номерКамеры)
		{
			if (вид == null || вид.имя != ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД)
				return;
			поставитьКамеруВЯчейку(номерКамеры.Host, номерКамеры.Номер, VideoPanelsManager.Cells.ElementAtOrDefault(номерЯчейки));
		}

		/// <summary>Clears the alarm view's cell; an expanded cell is left unless unconditionally.</summary>
		bool Imp.События.IТревожныйВидService.ОчиститьЯчейку(int номерЯчейки, bool безусловно)
		{
			if (вид == null || вид.имя != ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД)
				return true;
			var cell = VideoPanelsManager.Cells.ElementAtOrDefault(номерЯчейки);
			if (cell == null || (!безусловно && cell.Expanded))
				return false;
			var камера = камераЯчейки(cell);
			cell.Clear();
			отключитьКамерыВнеВида(new[] { камера });
			return true;
		}

		#endregion

		#region ILogSystem, ILoginManager, ICursorManager, IHotKeysManager

		public void log_добавитьСобытие(Событие событие)
		{
			if (log.InvokeRequired)
			{
				log.BeginInvoke(new Action<Событие>(log_добавитьСобытие), событие);
				return;
			}
			log.добавитьСобытие(событие);
		}

		public void logException(Exception e, string actionDescription)
		{
			log_добавитьСобытие(new Событие("Ошибка при " + actionDescription + ": " + e.Message, ТипСобытияEnum.ОшибкаВСистеме));
		}

		string Логика.ILoginManager.Name => Имя;
		/// <summary>Raised after a re-login, once the new user's profile is loaded.</summary>
		public event Action OnReLogin;
		/// <summary>Raised when the user logs out (before a re-login).</summary>
		public event Action OnLogout;
		string Логика.ILoginManager.Password => Пароль;

		public void setWaitCursor()
		{
			Cursor = Cursors.WaitCursor;
			VideoPanelsManager?.SetCursor(Cursors.WaitCursor);
		}

		public void setNormalCursor()
		{
			Cursor = Cursors.Default;
			VideoPanelsManager?.SetCursor(Cursors.Default);
		}

		public Keys GetHotKey(NetAddress host, int id) => рабочийПроект.getHotKey(host, id);

		public void SetHotKey(NetAddress host, int id, Keys oldKey, Keys newKey)
		{
			if (oldKey != Keys.None)
				горячиеКлавиши.Remove(oldKey);
			рабочийПроект.setHotKey(host, id, newKey);
			if (newKey != Keys.None)
				горячиеКлавиши[newKey] = Tuple.Create(host, id);
		}

		public void RemoveHotKey(NetAddress host, int id, Keys key)
		{
			горячиеКлавиши.Remove(key);
			рабочийПроект.removeHotKey(host, id);
		}

		public ICollection<Keys> СписокГорячихКлавиш => горячиеКлавиши.Keys;

		#endregion

		#region dialogs and message boxes (IДиалогManager, IMessageBoxManager)

		/// <summary>Closes the dialog shown at the side (or over the form); null when none is shown.</summary>
		private Func<bool> закрытьСбоку;
		private Func<bool> закрытьПосередине;

		/// <summary>
		/// Shows the dialog at the side in place of the inspector; false while another side dialog
		/// is open and does not close.
		/// </summary>
		public bool показатьДиалогСбоку(IДиалог новыйДиалог, Action<IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение)
		{
			if (!освободитьМестоСбоку())
				return false;
			закрытьСбоку = новыйДиалог.Закрыть;
			новыйДиалог.Dock = DockStyle.Fill;
			новыйДиалог.ShowDialog(panel_ДиалогаИИнспектора, this, (d, m) =>
			{
				вернутьИнспектор();
				продолжение?.Invoke(d, m);
			});
			return true;
		}

		/// <summary>The same for a dialog of the older kind (its continuation an event handler).</summary>
		/// <summary>The same with a continuation that gets the form as the client's dialog manager.</summary>
		public bool показатьДиалогСбоку(IДиалог новыйДиалог, Action<IДиалог, IДиалогManager> продолжение)
		{
			return показатьДиалогСбоку(новыйДиалог, (IДиалог d, CommonControls.Dialogs.IДиалогManager m) => продолжение?.Invoke(d, this));
		}

		private bool освободитьМестоСбоку()
		{
			if (закрытьСбоку != null && !закрытьСбоку())
				return false;
			panel_ИнспектораОбъектовИПанелиПроигрывателя.Visible = false;
			if (!panel_ДиалогаИИнспектора.Visible)
				установитьВидимостьИнспектора(true);
			return true;
		}

		private void вернутьИнспектор()
		{
			закрытьСбоку = null;
			panel_ИнспектораОбъектовИПанелиПроигрывателя.Visible = true;
		}

		/// <summary>
		/// The side dialog leaves the panel and the inspector comes back; the dialog's continuation runs when
		/// the dialog itself ends (the continuations call this first; the settings export calls it before
		/// its overwrite question, while its file dialog is still going on).
		/// </summary>
		public void закрытьДиалогСбоку()
		{
			foreach (var диалог in panel_ДиалогаИИнспектора.Controls.OfType<IДиалог>().ToList())
				panel_ДиалогаИИнспектора.Controls.Remove((Control)диалог);
			вернутьИнспектор();
		}

		/// <summary>Shows the dialog over the middle of the form.</summary>
		public bool показатьДиалог(CommonControls.Dialogs.ДиалогBase новыйДиалог, Action<IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение)
		{
			if (закрытьПосередине != null && !закрытьПосередине())
				return false;
			закрытьПосередине = новыйДиалог.Закрыть;
			поСередине(новыйДиалог);
			новыйДиалог.ShowDialog(this, this, (d, m) =>
			{
				закрытьПосередине = null;
				продолжение?.Invoke(d, m);
			});
			новыйДиалог.BringToFront();
			return true;
		}

		public bool показатьДиалог(CommonControls.Dialogs.ДиалогBase новыйДиалог, Action<IДиалог, IДиалогManager> продолжение)
		{
			return показатьДиалог(новыйДиалог, (IДиалог d, CommonControls.Dialogs.IДиалогManager m) => продолжение?.Invoke(d, this));
		}

		private void поСередине(Control диалог)
		{
			диалог.Location = new Point(Math.Max(0, (Width - диалог.Width) / 2), Math.Max(0, (Height - диалог.Height) / 2));
		}

		public void закрытьДиалог()
		{
			закрытьПосередине?.Invoke();
		}

		public int PanelWidth => panel_ДиалогаИИнспектора.Width;

		public Icon Icon => управляемаяФорма.Icon;

		public void MessageBox(string message, string caption)
		{
			System.Windows.Forms.MessageBox.Show(this, message, caption);
		}

		public DialogResult Question(string message, string caption, MessageBoxButtons buttons)
		{
			return System.Windows.Forms.MessageBox.Show(this, message, caption, buttons);
		}

		public DialogResult Question(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return System.Windows.Forms.MessageBox.Show(this, message, caption, buttons, icon);
		}

		/// <summary>Asks after the current message is handled; the answer goes to the callback.</summary>
		public void QuestionAsync(string message, string caption, MessageBoxButtons buttons, Action<DialogResult> callback)
		{
			BeginInvoke(new Action(() =>
			{
				var answer = Question(message, caption, buttons);
				callback?.Invoke(answer);
			}));
		}

		#endregion

		#region player and cells (the ActiveX control's calls)

		public delegate void настроитьПлеерHandler(Логика.ЛогикаПлеера логикаПлеера);

		/// <summary>An archive view opened: its player logic is set up.</summary>
		public event настроитьПлеерHandler НастройкаПлеера;

		/// <summary>The archive view closed: its player logic is torn down.</summary>
		public event настроитьПлеерHandler РасстройкаПлеера;

		private Логика.ЛогикаПлеера логикаПлеера;

		/// <summary>The player follows the newest record.</summary>
		public bool ВключенМеханизмПереходаКПоследнейЗаписи
		{
			get => включенМеханизмПереходаКПоследнейЗаписи;
			set
			{
				включенМеханизмПереходаКПоследнейЗаписи = value;
				if (логикаПлеера != null)
					логикаПлеера.ВключенМеханизмПереходаКПоследнейЗаписи = value;
			}
		}

		private bool включенМеханизмПереходаКПоследнейЗаписи = true;

		/// <summary>The player's panel and slider are shown for an archive view only.</summary>
		private void настроитьПлеерДляВида(ВидType новый)
		{
			var архив = новый != null && !новый.вРеальномВремени;
			if (архив && логикаПлеера == null && панельЭкспорта != null) // (the logic shows the days in the export panel's pickers too)
			{
				логикаПлеера = new Логика.ЛогикаПлеера(players, панельПроигрывателя, ползунок, панельЭкспорта, this);
				логикаПлеера.ВключенМеханизмПереходаКПоследнейЗаписи = включенМеханизмПереходаКПоследнейЗаписи;
				логикаПлеера.СменаВремени += панельПроигрывателя.ПоказатьВремя; // the panel's time follows the play (переместитьБегунокИПоказатьВремя)
				НастройкаПлеера?.Invoke(логикаПлеера);
			}
			else if (!архив && логикаПлеера != null)
			{
				РасстройкаПлеера?.Invoke(логикаПлеера);
				логикаПлеера = null;
			}
			настроитьАвтовоспроизведение(архив && новый.Autoplay);
			ползунок.Visible = архив;
			panel_Плеера.Visible = архив;
			splitter.Visible = архив;
			инспекторОбъектов.ВключенАрхивныйВид = архив;
			// the toolbar's play buttons follow the panel's (off in a live view)
			панельПроигрывателя.Enabled = архив;
			кнопкаВоспр.Update();
			кнопкаВоспрНазад.Update();
		}

		/// <summary>The profile logs in by itself at start.</summary>
		public bool AutoLogin
		{
			get => рабочийПроект.GetПользовательскиеУстановки().AutoLogin;
			set
			{
				var установки = рабочийПроект.GetПользовательскиеУстановки();
				установки.AutoLogin = value;
				рабочийПроект.SetПользовательскиеУстановки(установки);
			}
		}

		public void поставитьZoom(IVideoCell cell) => VideoPanelsManager.ExpandedCell = cell;

		public void убратьZoom() => VideoPanelsManager.ExpandedCell = null;

		/// <summary>The cell is emptied and the view of the project forgets its camera.</summary>
		public void выключитьЯчейкуИОтвязатьОтКамеры(IVideoCell cell)
		{
			убратьКамеру(cell);
			if (вид != null && !вид.Виртуальный)
				рабочийПроект.RemoveCell(вид.имя, cell.CellNo);
		}

		/// <summary>A cell of the alarm view is forgotten by the project.</summary>
		public void стеретьИзПроектаИДиспетчераТрВида(IVideoCell cell)
		{
			if (проект is ПроектСТрВидом && вид != null && вид.имя == ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД)
				рабочийПроект.RemoveCell(вид.имя, cell.CellNo);
		}

		#endregion

		#region members the model and the ActiveX control call

		/// <summary>Zooms the selected cell in (a test of the panel's zoom).</summary>
		public void test_VideoPanel_Zoom()
		{
			var cell = VideoPanelsManager.SelectedCell;
			if (cell != null)
				cell.Zoomed = !cell.Zoomed;
		}

		/// <summary>The export command of the player panel: the export panel is shown in its place, or hidden.</summary>
		public void menuItem_Экспорт_Click(object sender, EventArgs e)
		{
			if (панельЭкспорта.ИдётЭкспорт)
			{
				панельЭкспорта.Visible = true;
				панельЭкспорта.BringToFront();
				return;
			}
			// The panel's own flag: Visible reads false while the window is hidden.
			панельЭкспортаОткрыта = !панельЭкспортаОткрыта;
			панельЭкспорта.Visible = панельЭкспортаОткрыта;
			// it takes the player's place (its button "Плеер" brings the player back)
			панельПроигрывателя.Visible = !панельЭкспортаОткрыта;
			if (панельЭкспортаОткрыта)
			{
				инициализироватьПанельЭкспорта();
				панельЭкспорта.BringToFront();
			}
			else
				панельЭкспорта.Done();
		}

		/// <summary>
		/// The export panel gets the player's objects and the cameras and sounds of the connected
		/// servers in the player; the period starts at the player's time; the view's export folder
		/// is kept in the view.
		/// </summary>
		private void инициализироватьПанельЭкспорта()
		{
			панельЭкспорта.LogSystem = this;
			панельЭкспорта.MessageBoxManager = this;
			панельЭкспорта.УбратьZoom = убратьZoom;
			панельЭкспорта.ОбновитьКнопкиПлеера = обновитьКнопкиПлеера;
			if (логикаПлеера != null)
				панельЭкспорта.AddService(логикаПлеера);
			if (videoPanel is TVideoPanel панель)
				панельЭкспорта.AddService(панель);
			панельЭкспорта.AddService<CommonControls.Dialogs.IДиалогManager>(this);
			панельЭкспорта.AddService<Decoders.IDecodersManager>(decodersManager);
			панельЭкспорта.AddService(usersActionsLogger);
			var камеры = new System.Collections.ArrayList();
			var звуки = new System.Collections.ArrayList();
			// the streams the view has connected in the player (its cells' cameras, the cameras and sound chosen in the tree) stay subscribed when the panel hides
			ужеПодключённыеКамеры.Clear();
			ужеПодключённыеЗвуки.Clear();
			foreach (var сервер in диспетчерСерверов.Подключённые.OfType<Сервер>())
			{
				foreach (Видеовход камера in сервер.Видеоустройства)
					if (камера.ОбъектВПлеере is ВидеоВПлеере видео)
					{
						камеры.Add(видео);
						if (сервер.Плеер.CameraSelected(камера.ПорядковыйНомер))
							ужеПодключённыеКамеры.Add(видео);
					}
				foreach (var звук in сервер.Аудиоустройства.OfType<IАудиоустройство>())
					if (звук.ОбъектВПлеере is ЗвукВПлеере вПлеере)
					{
						звуки.Add(вПлеере);
						if (сервер.Плеер.SoundSelected(звук.AudioChannel))
							ужеПодключённыеЗвуки.Add(вПлеере);
					}
			}
			// MinValue: no day chosen in the player yet (the period would start in year 1).
			var время = логикаПлеера?.ВремяПоследнейПросматриваемойЗаписи ?? DateTime.MinValue;
			if (время == DateTime.MinValue)
				время = DateTime.Now;
			панельЭкспорта.Init(players, время, камеры, звуки, ужеПодключённыеКамеры, ужеПодключённыеЗвуки, вид?.ПутьЭкспорта ?? string.Empty);
		}

		private bool панельЭкспортаОткрыта;

		/// <summary>The cameras and sounds the view had connected in the player when the export panel opened (the panel leaves them subscribed).</summary>
		private readonly System.Collections.ArrayList ужеПодключённыеКамеры = new System.Collections.ArrayList();
		private readonly System.Collections.ArrayList ужеПодключённыеЗвуки = new System.Collections.ArrayList();

		/// <summary>The play buttons are off while an export runs (the export drives the players).</summary>
		public void обновитьКнопкиПлеера()
		{
			var идётЭкспорт = панельЭкспорта?.ИдётЭкспорт ?? false;
			toolBarButton_Play.Enabled = !идётЭкспорт;
			toolBarButton_PlayBack.Enabled = !идётЭкспорт;
		}

		/// <summary>After an export into storages: the storages read their folders again.</summary>
		public void отрефрешитьХранилища()
		{
			foreach (Хранилище хранилище in диспетчерХранилищ.все())
				хранилище.Init();
		}

		/// <summary>A day list came from a player (null: none is playing): the calendar shows it.</summary>
		public void полученСписокДнейСЗаписями(IPlayer плеер)
		{
			логикаПлеера?.полученСписокДнейСЗаписями(плеер);
			// A player that came into the playing view (late, or put in; a server's has logged in once its days come) goes on
			// from the time played, alone (stopping and rewinding all, as a timeline click does, let a server's frames sent on
			// meanwhile, minutes ahead, into the list after the rewind: beside them a storage's frames went out unpaced).
			if (Math.Abs(players.Direction) == 3 && плеер != null && плеер.Direction != players.Direction)
			{
				плеер.Rewind((int)players.PlayTime);
				плеер.Play(players.Direction, false);
			}
		}

		/// <summary>
		/// Context menu of a camera: the camera is shown in the selected cell of the view, or in its
		/// first empty cell.
		/// </summary>
		public void комманда_Видео_Выводить(object sender, EventArgs e)
		{
			var камера = sender as IВидеовход;
			if (камера == null || VideoPanelsManager == null)
				return;
			var cell = VideoPanelsManager.SelectedCell ?? VideoPanelsManager.Cells.FirstOrDefault(c => c.IsEmpty);
			if (поставитьКамеруВЯчейку(камера.Host, камера.ПорядковыйНомер, cell) == ErrorCodes.Success && вид != null && !вид.Виртуальный)
				рабочийПроект.SetCell(вид.имя, свойстваЯчейки(камера, cell));
		}

		/// <summary>Context menu of a sound: its sound is played through the client's output.</summary>
		public void комманда_Звук_Выводить(object sender, EventArgs e)
		{
			var звук = sender as IАудиоустройство;
			var менеджер = системныеОбъекты.SoundManager;
			if (звук != null && менеджер != null)
			{
				if (менеджер.АктивныйАудиоКанал != null && менеджер.АктивныйАудиоКанал != звук)
					менеджер.АктивныйАудиоКанал.отключиться();
				менеджер.ЗвукВВиде = менеджер.АктивныйАудиоКанал = звук;
				if (вид != null && !вид.Виртуальный)
					рабочийПроект.SetSound(вид.имя, звук.Host, звук.ПорядковыйНомер);
				звук.подключиться();
				звук.Сервер.ReconnectClients();
				usersActionsLogger?.AddSound(звук);
				toolBarButton_Sound.Enabled = true; // the sound button mutes the sound played, and back
			}
		}

		/// <summary>Context menu of a sound: the sound is no longer played.</summary>
		public void комманда_Звук_Убрать(object sender, EventArgs e)
		{
			var менеджер = системныеОбъекты.SoundManager;
			if (менеджер == null || менеджер.АктивныйАудиоКанал != sender)
				return;
			менеджер.ЗвукВВиде = менеджер.АктивныйАудиоКанал = null;
			if (вид != null && !вид.Виртуальный)
				рабочийПроект.RemoveSound(вид.имя);
			((IАудиоустройство)sender).отключиться();
			менеджер.звук_ClearBuffer(false);
			usersActionsLogger?.RemoveSound((IАудиоустройство)sender);
			toolBarButton_Sound.Enabled = false;
		}

		/// <summary>Context menu of a storage: it is disconnected and the project forgets it.</summary>
		public void Хранилище_Удалить(Хранилище хранилище)
		{
			диспетчерХранилищ.удалить(хранилище);
			рабочийПроект.RemoveServer(хранилище.Host);
			(хранилище as IDisposable)?.Dispose();
		}

		/// <summary>OEM mode: the window's title names the view only, not the program.</summary>
		public void setOEMmode()
		{
			режимOEM = true;
			отметитьТекущийВидВЗаголовке();
		}

		private bool режимOEM;

		/// <summary>Settings of another program name (the host's) are used instead of the client's own.</summary>
		public void impersonateSettings(string programName)
		{
			настройки = new Настройки(programName);
			if (системныеОбъекты != null)
				системныеОбъекты.настройки = настройки;
		}

		/// <summary>Shows or hides the events window.</summary>
		public void LogShow(bool show)
		{
			log.Visible = show;
			if (проект == null)
				return;
			var установки = рабочийПроект.GetПользовательскиеУстановки();
			guiLogic?.логикаИзмененияВидимостиЛога(show, установки);
			рабочийПроект.SetПользовательскиеУстановки(установки);
		}

		public bool ИнспекторВидим
		{
			get => panel_ДиалогаИИнспектора.Visible;
			set => установитьВидимостьИнспектора(value);
		}

		public bool ПанельСвойствВидима
		{
			get => инспекторОбъектов.ПанельСвойствВидима;
			set => инспекторОбъектов.ПанельСвойствВидима = value;
		}

		public bool КнопкаЗакрытьПанельСвойствВидима
		{
			get => button_X.Visible;
			set => button_X.Visible = value;
		}

		public void установитьВидимостьИнспектора(bool visible, bool сохранить) => установитьВидимостьИнспектора(visible);
		public void установитьВидимостьПанелиСвойств(bool visible) => ПанельСвойствВидима = visible;
		public void установитьВидимостьКнопкиЗакрытьПанелиСвойств(bool visible) => КнопкаЗакрытьПанельСвойствВидима = visible;

		#endregion
	}
}
