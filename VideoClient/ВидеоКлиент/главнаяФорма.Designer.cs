using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
	public abstract partial class главнаяФорма : System.Windows.Forms.UserControl, vi.ILogSystem, ILoginManager, ВидеоКлиент.Imp.OnImageListener, ВидеоКлиент.Imp.IУправление, ВидеоКлиент.Imp.События.IТревожныйВидService, CommonControls.Dialogs.IДиалогManager, CommonControls.Dialogs.IMessageBoxManager, IViewManager, IHotKeysManager, ICursorManager
	{

		#region Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(главнаяФорма));
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem_Проект = new System.Windows.Forms.MenuItem();
			this.menuItem_СвойстваПроекта = new System.Windows.Forms.MenuItem();
			this.menuItem_ЛокСобытия = new System.Windows.Forms.MenuItem();
			this.menuItem_ЛокПолитикаБезопасности = new System.Windows.Forms.MenuItem();
			this.menuItem_НастройкаПолитикиБезопасности = new System.Windows.Forms.MenuItem();
			this.menuItem_СменаПароляПолитикиБезопасности = new System.Windows.Forms.MenuItem();
			this.menuItem_Сохранить = new System.Windows.Forms.MenuItem();
			this.menuItem_СохранитьКак = new System.Windows.Forms.MenuItem();
			this.menuItem_РазделительВПроекте = new System.Windows.Forms.MenuItem();
			this.menuItem_Autologin = new System.Windows.Forms.MenuItem();
			this.menuItem_Login = new System.Windows.Forms.MenuItem();
			this.menuItem_Выход = new System.Windows.Forms.MenuItem();
			this.menuItem_Вид = new System.Windows.Forms.MenuItem();
			this.menuItem_ВидНовый = new System.Windows.Forms.MenuItem();
			this.menuItem_ВидРедактировать = new System.Windows.Forms.MenuItem();
			this.menuItem_ВидУдалить = new System.Windows.Forms.MenuItem();
			this.menuItem_ВидКопировать = new System.Windows.Forms.MenuItem();
			this.menuItem_РазделительВВиде = new System.Windows.Forms.MenuItem();
			this.menuItem_Вид_Очистить = new System.Windows.Forms.MenuItem();
			this.menuItem_Помощь = new System.Windows.Forms.MenuItem();
			this.menuItem_Справка = new System.Windows.Forms.MenuItem();
			this.menuItem_РазделительВПомощи = new System.Windows.Forms.MenuItem();
			this.menuItem_About = new System.Windows.Forms.MenuItem();
			this.imageList_дляТулБараКомманд = new System.Windows.Forms.ImageList(this.components);
			this.imageList_ДляВидов = new System.Windows.Forms.ImageList(this.components);
			this.contextMenu_ИнспектораОбъектов = new System.Windows.Forms.ContextMenu();
			this.разделительРабочегоПространства = new System.Windows.Forms.Splitter();
			this.panel_менюИТулбаров = new System.Windows.Forms.Panel();
			this.panel_тулбоксов = new System.Windows.Forms.Panel();
			this.panel_Видов = new System.Windows.Forms.Panel();
			this.тулБарВидов = new MyMenu.ScrollableToolBox();
			this.panel_Тулбара = new System.Windows.Forms.Panel();
			this.тулбар = new System.Windows.Forms.ToolBar();
			this.toolBarButton_разделитель1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Map = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_ViewsTree = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Панель = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Log = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Снимок = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Print = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Запись = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_TrueSize = new System.Windows.Forms.ToolBarButton();
			this.separator = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Sound = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_separator2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_PlayBack = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Play = new System.Windows.Forms.ToolBarButton();
			this.myMenu2 = new MyMenu.MyMenu();
			this.contextMenu_Виды = new System.Windows.Forms.ContextMenu();
			this.separator1 = new System.Windows.Forms.ToolBarButton();
			this.разделительРеальныхИАрхивныхВидов = new System.Windows.Forms.ToolBarButton();
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя = new System.Windows.Forms.Panel();
			this.инспекторОбъектов = new ВидеоКлиент.ИнспекторОбъектов();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panel_Плеера = new System.Windows.Forms.Panel();
			this.панельПроигрывателя = new ВидеоКлиент.ПанельПроигрывателя();
			this.ползунок = new ВидеоКлиент.utils.Ползунок();
			this.panel_X = new System.Windows.Forms.Panel();
			this.button_KeepRatio = new System.Windows.Forms.CheckBox();
			this.button_X = new System.Windows.Forms.Button();
			this.panel_КнопокВИнспекторе = new System.Windows.Forms.Panel();
			this.inspectorToolbar = new ВидеоКлиент.UI.CommandsToolbar();
			this.разделительНижний = new System.Windows.Forms.Splitter();
			this.panel_ДиалогаИИнспектора = new System.Windows.Forms.Panel();
			this.log = new ВидеоКлиент.utils.Log();
			this.panel_менюИТулбаров.SuspendLayout();
			this.panel_тулбоксов.SuspendLayout();
			this.panel_Видов.SuspendLayout();
			this.panel_Тулбара.SuspendLayout();
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.SuspendLayout();
			this.panel_Плеера.SuspendLayout();
			this.panel_X.SuspendLayout();
			this.panel_КнопокВИнспекторе.SuspendLayout();
			this.panel_ДиалогаИИнспектора.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Проект,
            this.menuItem_Вид,
            this.menuItem_Помощь});
			// 
			// menuItem_Проект
			// 
			this.menuItem_Проект.Index = 0;
			this.menuItem_Проект.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_СвойстваПроекта,
            this.menuItem_ЛокСобытия,
            this.menuItem_ЛокПолитикаБезопасности,
            this.menuItem_Сохранить,
            this.menuItem_СохранитьКак,
            this.menuItem_РазделительВПроекте,
            this.menuItem_Autologin,
            this.menuItem_Login,
            this.menuItem_Выход});
			this.menuItem_Проект.Text = "Проект";
			// 
			// menuItem_СвойстваПроекта
			// 
			this.menuItem_СвойстваПроекта.Index = 0;
			this.menuItem_СвойстваПроекта.Text = "Предустановки";
			this.menuItem_СвойстваПроекта.Click += new System.EventHandler(this.menuItem_СвойстваПроекта_Click);
			// 
			// menuItem_ЛокСобытия
			// 
			this.menuItem_ЛокСобытия.Index = 1;
			this.menuItem_ЛокСобытия.Text = "Локальные события";
			this.menuItem_ЛокСобытия.Click += new System.EventHandler(this.menuItem_ЛокСобытия_Click);
			// 
			// menuItem_ЛокПолитикаБезопасности
			// 
			this.menuItem_ЛокПолитикаБезопасности.Index = 2;
			this.menuItem_ЛокПолитикаБезопасности.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_НастройкаПолитикиБезопасности,
            this.menuItem_СменаПароляПолитикиБезопасности});
			this.menuItem_ЛокПолитикаБезопасности.Text = "Локальная политика безопасности";
			// 
			// menuItem_НастройкаПолитикиБезопасности
			// 
			this.menuItem_НастройкаПолитикиБезопасности.Index = 0;
			this.menuItem_НастройкаПолитикиБезопасности.Text = "Настройка";
			this.menuItem_НастройкаПолитикиБезопасности.Click += new System.EventHandler(this.menuItem_НастройкаПолитикиБезопасности_Click);
			// 
			// menuItem_СменаПароляПолитикиБезопасности
			// 
			this.menuItem_СменаПароляПолитикиБезопасности.Index = 1;
			this.menuItem_СменаПароляПолитикиБезопасности.Text = "Изменить пароль";
			this.menuItem_СменаПароляПолитикиБезопасности.Click += new System.EventHandler(this.menuItem_СменаПароляПолитикиБезопасности_Click);
			// 
			// menuItem_Сохранить
			// 
			this.menuItem_Сохранить.Index = 3;
			this.menuItem_Сохранить.Text = "Сохранить";
			this.menuItem_Сохранить.Click += new System.EventHandler(this.Сохранить_Click);
			// 
			// menuItem_СохранитьКак
			// 
			this.menuItem_СохранитьКак.Index = 4;
			this.menuItem_СохранитьКак.Text = "Сохранить для...";
			this.menuItem_СохранитьКак.Click += new System.EventHandler(this.menuItem_СохранитьКак_Click);
			// 
			// menuItem_РазделительВПроекте
			// 
			this.menuItem_РазделительВПроекте.Index = 5;
			this.menuItem_РазделительВПроекте.Text = "-";
			// 
			// menuItem_Autologin
			// 
			this.menuItem_Autologin.Index = 6;
			this.menuItem_Autologin.Text = "Входить автоматически";
			// 
			// menuItem_Login
			// 
			this.menuItem_Login.Index = 7;
			this.menuItem_Login.Text = "Войти под другим именем";
			this.menuItem_Login.Click += new System.EventHandler(this.menuItem_Login_Click);
			// 
			// menuItem_Выход
			// 
			this.menuItem_Выход.Index = 8;
			this.menuItem_Выход.Text = "Выход";
			this.menuItem_Выход.Click += new System.EventHandler(this.menuItem_Выход_Click);
			// 
			// menuItem_Вид
			// 
			this.menuItem_Вид.Index = 1;
			this.menuItem_Вид.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_ВидНовый,
            this.menuItem_ВидРедактировать,
            this.menuItem_ВидУдалить,
            this.menuItem_ВидКопировать,
            this.menuItem_РазделительВВиде,
            this.menuItem_Вид_Очистить});
			this.menuItem_Вид.Text = "Вид";
			// 
			// menuItem_ВидНовый
			// 
			this.menuItem_ВидНовый.Index = 0;
			this.menuItem_ВидНовый.Text = "Создать";
			this.menuItem_ВидНовый.Click += new System.EventHandler(this.menuItem_НовыйВид_Click);
			// 
			// menuItem_ВидРедактировать
			// 
			this.menuItem_ВидРедактировать.Enabled = false;
			this.menuItem_ВидРедактировать.Index = 1;
			this.menuItem_ВидРедактировать.Text = "Редактировать";
			this.menuItem_ВидРедактировать.Click += new System.EventHandler(this.menuItem_ВидРедактировать_Click);
			// 
			// menuItem_ВидУдалить
			// 
			this.menuItem_ВидУдалить.Enabled = false;
			this.menuItem_ВидУдалить.Index = 2;
			this.menuItem_ВидУдалить.Text = "Удалить";
			this.menuItem_ВидУдалить.Click += new System.EventHandler(this.menuItem_ВидУдалить_Click);
			// 
			// menuItem_ВидКопировать
			// 
			this.menuItem_ВидКопировать.Enabled = false;
			this.menuItem_ВидКопировать.Index = 3;
			this.menuItem_ВидКопировать.Text = "Копировать";
			this.menuItem_ВидКопировать.Click += new System.EventHandler(this.menuItem_ВидКопировать_Click);
			// 
			// menuItem_РазделительВВиде
			// 
			this.menuItem_РазделительВВиде.Index = 4;
			this.menuItem_РазделительВВиде.Text = "-";
			this.menuItem_РазделительВВиде.Visible = false;
			// 
			// menuItem_Вид_Очистить
			// 
			this.menuItem_Вид_Очистить.Enabled = false;
			this.menuItem_Вид_Очистить.Index = 5;
			this.menuItem_Вид_Очистить.Text = "Очистить";
			this.menuItem_Вид_Очистить.Click += new System.EventHandler(this.menuItem_Вид_Очистить_Click);
			// 
			// menuItem_Помощь
			// 
			this.menuItem_Помощь.Index = 2;
			this.menuItem_Помощь.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Справка,
            this.menuItem_РазделительВПомощи,
            this.menuItem_About});
			this.menuItem_Помощь.Text = "Помощь";
			// 
			// menuItem_Справка
			// 
			this.menuItem_Справка.Index = 0;
			this.menuItem_Справка.Text = "Вызов справки";
			this.menuItem_Справка.Click += new System.EventHandler(this.menuItem_Помощь_Click);
			// 
			// menuItem_РазделительВПомощи
			// 
			this.menuItem_РазделительВПомощи.Index = 1;
			this.menuItem_РазделительВПомощи.Text = "-";
			// 
			// menuItem_About
			// 
			this.menuItem_About.Index = 2;
			this.menuItem_About.Text = "О программе";
			this.menuItem_About.Click += new System.EventHandler(this.menuItem_About_Click);
			// 
			// imageList_дляТулБараКомманд
			// 
			this.imageList_дляТулБараКомманд.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_дляТулБараКомманд.ImageStream")));
			this.imageList_дляТулБараКомманд.TransparentColor = System.Drawing.Color.Empty;
			this.imageList_дляТулБараКомманд.Images.SetKeyName(0, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(1, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(2, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(3, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(4, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(5, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(6, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(7, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(8, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(9, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(10, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(иконкаЗвука, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(иконкаЗвукаВыкл, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(13, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(14, "");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(15, "trueSize.ico");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(16, "34green.png");
			this.imageList_дляТулБараКомманд.Images.SetKeyName(17, "plan.ico");
			// 
			// imageList_ДляВидов
			// 
			this.imageList_ДляВидов.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_ДляВидов.ImageStream")));
			this.imageList_ДляВидов.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList_ДляВидов.Images.SetKeyName(0, "");
			this.imageList_ДляВидов.Images.SetKeyName(1, "");
			this.imageList_ДляВидов.Images.SetKeyName(2, "");
			this.imageList_ДляВидов.Images.SetKeyName(3, "");
			this.imageList_ДляВидов.Images.SetKeyName(4, "");
			this.imageList_ДляВидов.Images.SetKeyName(5, "");
			this.imageList_ДляВидов.Images.SetKeyName(6, "");
			this.imageList_ДляВидов.Images.SetKeyName(7, "");
			this.imageList_ДляВидов.Images.SetKeyName(8, "");
			this.imageList_ДляВидов.Images.SetKeyName(9, "");
			this.imageList_ДляВидов.Images.SetKeyName(10, "");
			this.imageList_ДляВидов.Images.SetKeyName(иконкаЗвука, "");
			this.imageList_ДляВидов.Images.SetKeyName(иконкаЗвукаВыкл, "");
			this.imageList_ДляВидов.Images.SetKeyName(13, "");
			this.imageList_ДляВидов.Images.SetKeyName(14, "");
			this.imageList_ДляВидов.Images.SetKeyName(15, "");
			this.imageList_ДляВидов.Images.SetKeyName(16, "");
			this.imageList_ДляВидов.Images.SetKeyName(17, "");
			this.imageList_ДляВидов.Images.SetKeyName(индексИконкиСтартТаймера, "");
			this.imageList_ДляВидов.Images.SetKeyName(19, "");
			// 
			// разделительРабочегоПространства
			// 
			this.разделительРабочегоПространства.BackColor = System.Drawing.SystemColors.Control;
			this.разделительРабочегоПространства.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.разделительРабочегоПространства.Dock = System.Windows.Forms.DockStyle.Right;
			this.разделительРабочегоПространства.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.разделительРабочегоПространства.Location = new System.Drawing.Point(1073, 0);
			this.разделительРабочегоПространства.Name = "разделительРабочегоПространства";
			this.разделительРабочегоПространства.Size = new System.Drawing.Size(3, 760);
			this.разделительРабочегоПространства.TabIndex = 3;
			this.разделительРабочегоПространства.TabStop = false;
			this.разделительРабочегоПространства.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.разделительРабочегоПространства_SplitterMoved);
			// 
			// panel_менюИТулбаров
			// 
			this.panel_менюИТулбаров.BackColor = System.Drawing.SystemColors.Control;
			this.panel_менюИТулбаров.Controls.Add(this.panel_тулбоксов);
			this.panel_менюИТулбаров.Controls.Add(this.myMenu2);
			this.panel_менюИТулбаров.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_менюИТулбаров.Location = new System.Drawing.Point(0, 0);
			this.panel_менюИТулбаров.Name = "panel_менюИТулбаров";
			this.panel_менюИТулбаров.Size = new System.Drawing.Size(1073, 25);
			this.panel_менюИТулбаров.TabIndex = 4;
			// 
			// panel_тулбоксов
			// 
			this.panel_тулбоксов.Controls.Add(this.panel_Видов);
			this.panel_тулбоксов.Controls.Add(this.panel_Тулбара);
			this.panel_тулбоксов.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_тулбоксов.Location = new System.Drawing.Point(144, 0);
			this.panel_тулбоксов.Name = "panel_тулбоксов";
			this.panel_тулбоксов.Size = new System.Drawing.Size(929, 25);
			this.panel_тулбоксов.TabIndex = 1;
			// 
			// panel_Видов
			// 
			this.panel_Видов.Controls.Add(this.тулБарВидов);
			this.panel_Видов.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Видов.Location = new System.Drawing.Point(283, 0);
			this.panel_Видов.Name = "panel_Видов";
			this.panel_Видов.Size = new System.Drawing.Size(646, 25);
			this.panel_Видов.TabIndex = 1;
			// 
			// тулБарВидов
			// 
			this.тулБарВидов.ButtonAll_Visible = true;
			this.тулБарВидов.Dock = System.Windows.Forms.DockStyle.Fill;
			this.тулБарВидов.DragNDropEnabled = true;
			this.тулБарВидов.Location = new System.Drawing.Point(0, 0);
			this.тулБарВидов.Name = "тулБарВидов";
			this.тулБарВидов.Size = new System.Drawing.Size(646, 25);
			this.тулБарВидов.TabIndex = 0;
			this.тулБарВидов.DragDrop += new System.Windows.Forms.DragEventHandler(this.тулБарВидов_DragDrop);
			this.тулБарВидов.DragEnter += new System.Windows.Forms.DragEventHandler(this.тулБарВидов_DragEnter);
			// 
			// panel_Тулбара
			// 
			this.panel_Тулбара.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Тулбара.Controls.Add(this.тулбар);
			this.panel_Тулбара.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel_Тулбара.Location = new System.Drawing.Point(0, 0);
			this.panel_Тулбара.Name = "panel_Тулбара";
			this.panel_Тулбара.Size = new System.Drawing.Size(283, 25);
			this.panel_Тулбара.TabIndex = 0;
			// 
			// тулбар
			// 
			this.тулбар.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton_разделитель1,
            this.toolBarButton_Map,
            this.toolBarButton_ViewsTree,
            this.toolBarButton_Панель,
            this.toolBarButton_Log,
            this.toolBarButton_Снимок,
            this.toolBarButton_Print,
            this.toolBarButton_Запись,
            this.toolBarButton_TrueSize,
            this.separator,
            this.toolBarButton_Sound,
            this.toolBarButton_separator2,
            this.toolBarButton_PlayBack,
            this.toolBarButton_Play});
			this.тулбар.ButtonSize = new System.Drawing.Size(23, 22);
			this.тулбар.Divider = false;
			this.тулбар.Dock = System.Windows.Forms.DockStyle.Fill;
			this.тулбар.DropDownArrows = true;
			this.тулбар.ImageList = this.imageList_дляТулБараКомманд;
			this.тулбар.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.тулбар.Location = new System.Drawing.Point(0, 0);
			this.тулбар.Name = "тулбар";
			this.тулбар.ShowToolTips = true;
			this.тулбар.Size = new System.Drawing.Size(283, 26);
			this.тулбар.TabIndex = 0;
			this.тулбар.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButton_разделитель1
			// 
			this.toolBarButton_разделитель1.Name = "toolBarButton_разделитель1";
			this.toolBarButton_разделитель1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Map
			// 
			this.toolBarButton_Map.ImageIndex = 17;
			this.toolBarButton_Map.Name = "toolBarButton_Map";
			// 
			// toolBarButton_ViewsTree
			// 
			this.toolBarButton_ViewsTree.ImageIndex = 16;
			this.toolBarButton_ViewsTree.Name = "toolBarButton_ViewsTree";
			this.toolBarButton_ViewsTree.ToolTipText = "Показать/Скрыть панель видов";
			// 
			// toolBarButton_Панель
			// 
			this.toolBarButton_Панель.ImageIndex = 1;
			this.toolBarButton_Панель.Name = "toolBarButton_Панель";
			this.toolBarButton_Панель.ToolTipText = "Показать/Скрыть панель управления";
			// 
			// toolBarButton_Log
			// 
			this.toolBarButton_Log.ImageIndex = 10;
			this.toolBarButton_Log.Name = "toolBarButton_Log";
			this.toolBarButton_Log.ToolTipText = "Окно событий";
			// 
			// toolBarButton_Снимок
			// 
			this.toolBarButton_Снимок.ImageIndex = 2;
			this.toolBarButton_Снимок.Name = "toolBarButton_Снимок";
			this.toolBarButton_Снимок.ToolTipText = "Сделать снимок\nГорячая клавиша: C";
			// 
			// toolBarButton_Print
			// 
			this.toolBarButton_Print.ImageIndex = 14;
			this.toolBarButton_Print.Name = "toolBarButton_Print";
			this.toolBarButton_Print.ToolTipText = "Печать изображения с выбранной ячейки\nГорячая клавиша: P";
			// 
			// toolBarButton_Запись
			// 
			this.toolBarButton_Запись.ImageIndex = 3;
			this.toolBarButton_Запись.Name = "toolBarButton_Запись";
			this.toolBarButton_Запись.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButton_Запись.ToolTipText = "Запись изображения с выбранной ячейки\nГорячая клавиша: R";
			// 
			// toolBarButton_TrueSize
			// 
			this.toolBarButton_TrueSize.ImageIndex = 15;
			this.toolBarButton_TrueSize.Name = "toolBarButton_TrueSize";
			this.toolBarButton_TrueSize.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButton_TrueSize.ToolTipText = "Запретить растягивание изображений\nГорячая клавиша: O";
			// 
			// separator
			// 
			this.separator.Name = "separator";
			this.separator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Sound
			// 
			this.toolBarButton_Sound.Enabled = false;
			this.toolBarButton_Sound.ImageIndex = иконкаЗвука;
			this.toolBarButton_Sound.Name = "toolBarButton_Sound";
			this.toolBarButton_Sound.ToolTipText = "Показать активный аудиоканал";
			// 
			// toolBarButton_separator2
			// 
			this.toolBarButton_separator2.Name = "toolBarButton_separator2";
			this.toolBarButton_separator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_PlayBack
			// 
			this.toolBarButton_PlayBack.Enabled = false;
			this.toolBarButton_PlayBack.ImageIndex = 8;
			this.toolBarButton_PlayBack.Name = "toolBarButton_PlayBack";
			this.toolBarButton_PlayBack.ToolTipText = "Воспроизведение назад";
			// 
			// toolBarButton_Play
			// 
			this.toolBarButton_Play.Enabled = false;
			this.toolBarButton_Play.ImageIndex = 7;
			this.toolBarButton_Play.Name = "toolBarButton_Play";
			this.toolBarButton_Play.ToolTipText = "Воспроизведение";
			// 
			// myMenu2
			// 
			this.myMenu2.Dock = System.Windows.Forms.DockStyle.Left;
			this.myMenu2.Location = new System.Drawing.Point(0, 0);
			this.myMenu2.Name = "myMenu2";
			this.myMenu2.Size = new System.Drawing.Size(144, 25);
			this.myMenu2.TabIndex = 2;
			this.myMenu2.Меню = this.mainMenu;
			this.myMenu2.Хозяин = this;
			// 
			// separator1
			// 
			this.separator1.ImageIndex = 0;
			this.separator1.Name = "separator1";
			this.separator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// разделительРеальныхИАрхивныхВидов
			// 
			this.разделительРеальныхИАрхивныхВидов.Name = "разделительРеальныхИАрхивныхВидов";
			this.разделительРеальныхИАрхивныхВидов.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// panel_ИнспектораОбъектовИПанелиПроигрывателя
			// 
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Controls.Add(this.инспекторОбъектов);
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Controls.Add(this.splitter);
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Controls.Add(this.panel_Плеера);
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Controls.Add(this.panel_X);
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Location = new System.Drawing.Point(0, 0);
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Name = "panel_ИнспектораОбъектовИПанелиПроигрывателя";
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.Size = new System.Drawing.Size(200, 760);
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.TabIndex = 6;
			// 
			// инспекторОбъектов
			// 
			this.инспекторОбъектов.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.инспекторОбъектов.DefaultContextMenu = this.contextMenu_ИнспектораОбъектов;
			this.инспекторОбъектов.Dock = System.Windows.Forms.DockStyle.Fill;
			this.инспекторОбъектов.DragNDropEnabled = true;
			this.инспекторОбъектов.Location = new System.Drawing.Point(0, 26);
			this.инспекторОбъектов.LogSystem = null;
			this.инспекторОбъектов.Name = "инспекторОбъектов";
			this.инспекторОбъектов.Size = new System.Drawing.Size(200, 447);
			this.инспекторОбъектов.TabIndex = 2;
			this.инспекторОбъектов.ВключенАрхивныйВид = false;
			this.инспекторОбъектов.НоваяСтратегияПеретаскивания = false;
			this.инспекторОбъектов.ОтношениеРазмераПанелиСвойств = 0.6666667F;
			this.инспекторОбъектов.ПанельСвойствВидима = true;
			this.инспекторОбъектов.СменаАктивногоЭлементаВПанелиСвойств += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.инспекторОбъектов_СменаАктивногоЭлементаВПанелиСвойств);
			this.инспекторОбъектов._СменаАктивногоЭлементаВПанелиСвойств += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.инспекторОбъектов_СменаАктивногоЭлементаВПанелиСвойств);
			this.инспекторОбъектов.СменаАктивногоЭлементаВДеревеОбъектов += new System.ComponentModel.CollectionChangeEventHandler(this.инспекторОбъектов_СменаАктивногоЭлементаВДеревеОбъектов);
			this.инспекторОбъектов.СменаОтношенияРазмераПанелиСвойств += new System.EventHandler(this.инспекторОбъектов_СменаОтношенияРазмераПанелиСвойств);
			this.инспекторОбъектов.DragDrop += new System.Windows.Forms.DragEventHandler(this.инспекторОбъектов_DragDrop);
			this.инспекторОбъектов.DragEnter += new System.Windows.Forms.DragEventHandler(this.VideoPanel_DragEnter);
			// 
			// splitter
			// 
			this.splitter.BackColor = System.Drawing.SystemColors.Control;
			this.splitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.splitter.Location = new System.Drawing.Point(0, 473);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(200, 3);
			this.splitter.TabIndex = 6;
			this.splitter.TabStop = false;
			this.splitter.Visible = false;
			this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.разделительРабочегоПространства_SplitterMoved);
			// 
			// panel_Плеера
			// 
			this.panel_Плеера.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Плеера.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Плеера.Controls.Add(this.панельПроигрывателя);
			this.panel_Плеера.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel_Плеера.Location = new System.Drawing.Point(0, 476);
			this.panel_Плеера.Name = "panel_Плеера";
			this.panel_Плеера.Size = new System.Drawing.Size(200, 284);
			this.panel_Плеера.TabIndex = 8;
			this.panel_Плеера.Visible = false;
			// 
			// панельПроигрывателя
			// 
			this.панельПроигрывателя.button_Export_Enabled = true;
			this.панельПроигрывателя.Dock = System.Windows.Forms.DockStyle.Left;
			this.панельПроигрывателя.Location = new System.Drawing.Point(0, 0);
			this.панельПроигрывателя.menuItem_Экспорт_Click = null;
			this.панельПроигрывателя.Name = "панельПроигрывателя";
			this.панельПроигрывателя.Size = new System.Drawing.Size(211, 280);
			this.панельПроигрывателя.TabIndex = 5;
			this.панельПроигрывателя.toolBarButton_Sound_Enabled = null;
			this.панельПроигрывателя.toolBarButton_Sound_ImageIndex = null;
			this.панельПроигрывателя.Ползунок = this.ползунок;
			this.панельПроигрывателя.СбросМеханизмаПереходаКПоследнейЗаписи = null;
			this.панельПроигрывателя.СкоростьПроигрывателя = 1;
			// 
			// ползунок
			// 
			this.ползунок.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ползунок.Location = new System.Drawing.Point(0, 760);
			this.ползунок.Name = "ползунок";
			this.ползунок.Size = new System.Drawing.Size(1276, 39);
			this.ползунок.TabIndex = 7;
			this.ползунок.Value = 0;
			this.ползунок.Visible = false;
			this.ползунок.Дата = new System.DateTime(2011, 4, 28, 0, 0, 0, 0);
			// 
			// panel_X
			// 
			this.panel_X.BackColor = System.Drawing.SystemColors.Control;
			this.panel_X.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_X.Controls.Add(this.button_KeepRatio);
			this.panel_X.Controls.Add(this.button_X);
			this.panel_X.Controls.Add(this.panel_КнопокВИнспекторе);
			this.panel_X.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_X.Location = new System.Drawing.Point(0, 0);
			this.panel_X.Name = "panel_X";
			this.panel_X.Size = new System.Drawing.Size(200, 26);
			this.panel_X.TabIndex = 7;
			// 
			// button_KeepRatio
			// 
			this.button_KeepRatio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_KeepRatio.Appearance = System.Windows.Forms.Appearance.Button;
			this.button_KeepRatio.Font = new System.Drawing.Font("Courier New", 8F);
			this.button_KeepRatio.Location = new System.Drawing.Point(140, 0);
			this.button_KeepRatio.Name = "button_KeepRatio";
			this.button_KeepRatio.Size = new System.Drawing.Size(40, 16);
			this.button_KeepRatio.TabIndex = 5;
			this.button_KeepRatio.TabStop = false;
			// 
			// button_X
			// 
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(180, 0);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(16, 16);
			this.button_X.TabIndex = 0;
			this.button_X.Text = "X";
			this.button_X.Click += new System.EventHandler(this.menuItem_Панель_Click);
			// 
			// panel_КнопокВИнспекторе
			// 
			this.panel_КнопокВИнспекторе.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.panel_КнопокВИнспекторе.Controls.Add(this.inspectorToolbar);
			this.panel_КнопокВИнспекторе.Location = new System.Drawing.Point(0, 0);
			this.panel_КнопокВИнспекторе.Name = "panel_КнопокВИнспекторе";
			this.panel_КнопокВИнспекторе.Size = new System.Drawing.Size(137, 22);
			this.panel_КнопокВИнспекторе.TabIndex = 4;
			// 
			// inspectorToolbar
			// 
			this.inspectorToolbar.ButtonSize = new System.Drawing.Size(16, 16);
			this.inspectorToolbar.Divider = false;
			this.inspectorToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inspectorToolbar.DropDownArrows = true;
			this.inspectorToolbar.Location = new System.Drawing.Point(0, 0);
			this.inspectorToolbar.Name = "inspectorToolbar";
			this.inspectorToolbar.ShowToolTips = true;
			this.inspectorToolbar.Size = new System.Drawing.Size(137, 20);
			this.inspectorToolbar.TabIndex = 0;
			this.inspectorToolbar.Wrappable = false;
			// 
			// разделительНижний
			// 
			this.разделительНижний.BackColor = System.Drawing.SystemColors.Control;
			this.разделительНижний.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.разделительНижний.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.разделительНижний.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.разделительНижний.Location = new System.Drawing.Point(0, 686);
			this.разделительНижний.Name = "разделительНижний";
			this.разделительНижний.Size = new System.Drawing.Size(1073, 4);
			this.разделительНижний.TabIndex = 9;
			this.разделительНижний.TabStop = false;
			this.разделительНижний.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.разделительНижний_SplitterMoved);
			// 
			// panel_ДиалогаИИнспектора
			// 
			this.panel_ДиалогаИИнспектора.Controls.Add(this.panel_ИнспектораОбъектовИПанелиПроигрывателя);
			this.panel_ДиалогаИИнспектора.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_ДиалогаИИнспектора.Location = new System.Drawing.Point(1076, 0);
			this.panel_ДиалогаИИнспектора.Name = "panel_ДиалогаИИнспектора";
			this.panel_ДиалогаИИнспектора.Size = new System.Drawing.Size(200, 760);
			this.panel_ДиалогаИИнспектора.TabIndex = 10;
			// 
			// log
			// 
			this.log.AppendHash = false;
			this.log.DebugVisible = false;
			this.log.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.log.Location = new System.Drawing.Point(0, 690);
			this.log.Name = "log";
			this.log.SimpleMode = false;
			this.log.Size = new System.Drawing.Size(1073, 70);
			this.log.TabIndex = 8;
			this.log.ViewManager = null;
			this.log.ОставатьсяНевидимым = false;
			this.log.ПорогЗначимостиСобытий = vi.ТипСобытияEnum.Информация;
			this.log.VisibleChanged += new System.EventHandler(this.log_VisibleChanged);
			// 
			// главнаяФорма
			// 
			this.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.Controls.Add(this.panel_менюИТулбаров);
			this.Controls.Add(this.разделительНижний);
			this.Controls.Add(this.log);
			this.Controls.Add(this.разделительРабочегоПространства);
			this.Controls.Add(this.panel_ДиалогаИИнспектора);
			this.Controls.Add(this.ползунок);
			this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Name = "главнаяФорма";
			this.Size = new System.Drawing.Size(1276, 799);
			this.panel_менюИТулбаров.ResumeLayout(false);
			this.panel_тулбоксов.ResumeLayout(false);
			this.panel_Видов.ResumeLayout(false);
			this.panel_Тулбара.ResumeLayout(false);
			this.panel_Тулбара.PerformLayout();
			this.panel_ИнспектораОбъектовИПанелиПроигрывателя.ResumeLayout(false);
			this.panel_Плеера.ResumeLayout(false);
			this.panel_X.ResumeLayout(false);
			this.panel_КнопокВИнспекторе.ResumeLayout(false);
			this.panel_КнопокВИнспекторе.PerformLayout();
			this.panel_ДиалогаИИнспектора.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
