/*
 * Partial class for a WinForms export panel covering its fields, construction, setup and teardown.
 * Init sets a one-minute time range, binds every camera and sound whose filter is not Ничего to
 * its server's player, and asks each newly bound player for its day list. Players are registered
 * with the shared PlayerEventListener, and filter-change events are subscribed for later
 * rebinding. Done undoes this in reverse and must run before the panel is reused, because it sets
 * playerListener to null, which the bind and unbind paths need.
 */
using ExportPanel.ExportPanel.Logic;

namespace ВидеоКлиент
{
	public partial class ПанельЭкспорта : ВидеоКлиент.ExportPanel, ВидеоКлиент.Imp.OnImageListener, IПанельЭкспорта
	{
		const string defaultWAVExtension = "wav";
		const string defaultAVIExtension = "avi";
		const string default264Extension = "264";

		/// <summary>
		/// Destination codes 0 to 3 equal the tab indices that the режимЭкспорта properties compare
		/// with SelectedIndex: storage 0, AVI 1, WAV 2, H264 3.
		/// </summary>
		const int В_ЛОКАЛЬНОЕ_ХРАНИЛИЩЕ		= 0;
		const int В_AVI_ФАЙЛ				= 1;
		const int В_WAV_ФАЙЛ				= 2;
		const int В_H264_ФАЙЛ				= 3;

		const string ОСТАНОВИТЬ = "Остановить";
		const string ЭКСПОРТИРОВАТЬ = "Экспортировать";

		/// <summary>
		/// Each Hashtable field here is readonly, so the reference never changes, but its contents
		/// can.
		/// </summary>
		readonly System.Collections.Hashtable хранилища = new System.Collections.Hashtable();

		/// <summary>
		/// Cameras and sounds in these lists are skipped by both binding and unbinding. Init
		/// replaces both references with caller-owned lists, and the add and remove methods below
		/// edit those shared lists.
		/// </summary>
		System.Collections.ArrayList ужеПодключённыеКамеры = new System.Collections.ArrayList();
		System.Collections.ArrayList ужеПодключённыеЗвуки = new System.Collections.ArrayList();
		/// <summary>
		/// Players to send GetDaysList to. Init clears it, the привязаться methods append each
		/// player once, and Init then calls GetDaysList on every entry.
		/// </summary>
		readonly System.Collections.ArrayList плеераКоторымСледуетПослатьGetDaysList = new System.Collections.ArrayList();
		System.DateTime датаДляПереходаНаДругойДень = System.DateTime.MaxValue;

		/// <summary>
		/// Backing delegate for ПутьЭкспортаВидаИзменён. The Synchronized add and remove lock on
		/// the panel instance, so concurrent subscriptions don't lose updates. Done drops every
		/// subscriber by setting it to null.
		/// </summary>
		ПутьЭкспортаВидаИзменёнHandler ib;
		public event ПутьЭкспортаВидаИзменёнHandler ПутьЭкспортаВидаИзменён {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				ib += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				ib -= value;
			}
		}

		vi.ILogSystem logSystem;
		CommonControls.Dialogs.IMessageBoxManager messageBoxManager;

		/// <summary>
		/// Set in the constructor right after InitializeComponent, so it holds the designer size
		/// before any later resizing.
		/// </summary>
		System.Drawing.Size originalSize = System.Drawing.Size.Empty;

		System.Collections.ArrayList controlКоторыйДелатьНеактивным = new System.Collections.ArrayList();
		readonly System.Collections.Hashtable активныеКамеры = new System.Collections.Hashtable();
		readonly System.Collections.Hashtable активныеЗвуки = new System.Collections.Hashtable();
		readonly System.Collections.Hashtable активныеHW = new System.Collections.Hashtable();

		private System.Windows.Forms.Button button_Экспортировать;
        private ВидеоКлиент.Логика.ЛогикаПлеера логикаПлеера;
		
		internal ЗаписьAVI записьAVI;
		public override IЗаписьWAV записьWAV { get; set; }
		private ЗаписьH264 записьH264;

		private System.Collections.ArrayList списокКамер;
		private System.Collections.ArrayList списокЗвуков;

		ВидеоКлиент.Imp.PlayerEventListener playerListener;
		
		int начало, конец;
		uint минимальноеВремя;
		bool идётЭкспорт;

		bool посылалиСтоп;

		CommonControls.Dialogs.IДиалогManager		диалогManager;
		
		string экспортируемСПРОСервера = null;
		int экспортируемПРОкамеру = -1;
		int экспортируемПРОзвук = -1;

		Decoders.IDecodersManager decodersManager;

		Clients.StorageWriter отдельноеХранилище;

		System.Collections.Hashtable таблицаТрансляцииНомеровКамер, таблицаТрансляцииНомеровЗвуков;

		string viewExport_logHost, viewExport_hwHost;
		Cells.TVideoPanel videopanel;

		ВидеоКлиент.utils.IКалендарь IПанельЭкспорта.НачалоДата {
			get {
				return НачалоДата;
			}
		}

		ВидеоКлиент.utils.IКалендарь IПанельЭкспорта.КонецДата {
			get {
				return КонецДата;
			}
		}

		public override System.Drawing.Size OriginalSize {
			get {
				return originalSize;
			}
		}

		public override bool ИдётЭкспорт {
			get {
				return идётЭкспорт;
			}
		}

		bool включёнВизуальныйКонтроль;
		public override bool Визуальный_Контроль {
			get {
				return включёнВизуальныйКонтроль;
			}
		}

		public System.Collections.ArrayList ControlКоторыйДелатьНеактивным {
			get {
				return controlКоторыйДелатьНеактивным;
			}
		}

		System.Windows.Forms.Control[] контролы;
		ВидеоКлиент.utils.Календарь НачалоДата;
		ВидеоКлиент.utils.Календарь КонецДата;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox ВизуальныйКонтроль;
		private System.Windows.Forms.Button button_Плеер;
        private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label КонтрольПоВремени;
		private System.Windows.Forms.Panel panel_Экспорта;
		private ВидеоКлиент.utils.TimeControl НачалоВремя;
		private ВидеоКлиент.utils.TimeControl КонецВремя;
		private System.Windows.Forms.Label label_кодек;
		private System.Windows.Forms.Label label_файл;
        private System.Windows.Forms.GroupBox groupBox_Dest;
        private System.Windows.Forms.Button button_СвойстваКодека;
        private System.Windows.Forms.Label label_H264File;
        private System.Windows.Forms.Button button_H264FileBrowse;
        private System.Windows.Forms.TextBox textBox_H264File;
        private BalloonCS.MessageBalloon baloonFor_radioButton_H264;
        private System.Windows.Forms.TabControl tabControl_Destination;
        private System.Windows.Forms.TabPage tabPage_Storage;
        private System.Windows.Forms.TabPage tabPage_AVI;
        private System.Windows.Forms.TabPage tabPage_H264;
        private System.Windows.Forms.TabPage tabPage_WAV;
        private System.Windows.Forms.ComboBox comboBox_Destination;
        private System.Windows.Forms.ComboBox comboBox_кодек_AVI;
        private System.Windows.Forms.TextBox textBox_Файл_AVI;
        private System.Windows.Forms.RadioButton radioButton_разбивкаПоСерверам;
        private System.Windows.Forms.GroupBox groupBox_путьЛокХранилища;
        private System.Windows.Forms.RadioButton radioButton_вОднуПапку;
        private System.Windows.Forms.Panel panel_ПодложкаПодTabControl;
        private System.Windows.Forms.TextBox textBox_ПутьЭкспортаВида;
        private System.Windows.Forms.Button button_ПутьЭкспортаВида_Обзор;
        private System.Windows.Forms.Button button_файл_AVI;
        private System.Windows.Forms.TextBox textBox_File_WAV;
        private System.Windows.Forms.Button button_File_WAV;

        private System.Windows.Forms.Label label1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ПанельЭкспорта()
		{
			// Fill docking is set before InitializeComponent runs.
			Dock = System.Windows.Forms.DockStyle.Fill;

			InitializeComponent();

			// Combo items are added in tab order, so combo index N names tab page N.
			foreach(System.Windows.Forms.TabPage tp in tabControl_Destination.TabPages) {
				comboBox_Destination.Items.Add(tp.Text);
			}
			// Starts on the first tab's entry, the local storage destination.
			comboBox_Destination.SelectedIndex = 0;
			
			originalSize = Size;
			// The four container controls kept together for later group access.
			контролы = new System.Windows.Forms.Control[]{groupBox_Dest, groupBox2, groupBox3, button_Плеер};
		}

		public override vi.ILogSystem LogSystem {
			get {
				return logSystem;
			}
			set {
				logSystem = value;
			}
		}

		public override CommonControls.Dialogs.IMessageBoxManager MessageBoxManager {
			get {
				return messageBoxManager;
			}
			set {
				messageBoxManager = value;
			}
		}

		/// <summary>
		/// View export is a sub-mode of storage export: storage tab selected and the single-folder
		/// radio checked. With the per-server radio checked, режимЭкспортаВХранилище is true but
		/// this is false.
		/// </summary>
		private bool режимЭкспортаВида {
			get { return tabControl_Destination.SelectedIndex == 0 && radioButton_вОднуПапку.Checked; }
		}

		private bool режимЭкспортаВХранилище {
			get { return tabControl_Destination.SelectedIndex == 0; }
		}

		private bool режимЭкспортаВ_AVI {
			get { return tabControl_Destination.SelectedIndex == 1; }
		}

		private bool режимЭкспортаВ_WAV {
			get { return tabControl_Destination.SelectedIndex == 2; }
		}

		private bool режимЭкспортаВ_H264 {
			get { return tabControl_Destination.SelectedIndex == 3; }
		}
		
		#region | Init |
		/// <summary>
		/// Both ужеПодключённые lists must be set before the слушать calls, since binding checks
		/// them. playerListener must be set too, because binding registers players with it.
		/// </summary>
		public void Init(ВидеоКлиент.Imp.PlayerEventListener playerListener, ВидеоКлиент.Логика.ЛогикаПлеера логикаПлеера, System.DateTime time,
			System.Collections.ArrayList камеры, System.Collections.ArrayList звуки,
			System.Collections.ArrayList ужеПодключённыеКамеры, System.Collections.ArrayList ужеПодключённыеЗвуки,
			Cells.TVideoPanel videopanel, string путьЭкспортаВида,
			CommonControls.Dialogs.IДиалогManager диалогManager, Decoders.IDecodersManager decodersManager)
		{
			this.диалогManager = диалогManager;
			this.decodersManager = decodersManager;

			this.playerListener = playerListener;
            this.логикаПлеера = логикаПлеера;

			// Date and time of day go to separate controls. For example, 23:59:30 gives a start of
			// that day at 23:59:30, and the minute added below moves the end to 00:00:30 on the
			// next day.
			НачалоДата.Дата = time.Date;
			НачалоВремя.Value = time.TimeOfDay;
			// На одну минуту позже
			time = time.Add(new System.TimeSpan(0,1,0));
			КонецДата.Дата = time.Date;
			КонецВремя.Value = time.TimeOfDay;

			списокКамер = камеры;
			списокЗвуков = звуки;

			// Cleared so that only players bound during this call receive GetDaysList below.
			плеераКоторымСледуетПослатьGetDaysList.Clear();

			this.ужеПодключённыеКамеры = ужеПодключённыеКамеры;
			this.ужеПодключённыеЗвуки = ужеПодключённыеЗвуки;

			слушатьФильтрыКамер(камеры);
			слушатьФильтрыЗвуков(звуки);

			this.videopanel = videopanel;

			#region запросить даты
			foreach(ВидеоКлиент.Imp.IПлеер pl in плеераКоторымСледуетПослатьGetDaysList) {
				pl.GetDaysList();
			}
			#endregion

			// так важно, потому что до запроса дат неизвестно, какой день попадется.
			if(режимЭкспортаВ_AVI) {
				comboBox_Destination_SelectedIndexChanged(this, System.EventArgs.Empty);
			}

			// Set last, after all binding and day-list requests.
			textBox_ПутьЭкспортаВида.Text = путьЭкспортаВида;
		}
		#endregion

		#region | привязатьсяККамере |
		/// <summary>
		/// Binds only when the filter is not Ничего and the camera is not in ужеПодключённыеКамеры.
		/// Playback is switched off on the server's player first. A player new to playerListener is
		/// registered under its SyncRoot lock, and the camera connects after the lock is released.
		/// For a player already registered, the camera connects and ReconnectClients follows.
		/// </summary>
		private void привязатьсяККамере(ВидеоКлиент.Imp.ВидеоВПлеере камера) {
			if(ВидеоКлиент.utils.ФильтрКамерыEnum.Ничего != камера.ФильтрКамеры && !ужеПодключённыеКамеры.Contains(камера)) {
				// A server's player is made when its playback is turned on (until then it has a NullPlayer).
				камера.Сервер.Плеер.включитьПросмотрЗаписи(false);
				ВидеоКлиент.Imp.IПлеер pl=камера.Сервер.Плеер;
				bool is_new_player=!playerListener.Contains(pl);
				if(is_new_player) {
					using(vi.TimedLock.Lock(pl.SyncRoot)) {
						добавитьПлеер(pl);
					}
					камера.подключиться();
				} else {
					камера.подключиться();
					pl.ReconnectClients();// если камера была подключена из-за другого фильтра, теперь надо отключиться!
				}

                // Several cameras on one server share a player, so the Contains check keeps one
                // GetDaysList request per player.
                if(!плеераКоторымСледуетПослатьGetDaysList.Contains(камера.Сервер.Плеер)) {
                    плеераКоторымСледуетПослатьGetDaysList.Add(камера.Сервер.Плеер);
                }
			}
		}
		#endregion

		#region | добавитьПлеер |
		/// <summary>
		/// Subscribes to the player's connect event before adding the player to playerListener, so
		/// a connect that follows registration still reaches the handler.
		/// </summary>
		private void добавитьПлеер(ВидеоКлиент.Imp.IСерверПлеера сервер) {
			ВидеоКлиент.Imp.IПлеер pl = сервер.Плеер;
			pl.ПлеерПодключен += new ВидеоКлиент.Imp.IСерверПлеераHandler(сервер_ПлеерПодключен);

			playerListener.Add(pl); 
		}

		/// <summary>
		/// The handler unsubscribes itself first, so it runs at most once per registration. It then
		/// calls ReconnectClients while holding the player's SyncRoot.
		/// </summary>
		private void сервер_ПлеерПодключен(ВидеоКлиент.Imp.IСерверПлеера сервер) {
			сервер.ПлеерПодключен -= new ВидеоКлиент.Imp.IСерверПлеераHandler(сервер_ПлеерПодключен);
			ВидеоКлиент.Imp.IПлеер pl = сервер.Плеер;
			using(vi.TimedLock.Lock(pl.SyncRoot)) {
				// чтобы подхватить случившиеся со времени создания PlayerEventListener изменения.
				pl.ReconnectClients();
			}
		}
		#endregion

		#region | слушатьФильтрыКамер |
		/// <summary>
		/// Subscribes before binding, so the filter-change handler covers later changes. Done
		/// removes the handler with a new delegate for the same method, which .NET matches by
		/// target and method.
		/// </summary>
		public void слушатьФильтрыКамер(System.Collections.ArrayList камеры) {
			foreach (ВидеоКлиент.Imp.ВидеоВПлеере camera in камеры) {
				camera.СменаФильтра += new ВидеоКлиент.Imp.СменаФильтраHandler(камера_СменаФильтра);
				привязатьсяККамере(camera);
			}
		}
		#endregion

		#region | привязатьсяКЗвуку |
		/// <summary>
		/// Mirrors привязатьсяККамере for sounds, using ФильтрЗвука and ужеПодключённыеЗвуки.
		/// </summary>
		private void привязатьсяКЗвуку(ВидеоКлиент.Imp.ЗвукВПлеере звук) {
			if(ВидеоКлиент.utils.ФильтрПростойEnum.Ничего != звук.ФильтрЗвука && !ужеПодключённыеЗвуки.Contains(звук)) {
				звук.Сервер.Плеер.включитьПросмотрЗаписи(false);
				ВидеоКлиент.Imp.IПлеер pl = звук.Сервер.Плеер;
				bool is_new_player=!playerListener.Contains(pl);
				if(is_new_player) {
					using(vi.TimedLock.Lock(pl.SyncRoot)) {
						добавитьПлеер(pl);
					}
					звук.подключиться();
				} else {
					звук.подключиться();
					pl.ReconnectClients();// если звук был подключён из-за другого фильтра, теперь надо отключиться!
				}

                if(!плеераКоторымСледуетПослатьGetDaysList.Contains(звук.Сервер.Плеер)) {
                    плеераКоторымСледуетПослатьGetDaysList.Add(звук.Сервер.Плеер);
                }
			}
		}
		#endregion


		#region | слушатьФильтрыЗвуков |


		/// <summary>
		/// Same pattern as слушатьФильтрыКамер, applied to звук_СменаФильтра.
		/// </summary>
		public void слушатьФильтрыЗвуков(System.Collections.ArrayList звуки) {
			foreach (ВидеоКлиент.Imp.ЗвукВПлеере sound in звуки) { 
				sound.СменаФильтра +=  new ВидеоКлиент.Imp.СменаФильтраHandler(звук_СменаФильтра); 

				привязатьсяКЗвуку(sound);
			}
		}

		#endregion


		#region | отвязатьсяОтКамеры |

		/// <summary>
		/// Items in ужеПодключённыеКамеры are left alone. Otherwise the camera's stream
		/// subscription is dropped, and the player leaves playerListener only once nothing is
		/// subscribed on it. This keeps players shared by other cameras or sounds registered.
		/// </summary>
		private void отвязатьсяОтКамеры(ВидеоКлиент.Imp.ВидеоВПлеере камера) {
			if(!ужеПодключённыеКамеры.Contains(камера)) {
				камера.Сервер.Плеер.отписатьсяСВидеопотока(камера, true);
				if(камера.Сервер.Плеер.НиНаЧтоНеПодписаны()) {
					playerListener.Remove(камера.Сервер.Плеер);
				}
			}
		}

		#endregion

		#region | отвязатьсяОтЗвука |

		/// <summary>
		/// Same as отвязатьсяОтКамеры for audio, except that false is passed where the camera path
		/// passes true.
		/// </summary>
		private void отвязатьсяОтЗвука(ВидеоКлиент.Imp.ЗвукВПлеере звук) {
			if(!ужеПодключённыеЗвуки.Contains(звук)) {
				звук.Сервер.Плеер.отписатьсяСАудиоПотока(звук, false);
				if(звук.Сервер.Плеер.НиНаЧтоНеПодписаны()) {
					playerListener.Remove(звук.Сервер.Плеер);
				}
			}
		}

		#endregion

		#region | удалитьИзУжеПодключённыхКамер |
		/// <summary>
		/// These edit the list passed to Init, not a copy, so the caller sees the change. A camera
		/// added here is skipped by both binding and unbinding.
		/// </summary>
		public void добавитьКУжеПодключённымКамерам(ВидеоКлиент.Imp.ВидеоВПлеере камера)	{
			ужеПодключённыеКамеры.Add(камера);
		}
		public void удалитьИзУжеПодключённыхКамер(ВидеоКлиент.Imp.ВидеоВПлеере камера) {
			ужеПодключённыеКамеры.Remove(камера);
		}
		#endregion

		#region | удалитьИзУжеПодключённыхЗвуков |
		public void добавитьКУжеПодключённымЗвукам(ВидеоКлиент.Imp.ЗвукВПлеере звук)	{
			ужеПодключённыеЗвуки.Add(звук);
		}
		public void удалитьИзУжеПодключённыхЗвуков(ВидеоКлиент.Imp.ЗвукВПлеере звук) {
			ужеПодключённыеЗвуки.Remove(звук);
		}
		#endregion

		#region | Done |
		/// <summary>
		/// The unbind loops run before playerListener is nulled, because отвязаться uses it. Only
		/// items with a non-Ничего filter are unbound, matching the binding condition.
		/// </summary>
		public override void Done() {
            hideBaloonH264();

			foreach (ВидеоКлиент.Imp.ВидеоВПлеере camera in списокКамер) {
				camera.СменаФильтра -= new ВидеоКлиент.Imp.СменаФильтраHandler(камера_СменаФильтра);
				if(ВидеоКлиент.utils.ФильтрКамерыEnum.Ничего != camera.ФильтрКамеры) {
					отвязатьсяОтКамеры(camera);
				}
			}
			foreach (ВидеоКлиент.Imp.ЗвукВПлеере sound in списокЗвуков) {
				sound.СменаФильтра -= new ВидеоКлиент.Imp.СменаФильтраHandler(звук_СменаФильтра);
				if(ВидеоКлиент.utils.ФильтрПростойEnum.Ничего != sound.ФильтрЗвука) {
					отвязатьсяОтЗвука(sound);
				}
			}

			// A final GetDaysList on the listener comes before the reference is dropped. After
			// this, Init must run again before any binding, or playerListener is null.
			playerListener.GetDaysList();
			playerListener = null;

			// Every codec entry in the AVI combo releases its codec before the items are cleared,
			// so no cleared item is left holding a codec.
			foreach(CodecInfo ci in comboBox_кодек_AVI.Items) {
				ci.ReleaseCodec();
			}
			comboBox_кодек_AVI.Items.Clear();

			таблицаТрансляцииНомеровКамер = null;
			таблицаТрансляцииНомеровЗвуков = null;

			viewExport_logHost = viewExport_hwHost = null;
			ib = null;
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The balloon and components are disposed only for an explicit Dispose. The base call
			// always runs last.
			if( disposing ) {
				if(baloonFor_radioButton_H264 != null) {
					baloonFor_radioButton_H264.Dispose();
				}
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    }
}
