/*
 * A settings panel for local event rules: alarm-view, view-opening, sound and e-mail alerts, plus
 * time zones and mail settings, all handed back as edited copies through OnSave. The caller
 * subscribes to OnSave and calls заполнитьСписки, which loads clones into four lists, the zone
 * control and the property grid. Toolbar actions, drops from the object inspector, cell edits,
 * zone changes and grid edits all set one shared dirty flag. применить turns that flag into a
 * single OnSave call with fresh clones. It runs when the tab or selection changes, after a test
 * mail is sent, and in Закрыть.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Логика;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using ListViewEx;
using System.Collections.Generic;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

namespace ВидеоКлиент.utils.Dialogs.События
{
	/// <summary>
	/// A ДиалогBase subclass that holds no events of its own between saves: the rows in its four
	/// lists are the only working copy, and they are replaced wholesale by each call to
	/// заполнитьСписки.
	/// </summary>
	public class СписокЛокСобытийДиалог : ДиалогBase
	{
		/// <summary>
		/// The receiver gets the zone control's current zones and two ArrayLists of cloned rows,
		/// events and timers from every tab mixed together. It also gets the EmailSettings object
		/// that the property grid is editing, which is the clone made in заполнитьСписки, not the
		/// object the caller passed in.
		/// </summary>
		public delegate void SaveHandler( СписокЛокСобытийДиалог sender, ВременныеЗоныCollection временныеЗоны, ICollection списокСобытий, ICollection списокТаймеров, EmailSettings emailSettings );
		public event SaveHandler OnSave;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel_Подложка;
		private MyMenu.SafeTabControl tabControl;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.Button button_Закрыть;
		private System.Windows.Forms.Label label_Text;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_камерыИсточник;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_камерыПараметр;
		private ToolBarButton toolBarButton_Удалить;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_трКамера;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_трУдержание;
		private ImageList imageList;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_трПриоритет;
		/// <summary>
		/// Dirty flag behind БылиИзменения. It is set by list changes, the toolbar actions, zone
		/// changes and grid edits. It is cleared only by заполнитьСписки and by применить just
		/// before it raises OnSave.
		/// </summary>
		private bool _былиИзменения = false;
		private ListViewEx.ListViewEx listView_ТревожногоВида;
		private ToolBarButton toolBarButton_New;
		/// <summary>
		/// Fixed set of the four event lists, filled in the constructor. Service setup, handler
		/// subscription, clearing and saving all loop over this array, so a new list must be added
		/// here or it is neither loaded nor saved.
		/// </summary>
		private ListViewEx.ListViewEx[] списокСписков;
		private System.Windows.Forms.TabPage закладка_ТревожныйВид;
		private System.Windows.Forms.TabPage закладка_Виды;
		private ListViewEx.ListViewEx listView_Виды;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_Источник;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_Событие;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_Вид;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_Удержание;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_Приоритет;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_Разворачивать;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_УходитьИзАрхива;
		private ToolBarButton toolBarButton_NewTimer;
		private ДиспетчерСерверов диспетчерСерверов;
		private ВременнаяЗонаControl временнаяЗонаControl;
		private ListViewEx.ListViewEx listView_Оповещения;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Оповещение_Источник;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Оповещение_Событие;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Оповещения_ВременнаяЗона;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Оповещения_Звук;
		private System.Windows.Forms.TabPage закладка_ВременныеЗоны;
		private System.Windows.Forms.TabPage закладка_ЗвукОповещения;
		private CommonControls.Dialogs.IMessageBoxManager messageBoxManager;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Оповещения_Важность;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_ТрВид_ВременныеЗоны;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_Виды_ВременныеЗоны;
		private System.Windows.Forms.TabPage закладка_EmailEvents;
		private ListViewEx.ListViewEx listViewEx_EmailEvents;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_email_маркер;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_email_args;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_email_timeZoneMask;
		private ListViewEx.ColumnHeaderEx columnHeaderEx_email_To;
		private System.Windows.Forms.TabPage закладка_EmailSettings;
		private System.Windows.Forms.PropertyGrid propertyGrid_Email;
		private Button button_SendTestEmail;
		private XMLProject проект;
		private IObjectsInspector инспекторОбъектов;
		private vi.IEmailSystem emailSystem;
		private Panel panel_SendTestEmail;
		private TextBox textBox_TestEmail_To;
		private ILogSystem logSystem;
		private ColumnHeaderEx columnHeaderEx_ТрВид_AnalitycsType;
		private ColumnHeaderEx columnHeaderEx_ТрВид_AnalitycsLevel;
		private ColumnHeaderEx columnHeaderEx_Виды_AnalitycsType;
		private ColumnHeaderEx columnHeaderEx_Виды_AnalitycsLevel;
		private ColumnHeaderEx columnHeaderEx_Оповещения_AnalitycsType;
		private ColumnHeaderEx columnHeaderEx_Оповещения_AnalitycsLevel;
		private ColumnHeaderEx columnHeaderEx_email_AnalitycsType;
		private ColumnHeaderEx columnHeaderEx_email_AnalitycsLevel;
		private MySite mySite;

		private bool БылиИзменения
		{
			get { return _былиИзменения; }
			set { _былиИзменения = value; }
		}

		/// <summary>
		/// The injected objects are stored before InitializeComponent and used only after it,
		/// because the lists and временнаяЗонаControl that the services point to exist only once
		/// the designer code has run.
		/// </summary>
		public СписокЛокСобытийДиалог( ДиспетчерСерверов диспетчерСерверов, XMLProject проект, IMessageBoxManager messageBoxManager, IObjectsInspector инспекторОбъектов, IEmailSystem emailSystem, ILogSystem logSystem )
		{
			this.диспетчерСерверов = диспетчерСерверов;
			this.messageBoxManager = messageBoxManager;
			this.проект = проект;
			this.emailSystem = emailSystem;
			this.logSystem = logSystem;
			this.инспекторОбъектов = инспекторОбъектов;
			// This call is required by the Windows.Forms Designer. 
			InitializeComponent();

			// Drag and drop needs an STA thread; turning on AllowDrop on an MTA thread throws, so
			// dropping is enabled only when the apartment state allows it.
			listViewEx_EmailEvents.AllowDrop = System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.MTA;
			// Built after InitializeComponent; before that call the list fields are still null.
			списокСписков = new ListViewEx.ListViewEx[] { listView_ТревожногоВида, listView_Виды, listView_Оповещения, listViewEx_EmailEvents };
			foreach ( ListViewEx.ListViewEx список in списокСписков )
			{
				список.AllowDrop = System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.MTA;
				// Cell editors in the lists look up the server manager, image list, time zone
				// control and object inspector through these services; only the views list also
				// gets the project, presumably for picking the view to open.
				список.AddService( typeof( ДиспетчерСерверов ), диспетчерСерверов );
				список.AddService( typeof( System.Windows.Forms.ImageList ), инспекторОбъектов.ImageList );
				список.AddService( typeof( IВременнаяЗонаControl ), временнаяЗонаControl );
				список.AddService( typeof( IObjectsInspector ), инспекторОбъектов );

				список.SelectedIndexChanged += new EventHandler( listView_SelectedIndexChanged );
			}
			listView_Виды.AddService( typeof( vi.TProject ), проект );
			временнаяЗонаControl.ЗоныИзменены += new EventHandler( временнаяЗонаControl_ЗоныИзменены );
			// The site wraps a container that holds only the log system, so that is the only
			// service this code registers for the property grid.
			var container = new ServiceContainer();
			this.mySite = new MySite( container );
			container.AddService( typeof( vi.ILogSystem ), this.logSystem );
			// The property grid reaches the log system through this site, so editors in the mail
			// settings can log.
			this.propertyGrid_Email.Site = this.mySite;
		}

		public override bool Закрыть()
		{
			// Pending edits are sent through OnSave before closing, so closing never loses
			// changes, even when the X button sets the result to Cancel.
			применить();
			foreach ( ListViewEx.ListViewEx список in списокСписков )
				список.Items.ListChanged -= new ListViewEx.ListViewExItemCollectionChangedHandler( Items_ListChanged );
			// ShowDialog turns on the inspector's new drag strategy while the dialog is open; this
			// restores it.
			инспекторОбъектов.НоваяСтратегияПеретаскивания = false;

			return base.Закрыть();
		}

		public override void ShowDialog( Control parent, CommonControls.Dialogs.IДиалогManager dialogManager, Action<IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение )
		{
			base.ShowDialog( parent, dialogManager, продолжение );
			// Set only after the base call has shown the dialog; Закрыть sets it back to false, so
			// the two calls must stay paired.
			инспекторОбъектов.НоваяСтратегияПеретаскивания = true;
			foreach ( ListViewEx.ListViewEx список in списокСписков )
				список.AutoResizeColumns( ColumnHeaderAutoResizeStyle.None );

		}
		/// <summary>
		/// Designer layout. Each ColumnHeaderEx.PropertyName names the row property a cell shows
		/// and edits, with dotted paths such as АргументыСобытия.AnalyticsType reaching into a
		/// nested object. Tabs run zones, alarm view, views, sound, mail settings, mail events. All
		/// three toolbar buttons start disabled until обновитьКнопки runs.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( СписокЛокСобытийДиалог ) );
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.tabControl = new MyMenu.SafeTabControl();
			this.закладка_ВременныеЗоны = new System.Windows.Forms.TabPage();
			this.временнаяЗонаControl = new ВременнаяЗонаControl();
			this.закладка_ТревожныйВид = new System.Windows.Forms.TabPage();
			this.listView_ТревожногоВида = new ListViewEx.ListViewEx();
			this.columnHeaderEx_камерыИсточник = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_камерыПараметр = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_ТрВид_AnalitycsType = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_ТрВид_AnalitycsLevel = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_трКамера = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_трУдержание = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_трПриоритет = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_ТрВид_ВременныеЗоны = new ListViewEx.ColumnHeaderEx();
			this.закладка_Виды = new System.Windows.Forms.TabPage();
			this.listView_Виды = new ListViewEx.ListViewEx();
			this.columnHeaderEx_Виды_Источник = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_Событие = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_AnalitycsType = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_AnalitycsLevel = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_Вид = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_Удержание = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_Приоритет = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_Разворачивать = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_УходитьИзАрхива = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Виды_ВременныеЗоны = new ListViewEx.ColumnHeaderEx();
			this.закладка_ЗвукОповещения = new System.Windows.Forms.TabPage();
			this.listView_Оповещения = new ListViewEx.ListViewEx();
			this.columnHeaderEx_Оповещение_Источник = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Оповещение_Событие = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Оповещения_AnalitycsType = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Оповещения_AnalitycsLevel = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Оповещения_ВременнаяЗона = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Оповещения_Звук = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_Оповещения_Важность = new ListViewEx.ColumnHeaderEx();
			this.закладка_EmailSettings = new System.Windows.Forms.TabPage();
			this.propertyGrid_Email = new System.Windows.Forms.PropertyGrid();
			this.panel_SendTestEmail = new System.Windows.Forms.Panel();
			this.textBox_TestEmail_To = new System.Windows.Forms.TextBox();
			this.button_SendTestEmail = new System.Windows.Forms.Button();
			this.закладка_EmailEvents = new System.Windows.Forms.TabPage();
			this.listViewEx_EmailEvents = new ListViewEx.ListViewEx();
			this.columnHeaderEx_email_маркер = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_email_args = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_email_AnalitycsType = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_email_AnalitycsLevel = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_email_timeZoneMask = new ListViewEx.ColumnHeaderEx();
			this.columnHeaderEx_email_To = new ListViewEx.ColumnHeaderEx();
			this.imageList = new System.Windows.Forms.ImageList( this.components );
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButton_New = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_NewTimer = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Удалить = new System.Windows.Forms.ToolBarButton();
			this.button_Закрыть = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.panel_Подложка.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.закладка_ВременныеЗоны.SuspendLayout();
			this.закладка_ТревожныйВид.SuspendLayout();
			this.закладка_Виды.SuspendLayout();
			this.закладка_ЗвукОповещения.SuspendLayout();
			this.закладка_EmailSettings.SuspendLayout();
			this.panel_SendTestEmail.SuspendLayout();
			this.закладка_EmailEvents.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add( this.tabControl );
			this.panel_Подложка.Controls.Add( this.toolBar );
			this.panel_Подложка.Controls.Add( this.button_Закрыть );
			this.panel_Подложка.Controls.Add( this.label_Text );
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point( 0, 0 );
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size( 870, 448 );
			this.panel_Подложка.TabIndex = 2;
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add( this.закладка_ВременныеЗоны );
			this.tabControl.Controls.Add( this.закладка_ТревожныйВид );
			this.tabControl.Controls.Add( this.закладка_Виды );
			this.tabControl.Controls.Add( this.закладка_ЗвукОповещения );
			this.tabControl.Controls.Add( this.закладка_EmailSettings );
			this.tabControl.Controls.Add( this.закладка_EmailEvents );
			this.tabControl.ImageList = this.imageList;
			this.tabControl.Location = new System.Drawing.Point( 0, 64 );
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size( 866, 384 );
			this.tabControl.TabIndex = 11;
			this.tabControl.SelectedIndexChanged += new System.EventHandler( this.tabControl_SelectedIndexChanged );
			// 
			// закладка_ВременныеЗоны
			// 
			this.закладка_ВременныеЗоны.Controls.Add( this.временнаяЗонаControl );
			this.закладка_ВременныеЗоны.ImageIndex = 1;
			this.закладка_ВременныеЗоны.Location = new System.Drawing.Point( 4, 23 );
			this.закладка_ВременныеЗоны.Name = "закладка_ВременныеЗоны";
			this.закладка_ВременныеЗоны.Size = new System.Drawing.Size( 858, 357 );
			this.закладка_ВременныеЗоны.TabIndex = 9;
			this.закладка_ВременныеЗоны.Text = "Временные зоны";
			// 
			// временнаяЗонаControl
			// 
			this.временнаяЗонаControl.BackColor = System.Drawing.SystemColors.Control;
			this.временнаяЗонаControl.Location = new System.Drawing.Point( 8, 8 );
			this.временнаяЗонаControl.Name = "временнаяЗонаControl";
			this.временнаяЗонаControl.Size = new System.Drawing.Size( 272, 344 );
			this.временнаяЗонаControl.TabIndex = 0;
			// 
			// закладка_ТревожныйВид
			// 
			this.закладка_ТревожныйВид.Controls.Add( this.listView_ТревожногоВида );
			this.закладка_ТревожныйВид.ImageIndex = 9;
			this.закладка_ТревожныйВид.Location = new System.Drawing.Point( 4, 23 );
			this.закладка_ТревожныйВид.Name = "закладка_ТревожныйВид";
			this.закладка_ТревожныйВид.Size = new System.Drawing.Size( 858, 357 );
			this.закладка_ТревожныйВид.TabIndex = 7;
			this.закладка_ТревожныйВид.Text = "Тревожный вид";
			this.закладка_ТревожныйВид.Visible = false;
			// 
			// listView_ТревожногоВида
			// 
			this.listView_ТревожногоВида.AllowColumnReorder = true;
			this.listView_ТревожногоВида.Columns.AddRange( new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_камерыИсточник,
            this.columnHeaderEx_камерыПараметр,
            this.columnHeaderEx_ТрВид_AnalitycsType,
            this.columnHeaderEx_ТрВид_AnalitycsLevel,
            this.columnHeaderEx_трКамера,
            this.columnHeaderEx_трУдержание,
            this.columnHeaderEx_трПриоритет,
            this.columnHeaderEx_ТрВид_ВременныеЗоны} );
			this.listView_ТревожногоВида.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_ТревожногоВида.FullRowSelect = true;
			this.listView_ТревожногоВида.GridLines = true;
			this.listView_ТревожногоВида.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView_ТревожногоВида.HideSelection = false;
			this.listView_ТревожногоВида.Location = new System.Drawing.Point( 0, 0 );
			this.listView_ТревожногоВида.Name = "listView_ТревожногоВида";
			this.listView_ТревожногоВида.Size = new System.Drawing.Size( 858, 357 );
			this.listView_ТревожногоВида.TabIndex = 0;
			this.listView_ТревожногоВида.UseCompatibleStateImageBehavior = false;
			this.listView_ТревожногоВида.View = System.Windows.Forms.View.Details;
			this.listView_ТревожногоВида.DragDrop += new System.Windows.Forms.DragEventHandler( this.listView_ТревожногоВида_DragDrop );
			this.listView_ТревожногоВида.DragEnter += new System.Windows.Forms.DragEventHandler( this.listView_DragEnter );
			this.listView_ТревожногоВида.DoubleClick += new System.EventHandler( this.listView_DoubleClick );
			// 
			// columnHeaderEx_камерыИсточник
			// 
			this.columnHeaderEx_камерыИсточник.PropertyName = "МаркерИсточника";
			this.columnHeaderEx_камерыИсточник.Text = "Источник";
			this.columnHeaderEx_камерыИсточник.ToolTipText = "";
			this.columnHeaderEx_камерыИсточник.Width = 180;
			// 
			// columnHeaderEx_камерыПараметр
			// 
			this.columnHeaderEx_камерыПараметр.PropertyName = "АргументыСобытия";
			this.columnHeaderEx_камерыПараметр.Text = "Событие";
			this.columnHeaderEx_камерыПараметр.ToolTipText = "";
			this.columnHeaderEx_камерыПараметр.Width = 143;
			// 
			// columnHeaderEx_ТрВид_AnalitycsType
			// 
			this.columnHeaderEx_ТрВид_AnalitycsType.PropertyName = "АргументыСобытия.AnalyticsType";
			this.columnHeaderEx_ТрВид_AnalitycsType.Text = "Тип события аналитики";
			this.columnHeaderEx_ТрВид_AnalitycsType.ToolTipText = "";
			this.columnHeaderEx_ТрВид_AnalitycsType.Width = 135;
			// 
			// columnHeaderEx_ТрВид_AnalitycsLevel
			// 
			this.columnHeaderEx_ТрВид_AnalitycsLevel.PropertyName = "АргументыСобытия.AnalyticsLevel";
			this.columnHeaderEx_ТрВид_AnalitycsLevel.Text = "Состояние события аналитики";
			this.columnHeaderEx_ТрВид_AnalitycsLevel.ToolTipText = "";
			this.columnHeaderEx_ТрВид_AnalitycsLevel.Width = 172;
			// 
			// columnHeaderEx_трКамера
			// 
			this.columnHeaderEx_трКамера.PropertyName = "ТревожнаяКамера";
			this.columnHeaderEx_трКамера.Text = "Выводимая камера";
			this.columnHeaderEx_трКамера.ToolTipText = "";
			this.columnHeaderEx_трКамера.Width = 180;
			// 
			// columnHeaderEx_трУдержание
			// 
			this.columnHeaderEx_трУдержание.PropertyName = "Удержание";
			this.columnHeaderEx_трУдержание.Text = "Удержание";
			this.columnHeaderEx_трУдержание.ToolTipText = "";
			this.columnHeaderEx_трУдержание.Width = 100;
			// 
			// columnHeaderEx_трПриоритет
			// 
			this.columnHeaderEx_трПриоритет.PropertyName = "Приоритет";
			this.columnHeaderEx_трПриоритет.Text = "Приоритет";
			this.columnHeaderEx_трПриоритет.ToolTipText = "";
			this.columnHeaderEx_трПриоритет.Width = 70;
			// 
			// columnHeaderEx_ТрВид_ВременныеЗоны
			// 
			this.columnHeaderEx_ТрВид_ВременныеЗоны.PropertyName = "МаскаВременныхЗон";
			this.columnHeaderEx_ТрВид_ВременныеЗоны.Text = "Временные зоны";
			this.columnHeaderEx_ТрВид_ВременныеЗоны.ToolTipText = "";
			this.columnHeaderEx_ТрВид_ВременныеЗоны.Width = 200;
			// 
			// закладка_Виды
			// 
			this.закладка_Виды.Controls.Add( this.listView_Виды );
			this.закладка_Виды.ImageIndex = 10;
			this.закладка_Виды.Location = new System.Drawing.Point( 4, 23 );
			this.закладка_Виды.Name = "закладка_Виды";
			this.закладка_Виды.Size = new System.Drawing.Size( 858, 357 );
			this.закладка_Виды.TabIndex = 8;
			this.закладка_Виды.Text = "Виды";
			// 
			// listView_Виды
			// 
			this.listView_Виды.AllowColumnReorder = true;
			this.listView_Виды.Columns.AddRange( new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_Виды_Источник,
            this.columnHeaderEx_Виды_Событие,
            this.columnHeaderEx_Виды_AnalitycsType,
            this.columnHeaderEx_Виды_AnalitycsLevel,
            this.columnHeaderEx_Виды_Вид,
            this.columnHeaderEx_Виды_Удержание,
            this.columnHeaderEx_Виды_Приоритет,
            this.columnHeaderEx_Виды_Разворачивать,
            this.columnHeaderEx_Виды_УходитьИзАрхива,
            this.columnHeaderEx_Виды_ВременныеЗоны} );
			this.listView_Виды.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_Виды.FullRowSelect = true;
			this.listView_Виды.GridLines = true;
			this.listView_Виды.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView_Виды.HideSelection = false;
			this.listView_Виды.Location = new System.Drawing.Point( 0, 0 );
			this.listView_Виды.Name = "listView_Виды";
			this.listView_Виды.Size = new System.Drawing.Size( 858, 357 );
			this.listView_Виды.TabIndex = 0;
			this.listView_Виды.UseCompatibleStateImageBehavior = false;
			this.listView_Виды.View = System.Windows.Forms.View.Details;
			this.listView_Виды.DragDrop += new System.Windows.Forms.DragEventHandler( this.listView_Виды_DragDrop );
			this.listView_Виды.DragEnter += new System.Windows.Forms.DragEventHandler( this.listView_DragEnter );
			this.listView_Виды.DoubleClick += new System.EventHandler( this.listView_DoubleClick );
			// 
			// columnHeaderEx_Виды_Источник
			// 
			this.columnHeaderEx_Виды_Источник.PropertyName = "МаркерИсточника";
			this.columnHeaderEx_Виды_Источник.Text = "Источник";
			this.columnHeaderEx_Виды_Источник.ToolTipText = "";
			this.columnHeaderEx_Виды_Источник.Width = 180;
			// 
			// columnHeaderEx_Виды_Событие
			// 
			this.columnHeaderEx_Виды_Событие.PropertyName = "АргументыСобытия";
			this.columnHeaderEx_Виды_Событие.Text = "Событие";
			this.columnHeaderEx_Виды_Событие.ToolTipText = "";
			this.columnHeaderEx_Виды_Событие.Width = 142;
			// 
			// columnHeaderEx_Виды_AnalitycsType
			// 
			this.columnHeaderEx_Виды_AnalitycsType.PropertyName = "АргументыСобытия.AnalyticsType";
			this.columnHeaderEx_Виды_AnalitycsType.Text = "Тип события аналитики";
			this.columnHeaderEx_Виды_AnalitycsType.ToolTipText = "";
			this.columnHeaderEx_Виды_AnalitycsType.Width = 138;
			// 
			// columnHeaderEx_Виды_AnalitycsLevel
			// 
			this.columnHeaderEx_Виды_AnalitycsLevel.PropertyName = "АргументыСобытия.AnalyticsLevel";
			this.columnHeaderEx_Виды_AnalitycsLevel.Text = "Состояние события аналитики";
			this.columnHeaderEx_Виды_AnalitycsLevel.ToolTipText = "";
			this.columnHeaderEx_Виды_AnalitycsLevel.Width = 170;
			// 
			// columnHeaderEx_Виды_Вид
			// 
			this.columnHeaderEx_Виды_Вид.PropertyName = "ИмяОткрываемогоВида";
			this.columnHeaderEx_Виды_Вид.Text = "Вид";
			this.columnHeaderEx_Виды_Вид.ToolTipText = "";
			this.columnHeaderEx_Виды_Вид.Width = 200;
			// 
			// columnHeaderEx_Виды_Удержание
			// 
			this.columnHeaderEx_Виды_Удержание.PropertyName = "Удержание";
			this.columnHeaderEx_Виды_Удержание.Text = "Удержание";
			this.columnHeaderEx_Виды_Удержание.ToolTipText = "";
			this.columnHeaderEx_Виды_Удержание.Width = 100;
			// 
			// columnHeaderEx_Виды_Приоритет
			// 
			this.columnHeaderEx_Виды_Приоритет.PropertyName = "Приоритет";
			this.columnHeaderEx_Виды_Приоритет.Text = "Приоритет";
			this.columnHeaderEx_Виды_Приоритет.ToolTipText = "";
			this.columnHeaderEx_Виды_Приоритет.Width = 100;
			// 
			// columnHeaderEx_Виды_Разворачивать
			// 
			this.columnHeaderEx_Виды_Разворачивать.PropertyName = "Разворачивать";
			this.columnHeaderEx_Виды_Разворачивать.Text = "Разворачивать";
			this.columnHeaderEx_Виды_Разворачивать.ToolTipText = "Разворачивать окно программы, если оно свёрнуто";
			this.columnHeaderEx_Виды_Разворачивать.Width = 100;
			// 
			// columnHeaderEx_Виды_УходитьИзАрхива
			// 
			this.columnHeaderEx_Виды_УходитьИзАрхива.PropertyName = "УходитьИзАрхива";
			this.columnHeaderEx_Виды_УходитьИзАрхива.Text = "Уходить из архива";
			this.columnHeaderEx_Виды_УходитьИзАрхива.ToolTipText = "Переключаться, даже если открыт архивный вид";
			this.columnHeaderEx_Виды_УходитьИзАрхива.Width = 100;
			// 
			// columnHeaderEx_Виды_ВременныеЗоны
			// 
			this.columnHeaderEx_Виды_ВременныеЗоны.PropertyName = "МаскаВременныхЗон";
			this.columnHeaderEx_Виды_ВременныеЗоны.Text = "Временные зоны";
			this.columnHeaderEx_Виды_ВременныеЗоны.ToolTipText = "";
			this.columnHeaderEx_Виды_ВременныеЗоны.Width = 200;
			// 
			// закладка_ЗвукОповещения
			// 
			this.закладка_ЗвукОповещения.Controls.Add( this.listView_Оповещения );
			this.закладка_ЗвукОповещения.ImageIndex = 11;
			this.закладка_ЗвукОповещения.Location = new System.Drawing.Point( 4, 23 );
			this.закладка_ЗвукОповещения.Name = "закладка_ЗвукОповещения";
			this.закладка_ЗвукОповещения.Size = new System.Drawing.Size( 858, 357 );
			this.закладка_ЗвукОповещения.TabIndex = 10;
			this.закладка_ЗвукОповещения.Text = "Звук. оповещения";
			// 
			// listView_Оповещения
			// 
			this.listView_Оповещения.AllowColumnReorder = true;
			this.listView_Оповещения.Columns.AddRange( new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_Оповещение_Источник,
            this.columnHeaderEx_Оповещение_Событие,
            this.columnHeaderEx_Оповещения_AnalitycsType,
            this.columnHeaderEx_Оповещения_AnalitycsLevel,
            this.columnHeaderEx_Оповещения_ВременнаяЗона,
            this.columnHeaderEx_Оповещения_Звук,
            this.columnHeaderEx_Оповещения_Важность} );
			this.listView_Оповещения.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_Оповещения.FullRowSelect = true;
			this.listView_Оповещения.GridLines = true;
			this.listView_Оповещения.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView_Оповещения.HideSelection = false;
			this.listView_Оповещения.Location = new System.Drawing.Point( 0, 0 );
			this.listView_Оповещения.Name = "listView_Оповещения";
			this.listView_Оповещения.Size = new System.Drawing.Size( 858, 357 );
			this.listView_Оповещения.TabIndex = 0;
			this.listView_Оповещения.UseCompatibleStateImageBehavior = false;
			this.listView_Оповещения.View = System.Windows.Forms.View.Details;
			this.listView_Оповещения.DragDrop += new System.Windows.Forms.DragEventHandler( this.listView_Оповещения_DragDrop );
			this.listView_Оповещения.DragEnter += new System.Windows.Forms.DragEventHandler( this.listView_DragEnter );
			this.listView_Оповещения.DoubleClick += new System.EventHandler( this.listView_DoubleClick );
			// 
			// columnHeaderEx_Оповещение_Источник
			// 
			this.columnHeaderEx_Оповещение_Источник.PropertyName = "МаркерИсточника";
			this.columnHeaderEx_Оповещение_Источник.Text = "Источник";
			this.columnHeaderEx_Оповещение_Источник.ToolTipText = "";
			this.columnHeaderEx_Оповещение_Источник.Width = 180;
			// 
			// columnHeaderEx_Оповещение_Событие
			// 
			this.columnHeaderEx_Оповещение_Событие.PropertyName = "АргументыСобытия";
			this.columnHeaderEx_Оповещение_Событие.Text = "Событие";
			this.columnHeaderEx_Оповещение_Событие.ToolTipText = "";
			this.columnHeaderEx_Оповещение_Событие.Width = 148;
			// 
			// columnHeaderEx_Оповещения_AnalitycsType
			// 
			this.columnHeaderEx_Оповещения_AnalitycsType.PropertyName = "АргументыСобытия.AnalyticsType";
			this.columnHeaderEx_Оповещения_AnalitycsType.Text = "Тип события аналитики";
			this.columnHeaderEx_Оповещения_AnalitycsType.ToolTipText = "";
			this.columnHeaderEx_Оповещения_AnalitycsType.Width = 135;
			// 
			// columnHeaderEx_Оповещения_AnalitycsLevel
			// 
			this.columnHeaderEx_Оповещения_AnalitycsLevel.PropertyName = "АргументыСобытия.AnalyticsLevel";
			this.columnHeaderEx_Оповещения_AnalitycsLevel.Text = "Состояние события аналитики";
			this.columnHeaderEx_Оповещения_AnalitycsLevel.ToolTipText = "";
			this.columnHeaderEx_Оповещения_AnalitycsLevel.Width = 171;
			// 
			// columnHeaderEx_Оповещения_ВременнаяЗона
			// 
			this.columnHeaderEx_Оповещения_ВременнаяЗона.PropertyName = "МаскаВременныхЗон";
			this.columnHeaderEx_Оповещения_ВременнаяЗона.Text = "Временные зоны";
			this.columnHeaderEx_Оповещения_ВременнаяЗона.ToolTipText = "";
			this.columnHeaderEx_Оповещения_ВременнаяЗона.Width = 200;
			// 
			// columnHeaderEx_Оповещения_Звук
			// 
			this.columnHeaderEx_Оповещения_Звук.PropertyName = "Звук";
			this.columnHeaderEx_Оповещения_Звук.Text = "Звуковой сигнал";
			this.columnHeaderEx_Оповещения_Звук.ToolTipText = "";
			this.columnHeaderEx_Оповещения_Звук.Width = 200;
			// 
			// columnHeaderEx_Оповещения_Важность
			// 
			this.columnHeaderEx_Оповещения_Важность.PropertyName = "УровеньТревоги";
			this.columnHeaderEx_Оповещения_Важность.Text = "Важность";
			this.columnHeaderEx_Оповещения_Важность.ToolTipText = "";
			this.columnHeaderEx_Оповещения_Важность.Width = 120;
			// 
			// закладка_EmailSettings
			// 
			this.закладка_EmailSettings.BackColor = System.Drawing.SystemColors.Control;
			this.закладка_EmailSettings.Controls.Add( this.propertyGrid_Email );
			this.закладка_EmailSettings.Controls.Add( this.panel_SendTestEmail );
			this.закладка_EmailSettings.ImageIndex = 12;
			this.закладка_EmailSettings.Location = new System.Drawing.Point( 4, 23 );
			this.закладка_EmailSettings.Name = "закладка_EmailSettings";
			this.закладка_EmailSettings.Size = new System.Drawing.Size( 858, 357 );
			this.закладка_EmailSettings.TabIndex = 12;
			this.закладка_EmailSettings.Text = "E-mail";
			// 
			// propertyGrid_Email
			// 
			this.propertyGrid_Email.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid_Email.HelpForeColor = System.Drawing.Color.DodgerBlue;
			this.propertyGrid_Email.LineColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_Email.Location = new System.Drawing.Point( 0, 0 );
			this.propertyGrid_Email.Name = "propertyGrid_Email";
			this.propertyGrid_Email.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			this.propertyGrid_Email.Size = new System.Drawing.Size( 858, 326 );
			this.propertyGrid_Email.TabIndex = 1;
			this.propertyGrid_Email.ToolbarVisible = false;
			this.propertyGrid_Email.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler( this.propertyGrid_Email_PropertyValueChanged );
			// 
			// panel_SendTestEmail
			// 
			this.panel_SendTestEmail.Controls.Add( this.textBox_TestEmail_To );
			this.panel_SendTestEmail.Controls.Add( this.button_SendTestEmail );
			this.panel_SendTestEmail.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel_SendTestEmail.Location = new System.Drawing.Point( 0, 326 );
			this.panel_SendTestEmail.Name = "panel_SendTestEmail";
			this.panel_SendTestEmail.Size = new System.Drawing.Size( 858, 31 );
			this.panel_SendTestEmail.TabIndex = 3;
			// 
			// textBox_TestEmail_To
			// 
			this.textBox_TestEmail_To.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_TestEmail_To.Location = new System.Drawing.Point( 603, 5 );
			this.textBox_TestEmail_To.Name = "textBox_TestEmail_To";
			this.textBox_TestEmail_To.Size = new System.Drawing.Size( 252, 20 );
			this.textBox_TestEmail_To.TabIndex = 3;
			this.textBox_TestEmail_To.Text = "name@server.com";
			// 
			// button_SendTestEmail
			// 
			this.button_SendTestEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.button_SendTestEmail.Location = new System.Drawing.Point( 3, 3 );
			this.button_SendTestEmail.Name = "button_SendTestEmail";
			this.button_SendTestEmail.Size = new System.Drawing.Size( 594, 23 );
			this.button_SendTestEmail.TabIndex = 2;
			this.button_SendTestEmail.Text = "Послать тестовое сообщение";
			this.button_SendTestEmail.UseVisualStyleBackColor = true;
			this.button_SendTestEmail.Click += new System.EventHandler( this.button_SendTestEmail_Click );
			// 
			// закладка_EmailEvents
			// 
			this.закладка_EmailEvents.Controls.Add( this.listViewEx_EmailEvents );
			this.закладка_EmailEvents.ImageIndex = 12;
			this.закладка_EmailEvents.Location = new System.Drawing.Point( 4, 23 );
			this.закладка_EmailEvents.Name = "закладка_EmailEvents";
			this.закладка_EmailEvents.Size = new System.Drawing.Size( 858, 357 );
			this.закладка_EmailEvents.TabIndex = 11;
			this.закладка_EmailEvents.Text = "E-mail оповещения";
			this.закладка_EmailEvents.UseVisualStyleBackColor = true;
			// 
			// listViewEx_EmailEvents
			// 
			this.listViewEx_EmailEvents.AllowColumnReorder = true;
			this.listViewEx_EmailEvents.Columns.AddRange( new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_email_маркер,
            this.columnHeaderEx_email_args,
            this.columnHeaderEx_email_AnalitycsType,
            this.columnHeaderEx_email_AnalitycsLevel,
            this.columnHeaderEx_email_timeZoneMask,
            this.columnHeaderEx_email_To} );
			this.listViewEx_EmailEvents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewEx_EmailEvents.FullRowSelect = true;
			this.listViewEx_EmailEvents.GridLines = true;
			this.listViewEx_EmailEvents.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewEx_EmailEvents.HideSelection = false;
			this.listViewEx_EmailEvents.Location = new System.Drawing.Point( 0, 0 );
			this.listViewEx_EmailEvents.Name = "listViewEx_EmailEvents";
			this.listViewEx_EmailEvents.Size = new System.Drawing.Size( 858, 357 );
			this.listViewEx_EmailEvents.TabIndex = 1;
			this.listViewEx_EmailEvents.UseCompatibleStateImageBehavior = false;
			this.listViewEx_EmailEvents.View = System.Windows.Forms.View.Details;
			this.listViewEx_EmailEvents.DragDrop += new System.Windows.Forms.DragEventHandler( this.listView_Email_DragDrop );
			this.listViewEx_EmailEvents.DragEnter += new System.Windows.Forms.DragEventHandler( this.listView_DragEnter );
			this.listViewEx_EmailEvents.DoubleClick += new System.EventHandler( this.listView_DoubleClick );
			// 
			// columnHeaderEx_email_маркер
			// 
			this.columnHeaderEx_email_маркер.PropertyName = "МаркерИсточника";
			this.columnHeaderEx_email_маркер.Text = "Источник";
			this.columnHeaderEx_email_маркер.ToolTipText = "";
			this.columnHeaderEx_email_маркер.Width = 180;
			// 
			// columnHeaderEx_email_args
			// 
			this.columnHeaderEx_email_args.PropertyName = "АргументыСобытия";
			this.columnHeaderEx_email_args.Text = "Событие";
			this.columnHeaderEx_email_args.ToolTipText = "";
			this.columnHeaderEx_email_args.Width = 152;
			// 
			// columnHeaderEx_email_AnalitycsType
			// 
			this.columnHeaderEx_email_AnalitycsType.PropertyName = "АргументыСобытия.AnalyticsType";
			this.columnHeaderEx_email_AnalitycsType.Text = "Тип события аналитики";
			this.columnHeaderEx_email_AnalitycsType.ToolTipText = "";
			this.columnHeaderEx_email_AnalitycsType.Width = 135;
			// 
			// columnHeaderEx_email_AnalitycsLevel
			// 
			this.columnHeaderEx_email_AnalitycsLevel.PropertyName = "АргументыСобытия.AnalyticsLevel";
			this.columnHeaderEx_email_AnalitycsLevel.Text = "Состояние события аналитики";
			this.columnHeaderEx_email_AnalitycsLevel.ToolTipText = "";
			this.columnHeaderEx_email_AnalitycsLevel.Width = 171;
			// 
			// columnHeaderEx_email_timeZoneMask
			// 
			this.columnHeaderEx_email_timeZoneMask.PropertyName = "МаскаВременныхЗон";
			this.columnHeaderEx_email_timeZoneMask.Text = "Временные зоны";
			this.columnHeaderEx_email_timeZoneMask.ToolTipText = "";
			this.columnHeaderEx_email_timeZoneMask.Width = 140;
			// 
			// columnHeaderEx_email_To
			// 
			this.columnHeaderEx_email_To.PropertyName = "Адресаты";
			this.columnHeaderEx_email_To.Text = "Адресаты";
			this.columnHeaderEx_email_To.ToolTipText = "";
			this.columnHeaderEx_email_To.Width = 280;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageList.ImageStream" ) ) );
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName( 0, "" );
			this.imageList.Images.SetKeyName( 1, "" );
			this.imageList.Images.SetKeyName( 2, "" );
			this.imageList.Images.SetKeyName( 3, "" );
			this.imageList.Images.SetKeyName( 4, "" );
			this.imageList.Images.SetKeyName( 5, "" );
			this.imageList.Images.SetKeyName( 6, "" );
			this.imageList.Images.SetKeyName( 7, "" );
			this.imageList.Images.SetKeyName( 8, "" );
			this.imageList.Images.SetKeyName( 9, "" );
			this.imageList.Images.SetKeyName( 10, "" );
			this.imageList.Images.SetKeyName( 11, "" );
			this.imageList.Images.SetKeyName( 12, "mail2.ico" );
			// 
			// toolBar
			// 
			this.toolBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.toolBar.AutoSize = false;
			this.toolBar.Buttons.AddRange( new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton_New,
            this.toolBarButton_NewTimer,
            this.toolBarButton_Удалить} );
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point( 2, 32 );
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size( 862, 26 );
			this.toolBar.TabIndex = 7;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler( this.toolBar_ButtonClick );
			// 
			// toolBarButton_New
			// 
			this.toolBarButton_New.Enabled = false;
			this.toolBarButton_New.ImageIndex = 7;
			this.toolBarButton_New.Name = "toolBarButton_New";
			this.toolBarButton_New.ToolTipText = "Новое событие";
			// 
			// toolBarButton_NewTimer
			// 
			this.toolBarButton_NewTimer.Enabled = false;
			this.toolBarButton_NewTimer.ImageIndex = 1;
			this.toolBarButton_NewTimer.Name = "toolBarButton_NewTimer";
			this.toolBarButton_NewTimer.ToolTipText = "Новый таймер";
			// 
			// toolBarButton_Удалить
			// 
			this.toolBarButton_Удалить.Enabled = false;
			this.toolBarButton_Удалить.ImageIndex = 2;
			this.toolBarButton_Удалить.Name = "toolBarButton_Удалить";
			this.toolBarButton_Удалить.ToolTipText = "Удалить событие";
			// 
			// button_Закрыть
			// 
			this.button_Закрыть.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Закрыть.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_Закрыть.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold );
			this.button_Закрыть.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_Закрыть.Location = new System.Drawing.Point( 850, 0 );
			this.button_Закрыть.Name = "button_Закрыть";
			this.button_Закрыть.Size = new System.Drawing.Size( 16, 16 );
			this.button_Закрыть.TabIndex = 3;
			this.button_Закрыть.Text = "X";
			this.button_Закрыть.Click += new System.EventHandler( this.button_Закрыть_Click );
			// 
			// label_Text
			// 
			this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_Text.Location = new System.Drawing.Point( 8, 8 );
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size( 838, 16 );
			this.label_Text.TabIndex = 4;
			this.label_Text.Text = "Локальные события";
			// 
			// СписокЛокСобытийДиалог
			// 
			this.Controls.Add( this.panel_Подложка );
			this.Name = "СписокЛокСобытийДиалог";
			this.Size = new System.Drawing.Size( 870, 448 );
			this.panel_Подложка.ResumeLayout( false );
			this.tabControl.ResumeLayout( false );
			this.закладка_ВременныеЗоны.ResumeLayout( false );
			this.закладка_ТревожныйВид.ResumeLayout( false );
			this.закладка_Виды.ResumeLayout( false );
			this.закладка_ЗвукОповещения.ResumeLayout( false );
			this.закладка_EmailSettings.ResumeLayout( false );
			this.panel_SendTestEmail.ResumeLayout( false );
			this.panel_SendTestEmail.PerformLayout();
			this.закладка_EmailEvents.ResumeLayout( false );
			this.ResumeLayout( false );

		}

		/// <summary>
		/// Raised by any list's item collection while the handlers are attached, which is from the
		/// end of заполнитьСписки until Закрыть.
		/// </summary>
		private void Items_ListChanged( IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs e )
		{
			БылиИзменения = true;
		}
		private void listView_SelectedIndexChanged( object sender, EventArgs e )
		{
			// Buttons are refreshed first, so the Delete button reflects the new selection even if
			// the save handler takes time.
			обновитьКнопки();
			// Changing the selection or the tab saves pending edits right away, so OnSave can fire
			// many times during one session.
			применить();
		}
		/// <summary>
		/// The field is set to Cancel even though the button's designer DialogResult is OK; the
		/// edits still go out through Закрыть.
		/// </summary>
		private void button_Закрыть_Click( object sender, EventArgs e )
		{
			dialogResult = DialogResult.Cancel;
			Закрыть();
		}
		/// <summary>
		/// Dispatches on button identity; a click on any other button does nothing.
		/// </summary>
		private void toolBar_ButtonClick( object sender, ToolBarButtonClickEventArgs e )
		{
			if ( e.Button == toolBarButton_New )
			{
				создатьНовоеСобытие();
				return;
			}
			if ( e.Button == toolBarButton_NewTimer )
			{
				создатьНовыйТаймер();
				return;
			}
			if ( e.Button == toolBarButton_Удалить )
			{
				удалитьТекущееСобытие();
				return;
			}
		}
		private void listView_DoubleClick( object sender, EventArgs e )
		{
			// The row is located through Log.найтиListViewItem; rows whose Tag is missing or is
			// not a LocalEvent are ignored, so double-clicking them does not move the object tree.
			ListViewItem LVI = Log.найтиListViewItem( (ListView)sender );
			if ( LVI == null || LVI.Tag == null )
				return;
			var lokEvent = LVI.Tag as LocalEvent;
			if ( lokEvent != null )
				инспекторОбъектов.ПоказатьЭлементВДереве( lokEvent.МаркерИсточника );

		}
		/// <summary>
		/// Shared by all four lists. The cursor shows Move only when the dragged data carries a
		/// signal source that извлечьИсточникSignal would accept, and None for everything else.
		/// </summary>
		private void listView_DragEnter( object sender, DragEventArgs e )
		{
			e.Effect = DragDropEffects.None;
			if ( извлечьИсточникСигнала( e ) != null )
				e.Effect = DragDropEffects.Move;
		}
		private void listView_ТревожногоВида_DragDrop( object sender, DragEventArgs e )
		{
			// The source may be null when the drop carries an unsupported object; the row is added
			// only when Новое returns a non-null event.
			var событиеТревожногоВида = СобытиеТревожногоВида.Новое( извлечьИсточникСигнала( e ) );
			if ( событиеТревожногоВида != null )
				listView_ТревожногоВида.Items.Add( событиеТревожногоВида );
		}
		private IИсточникСигнала извлечьИсточникСигнала( DragEventArgs e )
		{
			// GetData yields null when the drag holds no DragNDropData, and the explicit cast of
			// null passes, so that case returns null below instead of throwing.
			var dd = (DragNDropData)e.Data.GetData( typeof( DragNDropData ) );
			if ( dd == null )
				return null;
			var источникСигнала = dd.obj as IИсточникСигнала;
			if ( источникСигнала == null )
				return null;
			// Only servers, video inputs, contacts, loops and pins may be dropped as signal
			// sources; anything else gives null, so DragEnter shows no drop effect and the
			// DragDrop handlers get a null source.
			if ( источникСигнала is Сервер || источникСигнала is Видеовход || источникСигнала is Imp.Hardware.Контакт || источникСигнала is Imp.Hardware.Шлейф || источникСигнала is Imp.Hardware.Pin || источникСигнала is IGPIOPin )
				return источникСигнала;
			return null;
		}
		/// <summary>
		/// On the zones and mail-settings tabs no list matches, so all three buttons are disabled.
		/// For example, the views tab with two rows selected enables Delete, New and NewTimer. The
		/// sound tab with nothing selected enables only New.
		/// </summary>
		private void обновитьКнопки()
		{
			ListViewEx.ListViewEx активныйСписок = null;
			if ( tabControl.SelectedTab == закладка_ТревожныйВид )
				активныйСписок = listView_ТревожногоВида;
			if ( tabControl.SelectedTab == закладка_Виды )
				активныйСписок = listView_Виды;
			if ( tabControl.SelectedTab == закладка_ЗвукОповещения )
				активныйСписок = listView_Оповещения;
			if ( tabControl.SelectedTab == закладка_EmailEvents )
				активныйСписок = listViewEx_EmailEvents;
			toolBarButton_Удалить.Enabled = активныйСписок != null && активныйСписок.SelectedItems.Count > 0;
			toolBarButton_New.Enabled = активныйСписок != null;
			// Timers can only be created for alarm-view and view-switch events; the other tabs
			// have no timer type to add.
			toolBarButton_NewTimer.Enabled = активныйСписок == listView_ТревожногоВида || активныйСписок == listView_Виды;
		}
		/// <summary>
		/// Mirrors the two tabs for which обновитьКнопки enables the timer button; on any other tab
		/// it returns without adding a row or marking changes.
		/// </summary>
		private void создатьНовыйТаймер()
		{
			TimerEvent таймер = null;
			ListViewEx.ListViewEx активныйСписок = null;
			if ( tabControl.SelectedTab == закладка_ТревожныйВид )
			{
				таймер = new СобытиеТревожногоВидаПоТаймеру();
				активныйСписок = listView_ТревожногоВида;
			}
			else if ( tabControl.SelectedTab == закладка_Виды )
			{
				таймер = new СобытиеОткрытияВидаПоТаймеру();
				активныйСписок = listView_Виды;
			}
			else return;
			int index = активныйСписок.Items.Add( таймер );
			активныйСписок.SelectedObject = таймер;
			активныйСписок.EnsureVisible( index );
			// Set explicitly as well as through ListChanged, since this method does not depend on
			// the list handlers being attached.
			БылиИзменения = true;
		}
		private void создатьНовоеСобытие()
		{
			// With nothing suitable selected in the object tree, the first connected server is
			// used as the source; if no server is connected either, an error is logged and no row
			// is added.
			IОбъектСОповещением объектСОповещением = инспекторОбъектов.ВыбранныйОбъект as IОбъектСОповещением;
			if ( объектСОповещением == null )
				foreach ( Сервер сервер in диспетчерСерверов.Подключённые.OfType<Сервер>() )
				{
					объектСОповещением = сервер;
					break;
				}
			if ( объектСОповещением == null )
			{
				string текст = "Нет объектов для создания локального события.";
				logSystem.log_добавитьСобытие( new vi.Событие( текст, vi.ТипСобытияEnum.Error ) );
				return;
			}
			LocalEvent событие = null;
			ListViewEx.ListViewEx активныйСписок = null;
			if ( tabControl.SelectedTab == закладка_ТревожныйВид )
			{
				событие = СобытиеТревожногоВида.Новое( объектСОповещением );
				активныйСписок = listView_ТревожногоВида;
			}
			else if ( tabControl.SelectedTab == закладка_Виды )
			{
				событие = СобытиеОткрытияВида.Новое( объектСОповещением );
				активныйСписок = listView_Виды;
			}
			else if ( tabControl.SelectedTab == закладка_ЗвукОповещения )
			{
				событие = СобытиеТревогиСоЗвуком.Новое( объектСОповещением );
				активныйСписок = listView_Оповещения;
			}
			else if ( tabControl.SelectedTab == закладка_EmailEvents )
			{
				// The new e-mail event takes its recipients from the last row with a non-blank
				// Адресаты, so the operator does not retype them for each event. Only rows of type
				// СобытиеТревогиEmail are considered; rows of any other type are skipped.
				var событиеEmail = listViewEx_EmailEvents.Items.OfType<СобытиеТревогиEmail>().LastOrDefault( item => !String.IsNullOrWhiteSpace( item.Адресаты ) );
				событие = СобытиеТревогиEmail.Новое( объектСОповещением, событиеEmail != null ? ( (СобытиеТревогиEmail)событиеEmail ).Адресаты : String.Empty );
				активныйСписок = listViewEx_EmailEvents;
			}
			else return;
			if ( событие != null )
			{
				// Add returns the new row's index, which EnsureVisible uses to scroll it into
				// view; SelectedObject selects that same row.
				int index = активныйСписок.Items.Add( событие );
				активныйСписок.SelectedObject = событие;
				активныйСписок.EnsureVisible( index );
			}
			// Set even when Новое returned null and no row was added, so the next применить still
			// raises OnSave with the unchanged lists.
			БылиИзменения = true;
		}
		private void удалитьТекущееСобытие()
		{
			ListViewEx.ListViewEx активныйСписок = null;
			if ( tabControl.SelectedTab == закладка_ТревожныйВид )
				активныйСписок = listView_ТревожногоВида;
			else if ( tabControl.SelectedTab == закладка_Виды )
				активныйСписок = listView_Виды;
			else if ( tabControl.SelectedTab == закладка_ЗвукОповещения )
				активныйСписок = listView_Оповещения;
			else if ( tabControl.SelectedTab == закладка_EmailEvents )
				активныйСписок = listViewEx_EmailEvents;
			else return;
			// Any open cell editor is closed first, without committing, so it does not write into
			// a row that is about to be removed.
			активныйСписок.EndEditing( false );
			// Removing the first selected index each time stays correct because the remaining
			// selected indices shift down after each removal.
			while ( активныйСписок.SelectedIndices.Count > 0 )
			{
				// For example, with rows 1 and 3 selected, row 1 is removed first, the old row 3
				// becomes index 2 and is still selected, and it is removed on the second pass.
				int ind = активныйСписок.SelectedIndices[ 0 ];
				активныйСписок.Items.RemoveAt( ind );
			}

			БылиИзменения = true;

			// An emptied list is redrawn by hand, presumably so no stale grid rows stay on screen.
			if ( активныйСписок.Items.Count == 0 )
				активныйСписок.Refresh();
		}
		/// <summary>
		/// Public entry point for loading state. The collections and smtpServerSettings must be
		/// non-null, since they are enumerated and cloned without checks. Everything already in the
		/// lists is discarded first.
		/// </summary>
		public void заполнитьСписки( ВременныеЗоныCollection временныеЗоны, ICollection списокЛокСобытий, ICollection списокТаймеров, EmailSettings smtpServerSettings )
		{
			foreach ( ListViewEx.ListViewEx список in списокСписков )
				список.Items.Clear();
			// Each event is routed to the list of its type and cloned so edits stay local until
			// saved. An event of any other type is dropped silently and will be missing from the
			// next save, because применить rebuilds the full lists from the visible rows only.
			foreach ( LocalEvent ev in списокЛокСобытий )
			{
				if ( ev is СобытиеТревожногоВида )
					listView_ТревожногоВида.Items.Add( ev.Clone() );
				else if ( ev is СобытиеОткрытияВида )
					listView_Виды.Items.Add( ev.Clone() );
				else if ( ev is СобытиеТревогиСоЗвуком )
					listView_Оповещения.Items.Add( ev.Clone() );
				else if ( ev is СобытиеТревогиEmail )
					listViewEx_EmailEvents.Items.Add( ev.Clone() );
			}
			// Timers are routed the same way, so sound and e-mail timers loaded here appear in
			// their lists. This dialog cannot create such timers, because обновитьКнопки enables
			// the timer button only on the alarm-view and views tabs.
			foreach ( TimerEvent ev in списокТаймеров )
			{
				if ( ev is СобытиеТревожногоВидаПоТаймеру )
					listView_ТревожногоВида.Items.Add( ev.Clone() );
				else if ( ev is СобытиеОткрытияВидаПоТаймеру )
					listView_Виды.Items.Add( ev.Clone() );
				else if ( ev is СобытиеТревогиСоЗвукомПоТаймеру )
					listView_Оповещения.Items.Add( ev.Clone() );
				else if ( ev is СобытиеТревогиEmailПоТаймеру )
					listViewEx_EmailEvents.Items.Add( ev.Clone() );
			}
			// ListChanged is subscribed only after the lists are refilled, so the Clear and Add
			// calls above do not mark the dialog as changed. Закрыть removes these handlers;
			// calling this method twice without closing would attach them twice.
			foreach ( ListViewEx.ListViewEx список in списокСписков )
				список.Items.ListChanged += new ListViewEx.ListViewExItemCollectionChangedHandler( Items_ListChanged );
			// Assigned before the flag reset below, so any ЗоныИзменены the control raises for
			// this assignment does not count as an edit.
			временнаяЗонаControl.Зоны = временныеЗоны;
			// The grid edits a clone, so the caller's settings object stays untouched until OnSave
			// hands back the edited copy.
			this.propertyGrid_Email.SelectedObject = smtpServerSettings.Clone();
			// Filling the controls counts as the saved state; only later edits, zone changes or
			// mail setting changes make применить raise OnSave.
			БылиИзменения = false;
		}
		/// <summary>
		/// Does nothing when the flag is clear, so the frequent calls from selection and tab
		/// changes cost nothing until something has changed.
		/// </summary>
		private void применить()
		{
			if ( !БылиИзменения )
				return;
			// Every row is cloned again on the way out, so the collections passed to OnSave never
			// share objects with the rows still being edited in the lists; later edits reach the
			// receiver only through the next save.
			var списокСобытий = new ArrayList();
			var списокТаймеров = new ArrayList();
			// Events and timers from all four lists go into the same two collections; the tab an
			// item sat on is not passed along, so the receiver tells them apart by type.
			foreach ( ListViewEx.ListViewEx список in списокСписков )
				foreach ( object obj in список.Items )
				{
					var события = obj as LocalEvent;
					if ( события != null )
						списокСобытий.Add( события.Clone() );
					// Each row is tested against both types independently, so the event and timer
					// collections are built in one pass over every list.
					var таймер = obj as TimerEvent;
					if ( таймер != null )
						списокТаймеров.Add( таймер.Clone() );
				}
				

			// The flag is cleared before OnSave is raised, so a handler that calls back into the
			// dialog (tab switch, selection change, close) finds nothing pending and does not
			// raise a second save for the same edits.
			БылиИзменения = false;
			// If no handler is subscribed, the edits are dropped: the flag has already been
			// cleared and nothing resends them.
			if ( OnSave != null )
				OnSave( this, временнаяЗонаControl.Зоны, списокСобытий, списокТаймеров, (EmailSettings)propertyGrid_Email.SelectedObject );
		}
		private void listView_Виды_DragDrop( object sender, DragEventArgs e )
		{
			// Same pattern as the alarm-view drop: a null source or a null result from Новое adds
			// no row.
			var событие = СобытиеОткрытияВида.Новое( извлечьИсточникСигнала( e ) );
			if ( событие != null )
				listView_Виды.Items.Add( событие );
		}
		
		private void tabControl_SelectedIndexChanged( object sender, EventArgs e )
		{
			// The buttons follow the newly selected tab, and pending edits from the tab just left
			// are saved before the layout pass below.
			обновитьКнопки();
			применить();
			( (Control)sender ).SuspendLayout();
			( (Control)sender ).ResumeLayout( true );
		}

		private void listView_Оповещения_DragDrop( object sender, DragEventArgs e )
		{
			// An unsupported dragged object gives a null source; the null check decides whether a
			// row appears.
			var событиеТревоги = СобытиеТревогиСоЗвуком.Новое( извлечьИсточникСигнала( e ) );
			if ( событиеТревоги != null )
				listView_Оповещения.Items.Add( событиеТревоги );
		}

		private void listView_Email_DragDrop( object sender, DragEventArgs e )
		{
			// Same recipient carry-over as in создатьНовоеСобытие, with the same handling of
			// the row types in this list.
			var событиеEmail = listViewEx_EmailEvents.Items.OfType<СобытиеТревогиEmail>().LastOrDefault( item => !String.IsNullOrWhiteSpace( item.Адресаты ) );
			var событиеТревоги = СобытиеТревогиEmail.Новое( извлечьИсточникСигнала( e ), событиеEmail != null ? ( (СобытиеТревогиEmail)событиеEmail ).Адресаты : String.Empty );
			if ( событиеТревоги != null )
				listViewEx_EmailEvents.Items.Add( событиеТревоги );
		}

		private void временнаяЗонаControl_ЗоныИзменены( object sender, EventArgs args )
		{
			// Zone edits travel in the same OnSave as the events, so they only need to mark the
			// dialog dirty.
			БылиИзменения = true;
		}

		private void propertyGrid_Email_PropertyValueChanged( object s, PropertyValueChangedEventArgs e )
		{
			// Grid edits change the cloned settings object in place; this flag makes the next
			// применить pass that object on.
			БылиИзменения = true;
		}

		private void button_SendTestEmail_Click( object sender, EventArgs e )
		{
			// The recipient is whatever text is in the box, with no check; the sending and any
			// error reporting are left to EmailSystem.SendMessage and the log system passed to it.
			EmailSystem.SendMessage( (EmailSettings)propertyGrid_Email.SelectedObject, textBox_TestEmail_To.Text, "Тестовое сообщение для проверки настроек отправки почты", this.logSystem );
			// The test message uses the settings currently shown in the grid; they are then saved
			// as well.
			применить();
		}
	}
}
