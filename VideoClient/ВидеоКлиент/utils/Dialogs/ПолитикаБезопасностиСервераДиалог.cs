/*
 * A dialog for editing one server user's security policy, made of a user combo box, an
 * access-level spinner and a list of per-object permission rows. The nested logic class binds to a
 * server, listens for its disconnect, user-change and security-change events, and fills the
 * controls through the outer dialog's properties. The outer control sends UI events back to the
 * logic class. Edits set NeedSave, which enables the save button; switching user, closing, or a
 * server-side change asks whether to save first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ListViewEx;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Editors;
using vi;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

namespace ВидеоКлиент.utils.Dialogs
{
	public class ПолитикаБезопасностиСервераДиалог : ДиалогBase, IСлушательСменыАктивногоСервера
	{
		/// <summary>
		/// Set while code writes the spinner, so the ValueChanged handler ignores programmatic
		/// changes and only user edits mark the dialog unsaved.
		/// </summary>
		bool УровеньДоступа_МыМеняем=false;

		/// <summary>
		/// Holds the dialog's state and decisions. It is registered as a list-view service so cell
		/// editors can read the pending access level through УровеньДоступаПользователя.
		/// </summary>
		class ЛогикаДиалога : ПолитикаБезопасностиОбъектаMembersEditor.IУровеньДоступаПользователяService
		{
			/// <summary>
			/// User whose rows are shown. It is compared with the combo selection to detect a real
			/// switch, and it is put back into the combo when the user cancels.
			/// </summary>
			private Пользователь выбранныйПользователь;
			/// <summary>
			/// Pending access level. It reaches the user only in сохранить.
			/// </summary>
			private int уровеньДоступа;
			private Сервер сервер;
			private ПолитикаБезопасностиСервераДиалог диалог;
			private const string ПОЛИТИКА_БезопасностИ = "Политика безопасности";
			private bool needSave;
			/// <summary>
			/// Stops a second change notification from opening another prompt while the first save
			/// question is still open.
			/// </summary>
			private bool ждёмОтветаНаЗапросОбОбновлении;

			public ЛогикаДиалога(ПолитикаБезопасностиСервераДиалог диалог)
			{
				this.диалог=диалог;
			}

			/// <summary>
			/// Returns early when the server is not ready, not configurable, already bound, or its
			/// version lacks security policy support. Otherwise it unbinds the old server so no
			/// handlers stay attached to it. Selecting the first user raises the combo's
			/// SelectedIndexChanged, which builds the rows.
			/// </summary>
			public void привязатьсяКСерверу(Сервер сервер)
			{
				if(!сервер.Готов || !сервер.МожемНастраивать)
					return;
				if (this.сервер==сервер)
					return;

				if(сервер.Версия.ПоддерживаемПолитикуБезопасности==false)
					return;

				if (this.сервер != null)
					отвязатьсяОтСервера();
				this.сервер = сервер;

				this.сервер.СерверОтключён += new IСерверПлеераHandler(сервер_СерверОтключён);

				диалог.Заголовок = "Политика безопасности на сервере " + сервер.ToLongNameString();
				добавитьПользователейВСписок();
				if (диалог.ВыбранныйПользователь == null && диалог.Пользователи.Count > 0)
					диалог.ВыбранныйПользователь = (Пользователь)диалог.Пользователи[0];

				сервер.ИзменениеПользователей += new IОбъектСПользователямиHandler(сервер_ИзменениеПользователей);
				сервер.ИзменениеНастроекБезопасности += new СерверHandler(сервер_ИзменениеНастроекБезопасности);
			}

			/// <summary>
			/// Callers must clear the list first, or users are added twice.
			/// </summary>
			private void добавитьПользователейВСписок()
			{
				if(сервер==null)
					return;
				// Only users strictly below the current level are listed, and the spinner is
				// capped one below it: level 10 lists users at levels 1–9 and caps the spinner at
				// 9.
				диалог.УровеньДоступаMax = сервер.Уровень_доступа - 1;

				foreach (Пользователь п in сервер.Пользователи)
					if (п.Уровень_доступа < сервер.Уровень_доступа)
						диалог.Пользователи.Add(п);
			}

			/// <summary>
			/// Removal with new delegate instances works because delegates compare by target and
			/// method. Resetting NeedSave lets a later Закрытие pass without a prompt.
			/// </summary>
			public void отвязатьсяОтСервера()
			{
				if (сервер == null)
					return;

				сервер.СерверОтключён -= new IСерверПлеераHandler(сервер_СерверОтключён);
				сервер.ИзменениеПользователей -= new IОбъектСПользователямиHandler(сервер_ИзменениеПользователей);
				сервер.ИзменениеНастроекБезопасности -= new СерверHandler(сервер_ИзменениеНастроекБезопасности);

				сервер = null;

				диалог.Заголовок = ПОЛИТИКА_БезопасностИ;
				выбранныйПользователь = null;
				диалог.Пользователи.Clear();
				диалог.Разрешения.Clear();
				диалог.КнопкиСохранения_Enabled=false;
				NeedSave = false;
			}

			/// <summary>
			/// Server events may arrive on another thread, so the call is re-posted to the UI
			/// thread. Closing does not prompt, because unbinding has already cleared NeedSave.
			/// </summary>
			private void сервер_СерверОтключён(IСерверПлеера sender)
			{
				if (диалог.InvokeRequired)
				{
					диалог.BeginInvoke(new IСерверПлеераHandler(сервер_СерверОтключён), sender);
					return;
				}
				отвязатьсяОтСервера();
				диалог.Закрыть();
			}

			public void сменаУровняДоступа()
			{
				уровеньДоступа = диалог.УровеньДоступа;
				NeedSave = true;
			}

			private delegate void запросИОбновлениеInvoke(string причина);
			/// <summary>
			/// Returns false to veto closing when the user cancels. No discards the edits, Yes
			/// saves first.
			/// </summary>
			public bool Закрытие()
			{
				if(!NeedSave || сервер == null)
					return true;
				DialogResult ответ = диалог.нужноСохранить();
				if (ответ == DialogResult.Cancel)
					return false;

				if (ответ == DialogResult.Yes)
					сохранить();

				return true;
			}

			/// <summary>
			/// Called on each combo change. The equality check also stops the re-entry caused by
			/// restoring the selection on Cancel. The guest user's level cannot be edited. NeedSave
			/// is cleared last because the freshly loaded state has nothing unsaved.
			/// </summary>
			public void сменаАктивногоПользователя()
			{
				if (диалог.ВыбранныйПользователь == выбранныйПользователь)
					return;

				if(NeedSave)
				{
					DialogResult ответ = диалог.нужноСохранить();

					if (ответ == DialogResult.Cancel)
					{
						диалог.ВыбранныйПользователь = выбранныйПользователь;
						return;
					}

					if (ответ == DialogResult.Yes)
						сохранить();
				}
				выбранныйПользователь = диалог.ВыбранныйПользователь;

				if(диалог.ВыбранныйПользователь != null)
				{
					диалог.УровеньДоступа = диалог.ВыбранныйПользователь.Уровень_доступа;
					диалог.УровеньДоступа_Enabled = диалог.ВыбранныйПользователь.Имя != "guest";
				}
				else
					диалог.УровеньДоступа_Enabled = false;

				// At this point выбранныйПользователь equals the combo selection, set just above.
				if(диалог.ВыбранныйПользователь!=null)
					уровеньДоступа = выбранныйПользователь.Уровень_доступа;

				заполнитьСписокРазрешений();

				NeedSave = false;
			}

			/// <summary>
			/// The server-wide row comes first and is passed to every device row; its change event
			/// refreshes all rows. A camera with sound gets one row together with its audio input.
			/// A standalone audio device gets a row only when its channel IsMB. The journal always
			/// gets a row, and IO devices get one only when present.
			/// </summary>
			private void заполнитьСписокРазрешений()
			{
				диалог.Разрешения.Clear();

				ПолитикиБезопасности пБезопс = new ПолитикиБезопасности(диалог.ВыбранныйПользователь, сервер.Версия);

				ПолитикаБезопасностиОбъектаДляСервера политикаСервера =
					new ПолитикаБезопасностиОбъектаДляСервера(пБезопс.политикаНа(сервер));

				политикаСервера.ПолитикаИзменена += new EventHandler(политикаСервера_ПолитикаИзменена);

				диалог.Разрешения.Add(политикаСервера);

				foreach (Видеовход v in сервер.Видеоустройства)
				{
					if(v is КамераСоЗвуком)
						диалог.Разрешения.Add(
							new ПолитикаБезопасностиОбъектаДляКамерыСоЗвуком(
								пБезопс.политикаНа(v),
								пБезопс.политикаНа((IАудиоустройство)((КамераСоЗвуком)v).Аудиовход),
								политикаСервера));
					else
						диалог.Разрешения.Add(
							new ПолитикаБезопасностиОбъектаДляКамеры(
								пБезопс.политикаНа(v),
								политикаСервера));
				}

				foreach(IАудиоустройство а in сервер.Аудиоустройства)
				{
					if(а.AudioChannel.IsMB)
						диалог.Разрешения.Add(
							new ПолитикаБезопасностиОбъектаДляЗвука(
								пБезопс.политикаНа(а),
								политикаСервера));
				}

				диалог.Разрешения.Add(
					new ПолитикаБезопасностиОбъектаДляЖурнала(
						пБезопс.политикаНа((IЖурнал)сервер.Журнал),
						политикаСервера));
				if(сервер.IODevices != null)
					диалог.Разрешения.Add(
						new ПолитикаБезопасностиОбъектаДляIODevices(
							пБезопс.политикаНа(сервер.IODevices),
							политикаСервера));
			}

			private void политикаСервера_ПолитикаИзменена(object sender, EventArgs e)
			{
				диалог.RefreshItems();
			}

			/// <summary>
			/// Builds a fresh policy set for the user, writes every row into it, and then applies
			/// the pending access level. With no selected user it does nothing.
			/// </summary>
			public void сохранить()
			{
				if(выбранныйПользователь == null)
					return;

				ПолитикиБезопасности пБезопс = new ПолитикиБезопасности(выбранныйПользователь, сервер.Версия);
				пБезопс.установить(диалог.Разрешения);

				выбранныйПользователь.Уровень_доступа = уровеньДоступа;

				NeedSave = false;
			}

			/// <summary>
			/// The save button changes only when the value actually changes.
			/// </summary>
			public bool NeedSave
			{
				set
				{
					if (needSave == value)
						return;

					needSave = value;
					диалог.КнопкиСохранения_Enabled=NeedSave;
				}
				get
				{
					return needSave;
				}
			}

			/// <summary>
			/// Any change in the list marks the dialog unsaved. The outer control detaches this
			/// handler while it switches users.
			/// </summary>
			public void Items_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
			{
				NeedSave = true;
			}

			private void сервер_ИзменениеПользователей(IОбъектСПользователями sender)
			{
				запросИОбновление("настройки пользователей");
			}

			private void сервер_ИзменениеНастроекБезопасности(Сервер сервер)
			{
				запросИОбновление("настройки безопасности");
			}

			/// <summary>
			/// With no unsaved edits, the user list is silently reloaded and the previous user is
			/// selected again; the combo event then rebuilds the rows from fresh server data. With
			/// unsaved edits, Cancel keeps the stale view, while Yes or No leads to a full rebind.
			/// </summary>
			private void запросИОбновление(string причина)
			{
				if (диалог.InvokeRequired)
				{
					диалог.BeginInvoke(new запросИОбновлениеInvoke(запросИОбновление), причина);
					return;
				}

				if(!NeedSave)
				{
					Пользователь было = диалог.ВыбранныйПользователь;
					диалог.ВыбранныйПользователь = null;
					диалог.Пользователи.Clear();
					добавитьПользователейВСписок();
					диалог.ВыбранныйПользователь = было;
					return;
				}

				if (ждёмОтветаНаЗапросОбОбновлении)
					return;

				ждёмОтветаНаЗапросОбОбновлении = true;

				string cообщение = "Изменены " + причина + " на сервере. Необходимо обновить диалог. Сохранить внесённые изменения?";
				DialogResult ответ = диалог.нужноСохранить(cообщение, MessageBoxButtons.YesNoCancel);

				if (ответ == DialogResult.Cancel)
				{
					ждёмОтветаНаЗапросОбОбновлении = false;
					return;
				}

				if (ответ == DialogResult.Yes)
					сохранить();

				// The server is kept in a local because unbinding nulls the field, and
				// привязатьсяКСерверу ignores the server it is already bound to, so unbinding
				// first is what forces the rebuild.
				Сервер s = сервер;
				отвязатьсяОтСервера();
				привязатьсяКСерверу(s);
				ждёмОтветаНаЗапросОбОбновлении = false;
			}

			public int УровеньДоступаПользователя
			{
				get {return уровеньДоступа;}
			}
		}

		private ЛогикаДиалога логика;
		private ColumnHeaderEx columnHeaderEx_Права;
		private ColumnHeaderEx columnHeaderEx_ЗвукПодключение;
		private ColumnHeaderEx columnHeaderEx_ЗвукВоспр;
		private IMessageBoxManager messageBoxManager;
		private IObjectsInspector инспекторОбъектов;
		private Action<МаркерИсточника> показатьЭлементВДереве;
		private System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.Label label_Text;
		private System.Windows.Forms.Button button_X;
		private ListViewEx.ListViewEx listView;
		private System.Windows.Forms.Label label_Пользователь;
		private System.Windows.Forms.ComboBox comboBox_Пользователи;
		private ColumnHeaderEx columnHeaderEx_Объект;
		private ColumnHeaderEx columnHeaderEx_Подключение;
		private ColumnHeaderEx columnHeaderEx_Настройка;
		private ColumnHeaderEx columnHeaderEx_Воспр;
		private ColumnHeaderEx columnHeaderEx_Управление;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button_Save;
		public System.Windows.Forms.NumericUpDown NumericUpDown_УровеньДоступа;

		/// <summary>
		/// The logic object is created before the controls, and it is registered with the list so
		/// cell editors can find it.
		/// </summary>
		public ПолитикаБезопасностиСервераДиалог(IMessageBoxManager messageBoxManager, IObjectsInspector инспекторОбъектов, Action<МаркерИсточника> показатьЭлементВДереве)
		{
			this.messageBoxManager = messageBoxManager;
			this.инспекторОбъектов = инспекторОбъектов;
			this.показатьЭлементВДереве = показатьЭлементВДереве;
			логика = new ЛогикаДиалога(this);
			InitializeComponent();
			listView.SmallImageList = инспекторОбъектов.ImageList;
			listView.AddService(typeof(ПолитикаБезопасностиОбъектаMembersEditor.IУровеньДоступаПользователяService), логика);
		}

		/// <summary>
		/// The logic can veto the close when the user cancels the save prompt.
		/// </summary>
		public override bool Закрыть()
		{
			if (!логика.Закрытие())
				return false;

			return base.Закрыть();
		}

		public void привязатьсяКСерверу(Сервер сервер)
		{
			логика.привязатьсяКСерверу(сервер);
		}

		public void отвязатьсяОтСервера()
		{
			логика.отвязатьсяОтСервера();
		}
		#region Designer Generated

		/// <summary>
		/// The maximum is clamped to at least Minimum (1): server level 1 gives 0, so the maximum
		/// stays 1 and the spinner is disabled. This setter never enables the spinner again.
		/// </summary>
		public int УровеньДоступаMax
		{
			set
			{
				NumericUpDown_УровеньДоступа.Maximum = Math.Max(NumericUpDown_УровеньДоступа.Minimum, value);

				if(NumericUpDown_УровеньДоступа.Maximum == NumericUpDown_УровеньДоступа.Minimum)
					NumericUpDown_УровеньДоступа.Enabled=false;
			}
		}

		public void RefreshItems()
		{
			listView.RefreshItems();
		}

		/// <summary>
		/// A request to enable is ignored while the range holds a single value.
		/// </summary>
		public bool УровеньДоступа_Enabled
		{
			set
			{
				if(NumericUpDown_УровеньДоступа.Maximum == NumericUpDown_УровеньДоступа.Minimum)
				{
					NumericUpDown_УровеньДоступа.Enabled = false;
					return;
				}

				NumericUpDown_УровеньДоступа.Enabled = value;
			}
		}

		public bool КнопкиСохранения_Enabled
		{
			get
			{
				return button_Save.Enabled;
			}
			set
			{
				button_Save.Enabled = value;
			}
		}

		public string Заголовок
		{
			get {return label_Text.Text;}
			set {label_Text.Text = value;}
		}
		public IList Пользователи
		{
			get { return comboBox_Пользователи.Items; }
		}
		public Пользователь ВыбранныйПользователь
		{
			get { return (Пользователь)comboBox_Пользователи.SelectedItem;}
			set {comboBox_Пользователи.SelectedItem = value;}
		}
		public IList Разрешения
		{
			get { return listView.Items; }
		}
		/// <summary>
		/// The flag around the write keeps programmatic changes from marking the dialog unsaved.
		/// </summary>
		public int УровеньДоступа
		{
			get { return (int)NumericUpDown_УровеньДоступа.Value; }
			set
			{
				УровеньДоступа_МыМеняем = true;
				NumericUpDown_УровеньДоступа.Value = value;
				УровеньДоступа_МыМеняем = false;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ПолитикаБезопасностиСервераДиалог));
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.button_Save = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.NumericUpDown_УровеньДоступа = new System.Windows.Forms.NumericUpDown();
			this.comboBox_Пользователи = new System.Windows.Forms.ComboBox();
			this.label_Пользователь = new System.Windows.Forms.Label();
			this.label_Text = new System.Windows.Forms.Label();
			this.button_X = new System.Windows.Forms.Button();
			this.listView = new ListViewEx.ListViewEx();
			this.columnHeaderEx_Объект = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Подключение = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Настройка = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Воспр = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Управление = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Права = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_ЗвукПодключение = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_ЗвукВоспр = new ListViewEx.ColumnHeaderEx();
			this.panel_Подложка.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_УровеньДоступа)).BeginInit();
			this.SuspendLayout();
			//
			// panel_Подложка
			//
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.button_Save);
			this.panel_Подложка.Controls.Add(this.label5);
			this.panel_Подложка.Controls.Add(this.NumericUpDown_УровеньДоступа);
			this.panel_Подложка.Controls.Add(this.comboBox_Пользователи);
			this.panel_Подложка.Controls.Add(this.label_Пользователь);
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Controls.Add(this.button_X);
			this.panel_Подложка.Controls.Add(this.listView);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(754, 256);
			this.panel_Подложка.TabIndex = 0;
			//
			// button_Save
			//
			this.button_Save.Enabled = false;
			this.button_Save.Image = ((System.Drawing.Image)(resources.GetObject("button_Save.Image")));
			this.button_Save.Location = new System.Drawing.Point(4, 38);
			this.button_Save.Name = "button_Save";
			this.button_Save.Size = new System.Drawing.Size(24, 24);
			this.button_Save.TabIndex = 30;
			this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
			//
			// label5
			//
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label5.Location = new System.Drawing.Point(554, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 24);
			this.label5.TabIndex = 27;
			this.label5.Text = "Уровень доступа";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// NumericUpDown_УровеньДоступа
			//
			this.NumericUpDown_УровеньДоступа.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.NumericUpDown_УровеньДоступа.Location = new System.Drawing.Point(658, 40);
			this.NumericUpDown_УровеньДоступа.Maximum = new decimal(new int[] {
																				  101,
																				  0,
																				  0,
																				  0});
			this.NumericUpDown_УровеньДоступа.Minimum = new decimal(new int[] {
																				  1,
																				  0,
																				  0,
																				  0});
			this.NumericUpDown_УровеньДоступа.Name = "NumericUpDown_УровеньДоступа";
			this.NumericUpDown_УровеньДоступа.Size = new System.Drawing.Size(64, 20);
			this.NumericUpDown_УровеньДоступа.TabIndex = 28;
			this.NumericUpDown_УровеньДоступа.Value = new decimal(new int[] {
																				1,
																				0,
																				0,
																				0});
			this.NumericUpDown_УровеньДоступа.ValueChanged += new System.EventHandler(this.NumericUpDown_УровеньДоступа_ValueChanged);
			//
			// comboBox_Пользователи
			//
			this.comboBox_Пользователи.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_Пользователи.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Пользователи.Location = new System.Drawing.Point(152, 40);
			this.comboBox_Пользователи.Name = "comboBox_Пользователи";
			this.comboBox_Пользователи.Size = new System.Drawing.Size(394, 21);
			this.comboBox_Пользователи.TabIndex = 2;
			this.comboBox_Пользователи.SelectedIndexChanged += new System.EventHandler(this.comboBox_Пользователи_SelectedIndexChanged);
			//
			// label_Пользователь
			//
			this.label_Пользователь.Image = ((System.Drawing.Image)(resources.GetObject("label_Пользователь.Image")));
			this.label_Пользователь.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label_Пользователь.Location = new System.Drawing.Point(32, 40);
			this.label_Пользователь.Name = "label_Пользователь";
			this.label_Пользователь.Size = new System.Drawing.Size(112, 23);
			this.label_Пользователь.TabIndex = 1;
			this.label_Пользователь.Text = "Пользователь";
			this.label_Пользователь.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label_Text
			//
			this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_Text.Location = new System.Drawing.Point(8, 8);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(722, 28);
			this.label_Text.TabIndex = 0;
			this.label_Text.Text = "Политика безопасности";
			//
			// button_X
			//
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(734, 0);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(16, 16);
			this.button_X.TabIndex = 7;
			this.button_X.TabStop = false;
			this.button_X.Text = "X";
			this.button_X.Click += new System.EventHandler(this.button_Click);
			//
			// listView
			//
			this.listView.AllowColumnReorder = true;
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listView.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
																			   this.columnHeaderEx_Объект,
																			   this.columnHeaderEx_Подключение,
																			   this.columnHeaderEx_Настройка,
																			   this.columnHeaderEx_Воспр,
																			   this.columnHeaderEx_Управление,
																			   this.columnHeaderEx_Права,
																			   this.columnHeaderEx_ЗвукПодключение,
																			   this.columnHeaderEx_ЗвукВоспр});
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.Location = new System.Drawing.Point(1, 64);
			this.listView.MultiEdit = true;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(748, 184);
			this.listView.TabIndex = 3;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			//
			// columnHeaderEx_Объект
			//
			this.columnHeaderEx_Объект.PropertyName = "";
			this.columnHeaderEx_Объект.Text = "Устройство";
			this.columnHeaderEx_Объект.ToolTipText = "";
			this.columnHeaderEx_Объект.Width = 142;
			//
			// columnHeaderEx_Подключение
			//
			this.columnHeaderEx_Подключение.PropertyName = "Подключение";
			this.columnHeaderEx_Подключение.Text = "Подключение";
			this.columnHeaderEx_Подключение.ToolTipText = "";
			this.columnHeaderEx_Подключение.Width = 89;
			//
			// columnHeaderEx_Настройка
			//
			this.columnHeaderEx_Настройка.PropertyName = "Настройка";
			this.columnHeaderEx_Настройка.Text = "Настройка";
			this.columnHeaderEx_Настройка.ToolTipText = "";
			this.columnHeaderEx_Настройка.Width = 84;
			//
			// columnHeaderEx_Воспр
			//
			this.columnHeaderEx_Воспр.PropertyName = "Воспроизведение_Архива";
			this.columnHeaderEx_Воспр.Text = "Архив";
			this.columnHeaderEx_Воспр.ToolTipText = "";
			this.columnHeaderEx_Воспр.Width = 52;
			//
			// columnHeaderEx_Управление
			//
			this.columnHeaderEx_Управление.PropertyName = "Управление";
			this.columnHeaderEx_Управление.Text = "Управление";
			this.columnHeaderEx_Управление.ToolTipText = "";
			this.columnHeaderEx_Управление.Width = 84;
			//
			// columnHeaderEx_Права
			//
			this.columnHeaderEx_Права.PropertyName = "Права";
			this.columnHeaderEx_Права.Text = "Права";
			this.columnHeaderEx_Права.ToolTipText = "";
			this.columnHeaderEx_Права.Width = 0;
			//
			// columnHeaderEx_ЗвукПодключение
			//
			this.columnHeaderEx_ЗвукПодключение.PropertyName = "ЗвукПодключение";
			this.columnHeaderEx_ЗвукПодключение.Text = "Звук: Подключение";
			this.columnHeaderEx_ЗвукПодключение.ToolTipText = "";
			this.columnHeaderEx_ЗвукПодключение.Width = 160;
			//
			// columnHeaderEx_ЗвукВоспр
			//
			this.columnHeaderEx_ЗвукВоспр.PropertyName = "ЗвукВоспроизведение_Архива";
			this.columnHeaderEx_ЗвукВоспр.Text = "Звук: Архив";
			this.columnHeaderEx_ЗвукВоспр.ToolTipText = "";
			this.columnHeaderEx_ЗвукВоспр.Width = 120;
			//
			// ПолитикаБезопасностиСервераДиалог
			//
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ПолитикаБезопасностиСервераДиалог";
			this.Size = new System.Drawing.Size(754, 256);
			this.panel_Подложка.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_УровеньДоступа)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void сменаСервера(Сервер сервер)
		{
			логика.привязатьсяКСерверу(сервер);
		}


		/// <summary>
		/// The list handler is detached while the rows are rebuilt, so reloading a user does not
		/// mark the dialog unsaved.
		/// </summary>
		private void comboBox_Пользователи_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListViewEx.ListViewExItemCollectionChangedHandler handler = new ListViewExItemCollectionChangedHandler(логика.Items_ListChanged);
			listView.Items.ListChanged -= handler;
			логика.сменаАктивногоПользователя();
			listView.Items.ListChanged += handler;
		}

		/// <summary>
		/// Closing goes through Закрыть so the save prompt can still veto it.
		/// </summary>
		private void button_Click(object sender, EventArgs e)
		{
			dialogResult = ((Button)sender).DialogResult;
			Закрыть();
		}

		private void NumericUpDown_УровеньДоступа_ValueChanged(object sender, EventArgs e)
		{
			if(УровеньДоступа_МыМеняем)
				return;
			логика.сменаУровняДоступа();
			listView.Update();
		}

		/// <summary>
		/// Selecting a row shows its object in the tree and opens that object's security property
		/// in the inspector. Rows whose object has no marker are ignored.
		/// </summary>
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			IПолитикаБезопасностиОбъектаДляНастройки c = (IПолитикаБезопасностиОбъектаДляНастройки)listView.SelectedObject;
			if (c == null)
				return;
			IОбъектСМаркером об = c.Объект as IОбъектСМаркером;
			if(об == null)
				return;
			показатьЭлементВДереве(об.Маркер);
			инспекторОбъектов.показатьСвойство("Безопасность\\Права");
		}

		public DialogResult нужноСохранить()
		{
			return messageBoxManager.Question("Сохранить внесённые изменения?", Заголовок ,MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
		}

		public DialogResult нужноСохранить(string msg, MessageBoxButtons buttons)
		{
			return messageBoxManager.Question(msg, Заголовок ,buttons, MessageBoxIcon.Question);
		}

		private void button_Save_Click(object sender, EventArgs e)
		{
			логика.сохранить();
		}
	}
}
