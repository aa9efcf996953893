/*
 * A WinForms panel that lists one server's macros on the left and edits opened macros in tabs on
 * the right. Binding to a server decides which command menu items appear, subscribes to the
 * macro-list reply and requests the list. Double-clicking a macro opens a tab and requests its
 * commands. The count of pending requests decides when the per-macro reply subscription is
 * dropped. Server replies go through SynchronizeInvoke, so it must be assigned before binding.
 * Unbinding or closing walks every macro and offers to save changed ones; one Cancel stops it and
 * leaves the panel bound.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Clients;
using CommonControls.Dialogs;
using ListViewEx;
using macros;
using MyMenu;
using packetParser;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Макросы;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Dialogs.Макросы;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

#endregion

namespace ВидеоКлиент.utils.Dialogs{
public class СписокМакросовДиалог:ДиалогBase{
	#region Events

	public delegate void МакросHandler(МакросДокумент макрос);

	/// <summary>
	/// Raised once per macro after it has been deleted on the server, its tab closed and its list
	/// entry removed.
	/// </summary>
	public event МакросHandler МакросУдалён;

	/// <summary>
	/// Raised only when a macro already stored on the server (ID not -1) that had no unsaved
	/// changes is renamed, right after it is saved.
	/// </summary>
	public event МакросHandler МакросПереименован;

	#endregion

	/// <summary>
	/// Shown as the empty-list text while the macro list is awaited; it is cleared when the list
	/// arrives or on unbinding.
	/// </summary>
	private const string ЗАГРУЗКА="[ Загрузка ]";

	/// <summary>
	/// Document of the selected tab, or null when no tab is open; every tab's Tag is the МакросView
	/// set up in создатьViewИПоказатьЕго.
	/// </summary>
	private МакросДокумент редактируемыйМакрос{
		get{ return tabControl.SelectedTab == null? null : ((МакросView)tabControl.SelectedTab.Tag).Документ; }
	}

	/// <summary>
	/// Reference search over the open tabs; a null result means the macro has no open tab, which
	/// callers rely on to skip closing, saving or unloading.
	/// </summary>
	private МакросView найтиView(МакросДокумент макрос)
		{
		if(макрос == null)
			return null;
		foreach(TabPage page in tabControl.TabPages)
		{
			var view=(МакросView)page.Tag;
			if(view.Документ == макрос)
				return view;
		}
		return null;
		}

	#region own

	public ISynchronizeInvoke SynchronizeInvoke {get; set;}

	public CommonControls.Dialogs.IMessageBoxManager MessageBoxManager{set{messageBoxManager=value;}}

	/// <summary>
	/// Supplies the image list for new views and the selected object that PTZ, GPIO and variable
	/// commands are built from.
	/// </summary>
	public IObjectsInspector ObjectsInspector { get; set; }

	public СписокМакросовДиалог(){
		InitializeComponent();
		// The ВЭРС item is taken out of the drop-down after the designer adds it, so it is not
		// offered, though its click handler stays wired.
		contextMenu_НоваяКоманда.MenuItems.Remove(menuItem_ВЭРС);
		// Only these command-toolbar buttons are toggled together by обновитьКнопки; the separator
		// is left out.
		buttons=new[]{toolBarButton_НоваяКоманда,
						toolBarButton_УдалитьКоманду,
						toolBarButton_Вверх,
						toolBarButton_Вниз,
						toolBarButton_Close};
		обновитьКнопки(false);
		toolBarButton_rename.Enabled=toolBarButton_УдалитьМакрос.Enabled=false;
		}

	/// <summary>
	/// Does nothing if the server version lacks macro support. If another server is bound, it is
	/// unbound first; should the user cancel a save prompt there, the old binding stays and the
	/// call returns.
	/// </summary>
	public void привязатьсяКСерверу(Сервер сервер){
		if(!сервер.Версия.ПоддерживаемМакросы)
			return;
		if(this.сервер != null && !отвязатьсяОтСервера())
			return;
		this.сервер=сервер;
		using(var cookie=ReadLock.Lock(сервер.Видеоустройства.SyncRoot)){
		// The GPIO item is shown only when at least one IP camera has input or output pins
		// enabled; the device list is read under its read lock.
		menuItemIPCamGPIO.Visible=сервер.Видеоустройства.OfType<IPКамера>().Any(cam => cam.GPIO.InPinsEnabled || cam.GPIO.OutPinsEnabled);
		}
		menuItem_ADAM.Visible=сервер.IODevices != null;
		menuItem_HDD.Visible=сервер.Версия.ПоддерживаемСменныйНоситель;
		listView_Макросы.EmptyMessage=ЗАГРУЗКА;
		menuItem_CAMALARM.Visible=сервер.Версия.ПоддерживаемВызовТревогиНаКамере;
		// The handler is subscribed before the request is sent, so the reply cannot arrive
		// unhandled.
		сервер.ПолучилиСписокМакросов+=сервер_ПолучилиСписокМакросов;
		сервер.получитьСписокМакросов();
		bool pttDevice=false;
		using(ReadLock.Lock(сервер.Видеоустройства.SyncRoot)){
			foreach(IВидеовход h in сервер.Видеоустройства){
			if(h.IsPTZ){
				pttDevice=true;
				break;
				}
			}
		}
		// PTZ presets are offered when a baud rate is set on the server or when any video input
		// reports PTZ, the loop stopping at the first one found.
		menuItem_PTZ.Enabled=(сервер.PTZBaudrate > 0) || pttDevice;
		}

	/// <summary>Спросить о сохранении макроса</summary>
	private DialogResult спроситьОСохранении(МакросДокумент макрос){
		string message="Макрос \""+макрос.Имя+"\" был изменён. Сохранить изменения?";
		return messageBoxManager.Question(message, "Сохранить изменения?", MessageBoxButtons.YesNoCancel);
		}

	/// <summary>Удалить список всех макросов и отвязаться от сервера</summary>
	public bool отвязатьсяОтСервера(){
		if(сервер == null)
			return true;
		foreach(МакросДокумент макрос in listView_Макросы.Items)
		{
			if(!закрытьМакрос(макрос))
				return false;
		}
		((IList)listView_Макросы.Items).Clear();
		сервер.ПолучилиСписокМакросов-=сервер_ПолучилиСписокМакросов;
		сервер.ПолучилиМакрос-=сервер_ПолучилиМакрос;
		ждёмМакросов=0;
		listView_Макросы.EmptyMessage="";
		сервер=null;
		return true;
		}
	/// <summary>
	/// The dialog refuses to close while unbinding is refused.
	/// </summary>
	public override bool Закрыть(){
		if(!отвязатьсяОтСервера())
			return false;
		return base.Закрыть();
		}

#endregion
	#region private

	private ToolBarButton[] buttons=null;

	/// <summary>
	/// Both toolbars are wired to the same toolBar_ButtonClick, which tells buttons apart by
	/// reference.
	/// </summary>
	private void InitializeComponent(){
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(СписокМакросовДиалог));
		listView_Макросы = new ListViewEx.ListViewEx();
		columnHeaderEx_ИмяМакроса = new ColumnHeaderEx();
		panel_Подложка = new Panel();
		panel_Команд = new Panel();
		tabControl = new SafeTabControl();
		toolBar_Команд = new ToolBar();
		toolBarButton_НоваяКоманда = new ToolBarButton();
		contextMenu_НоваяКоманда = new ContextMenu();
		menuItem_Sleep = new MenuItem();
		menuItem_PTZ = new MenuItem();
		menuItem_CAMALARM = new MenuItem();
		menuItem_ВЭРС = new MenuItem();
		menuItem_ADAM = new MenuItem();
		menuItem_Var = new MenuItem();
		menuItem_Remember = new MenuItem();
		menuItem_Restore = new MenuItem();
		menuItem_Set = new MenuItem();
		menuItem_TempSet = new MenuItem();
		menuItem_HDD = new MenuItem();
		menuItem_HDD_Подключить = new MenuItem();
		menuItem_HDD_Отключить = new MenuItem();
		menuItem_HDD_Копировать = new MenuItem();
		menuItem_Удалить = new MenuItem();
		menuItemIPCamGPIO = new MenuItem();
		toolBarButton_УдалитьКоманду = new ToolBarButton();
		toolBarButton_Вверх = new ToolBarButton();
		toolBarButton_Вниз = new ToolBarButton();
		toolBarButton_separator = new ToolBarButton();
		toolBarButton_Close = new ToolBarButton();
		imageList_for_toolBar = new ImageList(components);
		splitter = new Splitter();
		panel_Макросов = new Panel();
		toolBar = new ToolBar();
		toolBarButton_НовыйМакрос = new ToolBarButton();
		toolBarButton_Save = new ToolBarButton();
		toolBarButton_rename = new ToolBarButton();
		toolBarButton_УдалитьМакрос = new ToolBarButton();
		panel_Подложка.SuspendLayout();
		panel_Команд.SuspendLayout();
		panel_Макросов.SuspendLayout();
		SuspendLayout();
		// 
		// listView_Макросы
		// 
		listView_Макросы.AllowColumnReorder=true;
		listView_Макросы.Columns.AddRange(new[]{columnHeaderEx_ИмяМакроса});
		listView_Макросы.Dock=DockStyle.Fill;
		listView_Макросы.FullRowSelect=true;
		listView_Макросы.HeaderStyle=ColumnHeaderStyle.None;
		listView_Макросы.HideSelection=false;
		listView_Макросы.LabelEdit=true;
		listView_Макросы.Location=new Point(0, 26);
		listView_Макросы.Name="listView_Макросы";
		listView_Макросы.Size=new Size(168, 210);
		listView_Макросы.TabIndex=0;
		listView_Макросы.UseCompatibleStateImageBehavior=false;
		listView_Макросы.View=View.Details;
		listView_Макросы.AfterLabelEdit+=listView_Макросы_AfterLabelEdit;
		listView_Макросы.BeforeLabelEdit+=listView_Макросы_BeforeLabelEdit;
		listView_Макросы.SelectedIndexChanged+=listView_Макросы_SelectedIndexChanged;
		listView_Макросы.DoubleClick+=listView_Макросы_DoubleClick;
		listView_Макросы.Resize+=listView_Макросы_Resize;
		// 
		// columnHeaderEx_ИмяМакроса
		// 
		columnHeaderEx_ИмяМакроса.PropertyName="";
		columnHeaderEx_ИмяМакроса.Text="Имя";
		columnHeaderEx_ИмяМакроса.ToolTipText="";
		columnHeaderEx_ИмяМакроса.Width=147;
		// 
		// panel_Подложка
		// 
		panel_Подложка.BackColor=SystemColors.Control;
		panel_Подложка.BorderStyle=BorderStyle.Fixed3D;
		panel_Подложка.Controls.Add(panel_Команд);
		panel_Подложка.Controls.Add(splitter);
		panel_Подложка.Controls.Add(panel_Макросов);
		panel_Подложка.Dock=DockStyle.Fill;
		panel_Подложка.Location=new Point(0, 0);
		panel_Подложка.Name="panel_Подложка";
		panel_Подложка.Size=new Size(592, 240);
		panel_Подложка.TabIndex=7;
		// 
		// panel_Команд
		// 
		panel_Команд.Controls.Add(tabControl);
		panel_Команд.Controls.Add(toolBar_Команд);
		panel_Команд.Dock=DockStyle.Fill;
		panel_Команд.Location=new Point(171, 0);
		panel_Команд.Name="panel_Команд";
		panel_Команд.Size=new Size(417, 236);
		panel_Команд.TabIndex=11;
		// 
		// tabControl
		// 
		tabControl.Dock=DockStyle.Fill;
		tabControl.Location=new Point(0, 26);
		tabControl.Name="tabControl";
		tabControl.SelectedIndex=0;
		tabControl.Size=new Size(417, 210);
		tabControl.TabIndex=10;
		tabControl.SelectedIndexChanged+=tabControl_SelectedIndexChanged;
		// 
		// toolBar_Команд
		// 
		toolBar_Команд.AutoSize=false;
		toolBar_Команд.Buttons.AddRange(new[]{toolBarButton_НоваяКоманда,
		                                       toolBarButton_УдалитьКоманду,
		                                       toolBarButton_Вверх,
		                                       toolBarButton_Вниз,
		                                       toolBarButton_separator,
		                                       toolBarButton_Close});
		toolBar_Команд.DropDownArrows=true;
		toolBar_Команд.ImageList=imageList_for_toolBar;
		toolBar_Команд.Location=new Point(0, 0);
		toolBar_Команд.Name="toolBar_Команд";
		toolBar_Команд.ShowToolTips=true;
		toolBar_Команд.Size=new Size(417, 26);
		toolBar_Команд.TabIndex=11;
		toolBar_Команд.ButtonClick+=toolBar_ButtonClick;
		// 
		// toolBarButton_НоваяКоманда
		// 
		toolBarButton_НоваяКоманда.DropDownMenu=contextMenu_НоваяКоманда;
		toolBarButton_НоваяКоманда.ImageIndex=3;
		toolBarButton_НоваяКоманда.Name="toolBarButton_НоваяКоманда";
		toolBarButton_НоваяКоманда.Style=ToolBarButtonStyle.DropDownButton;
		toolBarButton_НоваяКоманда.ToolTipText="Добавить команду";
		// 
		// contextMenu_НоваяКоманда
		// 
		contextMenu_НоваяКоманда.MenuItems.AddRange(new[]{menuItem_Sleep,
		                                                   menuItem_PTZ,
		                                                   menuItem_CAMALARM,
		                                                   menuItem_ВЭРС,
		                                                   menuItem_ADAM,
		                                                   menuItem_Var,
		                                                   menuItem_HDD,
		                                                   menuItemIPCamGPIO});
		// 
		// menuItem_Sleep
		// 
		menuItem_Sleep.Index=0;
		menuItem_Sleep.Text="Пауза";
		menuItem_Sleep.Click+=menuItem_Sleep_Click;
		// 
		// menuItem_PTZ
		// 
		menuItem_PTZ.Index=1;
		menuItem_PTZ.Text="Предпозиция";
		menuItem_PTZ.Click+=menuItem_PTZ_Click;
		// 
		// menuItem_CAMALARM
		// 
		menuItem_CAMALARM.Index=2;
		menuItem_CAMALARM.Text="Тревога";
		menuItem_CAMALARM.Click+=menuItem_CAMALARM_Click;
		// 
		// menuItem_ВЭРС
		// 
		menuItem_ВЭРС.Index=3;
		menuItem_ВЭРС.Text="ВЭРС";
		menuItem_ВЭРС.Click+=menuItem_ВЭРС_Click;
		// 
		// menuItem_ADAM
		// 
		menuItem_ADAM.Index=4;
		menuItem_ADAM.Text="ADAM";
		menuItem_ADAM.Click+=menuItem_ADAM_Click;
		// 
		// menuItem_Var
		// 
		menuItem_Var.Index=5;
		menuItem_Var.MenuItems.AddRange(new[]{menuItem_Remember,
		                                       menuItem_Restore,
		                                       menuItem_Set,
		                                       menuItem_TempSet});
		menuItem_Var.Text="Переменная";
		// 
		// menuItem_Remember
		// 
		menuItem_Remember.Index=0;
		menuItem_Remember.Text="Запомнить";
		menuItem_Remember.Click+=menuItem_Remember_Click;
		// 
		// menuItem_Restore
		// 
		menuItem_Restore.Index=1;
		menuItem_Restore.Text="Восстановить";
		menuItem_Restore.Click+=menuItem_Restore_Click;
		// 
		// menuItem_Set
		// 
		menuItem_Set.Index=2;
		menuItem_Set.Text="Установить";
		menuItem_Set.Click+=menuItem_Set_Click;
		// 
		// menuItem_TempSet
		// 
		menuItem_TempSet.Index=3;
		menuItem_TempSet.Text="Временно установить";
		menuItem_TempSet.Click+=menuItem_TempSet_Click;
		// 
		// menuItem_HDD
		// 
		menuItem_HDD.Index=6;
		menuItem_HDD.MenuItems.AddRange(new[]{menuItem_HDD_Подключить,
		                                       menuItem_HDD_Отключить,
		                                       menuItem_HDD_Копировать,
		                                       menuItem_Удалить});
		menuItem_HDD.Text="Сменный носитель";
		// 
		// menuItem_HDD_Подключить
		// 
		menuItem_HDD_Подключить.Index=0;
		menuItem_HDD_Подключить.Text="Подключить";
		menuItem_HDD_Подключить.Click+=menuItem_HDD_Подключить_Click;
		// 
		// menuItem_HDD_Отключить
		// 
		menuItem_HDD_Отключить.Index=1;
		menuItem_HDD_Отключить.Text="Отключить";
		menuItem_HDD_Отключить.Click+=menuItem_HDD_Отключить_Click;
		// 
		// menuItem_HDD_Копировать
		// 
		menuItem_HDD_Копировать.Index=2;
		menuItem_HDD_Копировать.Text="Копировать";
		menuItem_HDD_Копировать.Click+=menuItem_HDD_Копировать_Click;
		// 
		// menuItem_Удалить
		// 
		menuItem_Удалить.Index=3;
		menuItem_Удалить.Text="Удалить";
		menuItem_Удалить.Click+=menuItem_Удалить_Click;
		// 
		// menuItemIPCamGPIO
		// 
		menuItemIPCamGPIO.Index=7;
		menuItemIPCamGPIO.Text="Контакт ip-устройств";
		menuItemIPCamGPIO.Click+=menuItemIPCamGPIO_Click;
		// 
		// toolBarButton_УдалитьКоманду
		// 
		toolBarButton_УдалитьКоманду.ImageIndex=4;
		toolBarButton_УдалитьКоманду.Name="toolBarButton_УдалитьКоманду";
		toolBarButton_УдалитьКоманду.ToolTipText="Убрать команду";
		// 
		// toolBarButton_Вверх
		// 
		toolBarButton_Вверх.ImageIndex=5;
		toolBarButton_Вверх.Name="toolBarButton_Вверх";
		toolBarButton_Вверх.ToolTipText="Переместить команду вверх";
		// 
		// toolBarButton_Вниз
		// 
		toolBarButton_Вниз.ImageIndex=6;
		toolBarButton_Вниз.Name="toolBarButton_Вниз";
		toolBarButton_Вниз.ToolTipText="Переместить команду вниз";
		// 
		// toolBarButton_separator
		// 
		toolBarButton_separator.Name="toolBarButton_separator";
		toolBarButton_separator.Style=ToolBarButtonStyle.Separator;
		// 
		// toolBarButton_Close
		// 
		toolBarButton_Close.ImageIndex=9;
		toolBarButton_Close.Name="toolBarButton_Close";
		toolBarButton_Close.ToolTipText="Закрыть окно макроса";
		// 
		// imageList_for_toolBar
		// 
		imageList_for_toolBar.ImageStream=((ImageListStreamer)(resources.GetObject("imageList_for_toolBar.ImageStream")));
		imageList_for_toolBar.TransparentColor=Color.Transparent;
		imageList_for_toolBar.Images.SetKeyName(0, "");
		imageList_for_toolBar.Images.SetKeyName(1, "");
		imageList_for_toolBar.Images.SetKeyName(2, "");
		imageList_for_toolBar.Images.SetKeyName(3, "");
		imageList_for_toolBar.Images.SetKeyName(4, "");
		imageList_for_toolBar.Images.SetKeyName(5, "");
		imageList_for_toolBar.Images.SetKeyName(6, "");
		imageList_for_toolBar.Images.SetKeyName(7, "");
		imageList_for_toolBar.Images.SetKeyName(8, "");
		imageList_for_toolBar.Images.SetKeyName(9, "");
		// 
		// splitter
		// 
		splitter.BorderStyle=BorderStyle.Fixed3D;
		splitter.Location=new Point(168, 0);
		splitter.Name="splitter";
		splitter.Size=new Size(3, 236);
		splitter.TabIndex=8;
		splitter.TabStop=false;
		// 
		// panel_Макросов
		// 
		panel_Макросов.Controls.Add(listView_Макросы);
		panel_Макросов.Controls.Add(toolBar);
		panel_Макросов.Dock=DockStyle.Left;
		panel_Макросов.Location=new Point(0, 0);
		panel_Макросов.Name="panel_Макросов";
		panel_Макросов.Size=new Size(168, 236);
		panel_Макросов.TabIndex=12;
		// 
		// toolBar
		// 
		toolBar.AutoSize=false;
		toolBar.Buttons.AddRange(new[]{toolBarButton_НовыйМакрос,
		                                toolBarButton_Save,
		                                toolBarButton_rename,
		                                toolBarButton_УдалитьМакрос});
		toolBar.DropDownArrows=true;
		toolBar.ImageList=imageList_for_toolBar;
		toolBar.Location=new Point(0, 0);
		toolBar.Name="toolBar";
		toolBar.ShowToolTips=true;
		toolBar.Size=new Size(168, 26);
		toolBar.TabIndex=8;
		toolBar.ButtonClick+=toolBar_ButtonClick;
		// 
		// toolBarButton_НовыйМакрос
		// 
		toolBarButton_НовыйМакрос.ImageIndex=0;
		toolBarButton_НовыйМакрос.Name="toolBarButton_НовыйМакрос";
		toolBarButton_НовыйМакрос.ToolTipText="Новый макрос";
		// 
		// toolBarButton_Save
		// 
		toolBarButton_Save.Enabled=false;
		toolBarButton_Save.ImageIndex=7;
		toolBarButton_Save.Name="toolBarButton_Save";
		toolBarButton_Save.ToolTipText="Сохранить макрос";
		// 
		// toolBarButton_rename
		// 
		toolBarButton_rename.Enabled=false;
		toolBarButton_rename.ImageIndex=8;
		toolBarButton_rename.Name="toolBarButton_rename";
		toolBarButton_rename.ToolTipText="Переименовать макрос";
		// 
		// toolBarButton_УдалитьМакрос
		// 
		toolBarButton_УдалитьМакрос.Enabled=false;
		toolBarButton_УдалитьМакрос.ImageIndex=2;
		toolBarButton_УдалитьМакрос.Name="toolBarButton_УдалитьМакрос";
		toolBarButton_УдалитьМакрос.ToolTipText="УдалитьМакрос";
		// 
		// СписокМакросовДиалог
		// 
		Controls.Add(panel_Подложка);
		Name="СписокМакросовДиалог";
		Size=new Size(592, 240);
		panel_Подложка.ResumeLayout(false);
		panel_Команд.ResumeLayout(false);
		panel_Макросов.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>
	/// Re-posts itself to the UI thread when needed, ignores a reply that arrives after unbinding,
	/// and appends one document per header without clearing existing items.
	/// </summary>
	private void сервер_ПолучилиСписокМакросов(TControlClient sender, IEnumerable<SMacrosHeader> list){
		if(SynchronizeInvoke.InvokeRequired){
			SynchronizeInvoke.BeginInvoke(new MacrosListChangedHandler(сервер_ПолучилиСписокМакросов), new object[]{sender, list});
			return;
			}
		if(сервер == null)
			return;
		listView_Макросы.EmptyMessage=string.Empty;
		foreach(SMacrosHeader macros in list)
			((IList)listView_Макросы.Items).Add(new_МакросДокумент(сервер, macros.caption, macros.macros_id));
		}

	/// <summary>
	/// Every document gets the rename handler here; ID -1 marks a macro not yet stored on the
	/// server.
	/// </summary>
	private МакросДокумент new_МакросДокумент(Сервер server, string name, int id){
		МакросДокумент макрос=new МакросДокумент(server, name, id);
		макрос.ИзмененоИмя+=макрос_ИзмененоИмя;
		return макрос;
		}

	/// <summary>
	/// Picks the first free name "Новый макрос N" from N=1, rescanning the whole list after each
	/// clash: with names 1 and 2 present, 1 clashes, 2 clashes, and 3 is used.
	/// </summary>
	private void ДобавитьМакрос(){
		if(сервер == null)
			return;
		bool exists=false;
		int count=1;
		string макросИмя;
		do{
			макросИмя="Новый макрос "+count;
			exists=false;
			foreach(object макрос in listView_Макросы.Items){
				if(((МакросДокумент)макрос).Имя==макросИмя){
					count++;
					exists=true;
					break;
					}
				}
		} while (exists);
		// The new macro opens in a tab before it is added to the list, so selecting it afterwards
		// finds its page.
		МакросДокумент newМакрос=new_МакросДокумент(сервер, макросИмя, -1);
		создатьViewИПоказатьЕго(newМакрос);
		((IList)listView_Макросы.Items).Add(newМакрос);
		listView_Макросы.SelectedObject=newМакрос;
		}

	/// <summary>
	/// The change subscription made here is undone in закрытьView; page and view point to each
	/// other through their Tag properties.
	/// </summary>
	private МакросView создатьViewИПоказатьЕго(МакросДокумент макрос){
		макрос.МакросИзменён+=макрос_МакросИзменён;
		МакросView view=new МакросView(макрос, ObjectsInspector.ImageList);
		TabPage page=new TabPage(view.ToString());
		view.Dock=DockStyle.Fill;
		page.Controls.Add(view);
		view.Tag=page;
		page.Tag=view;
		// When the first page is added the selected index need not change, so the handler is then
		// called directly to enable the buttons and sync the list selection.
		bool newView=tabControl.TabPages.Count == 0;
		tabControl.TabPages.Add(page);
		tabControl.SelectedTab=page;
		if(newView)
			tabControl_SelectedIndexChanged(tabControl, EventArgs.Empty);
		return view;
		}

	/// <summary>
	/// The prompt names the macro when one is selected and uses the plural form for several;
	/// nothing happens without a Yes.
	/// </summary>
	private void УдалитьМакрос(){
		if(listView_Макросы.SelectedIndices.Count < 1)
			return;
		string delquery="Удалить макрос";
		if(listView_Макросы.SelectedIndices.Count == 1)
			delquery+=" \""+listView_Макросы.SelectedObject+"\"";
		else
			delquery+="ы";
		delquery+=" ?";
		if(messageBoxManager.Question(delquery, "", MessageBoxButtons.YesNo) != DialogResult.Yes)
			return;
		// The selected documents are copied out first because removing list items changes
		// SelectedItems during the loop.
		var selectedMacroses=new ArrayList();
		for(int i=0; i < listView_Макросы.SelectedItems.Count; i++)
			selectedMacroses.Add(listView_Макросы.SelectedItems[i].Tag);
		foreach(МакросДокумент макрос in selectedMacroses){
			// Deletion on the server comes first; the tab is then closed without a save prompt.
			макрос.Delete();
			закрытьView(найтиView(макрос));
			((IList)listView_Макросы.Items).Remove(макрос);
			if(МакросУдалён!=null)
				МакросУдалён(макрос);
			}
		обновитьКнопкиМакросов();
		}

	/// <summary>
	/// An already open macro just gets its tab brought forward; otherwise a tab is opened with a
	/// loading indicator and the commands are requested.
	/// </summary>
	private void listView_Макросы_DoubleClick(object sender, EventArgs e){
		if(сервер == null || listView_Макросы.SelectedObject == null)
			return;
		МакросДокумент макрос=(МакросДокумент)listView_Макросы.SelectedObject;
		МакросView view=найтиView(макрос);
		if(view != null)
		{
			tabControl.SelectedTab=(TabPage)view.Tag;
			return;
		}
		view=создатьViewИПоказатьЕго(макрос);
		view.ПоказатьЗагрузку();
		// One subscription serves every macro asked for; the last awaited reply takes it off.
		if(ждёмМакросов++ == 0)
			сервер.ПолучилиМакрос+=сервер_ПолучилиМакрос;
		сервер.получитьМакрос(макрос.ID);
		}

	/// <summary>
	/// Returns the first match; several new macros share ID -1, so that ID does not pick out one of
	/// them.
	/// </summary>
	private МакросДокумент найтиМакрос(int id){
		foreach(МакросДокумент макрос in listView_Макросы.Items)
		{
			if(макрос.ID == id)
				return макрос;
		}
		return null;
		}

	/// <summary>Macros asked for whose reply has not come yet.</summary>
	private int ждёмМакросов;

	private delegate void сервер_ПолучилиМакросDelegate(TMacros macros);

	private void сервер_ПолучилиМакрос(TMacros macros){
		// Server replies can arrive off the UI thread; the call is re-posted through
		// SynchronizeInvoke with a copy of the reply (the connection reads the next reply into the
		// same object) and the rest runs only on the UI thread.
		if(SynchronizeInvoke.InvokeRequired){
			SynchronizeInvoke.BeginInvoke(new сервер_ПолучилиМакросDelegate(сервер_ПолучилиМакрос), new object[]{new TMacros{macros_id=macros.macros_id, CommandList=new ArrayList(macros.CommandList)}});
			return;
			}
		if(сервер == null)
			return;
		// Each reply answers one request: the last awaited one unsubscribes before anything else; a
		// reply for a macro no longer in the list is dropped.
		if(ждёмМакросов > 0 && --ждёмМакросов == 0)
			сервер.ПолучилиМакрос-=сервер_ПолучилиМакрос;
		// If the tab was closed meanwhile, the document still receives the commands; only the
		// loading indicator is skipped.
		МакросДокумент макрос=найтиМакрос(macros.macros_id);
		if(макрос == null)
			return;
		МакросView view=найтиView(макрос);
		if(view != null)
			view.УбратьЗагрузку();
		макрос.Commands=macros.CommandList;
		}

	private void button_Закрыть_Click(object sender, EventArgs e) {
		Закрыть();
		}

	/// <summary>
	/// Accepts null and then only refreshes the macro buttons; no save prompt is shown here.
	/// </summary>
	private void закрытьView(МакросView view){
		if(view != null)
		{
			view.Документ.МакросИзменён-=макрос_МакросИзменён;
			tabControl.TabPages.Remove((TabPage)view.Tag);
			view.отвязаться();
			}
		обновитьКнопкиМакросов();
		}

	/// <summary>
	/// Returns false only when the user picks Cancel. A changed macro is asked about only while the
	/// server is connected; otherwise it is closed without a prompt.
	/// </summary>
	private bool закрытьМакрос(МакросДокумент макрос){
		if(макрос == null)
			return true;
		listView_Макросы.Focus();
		if(макрос.NeedSave && сервер.Соединен)
		{
			DialogResult res=спроситьОСохранении(макрос);
			if(res == DialogResult.Yes)
				макрос_Save(макрос);
			else if(res == DialogResult.No)
			{
				// No removes a never-stored macro from the list outright; for a stored macro it
				// clears the changed flag, and the contents are not reverted here.
				if(макрос.ID == -1)
					((IList)listView_Макросы.Items).Remove(макрос);
				else
					макрос.NeedSave=false;
				}
			else
				return false;
			}
		закрытьView(найтиView(макрос));
		return true;
		}

	/// <summary>
	/// Each selected macro is passed to макрос_Save, which skips those without an open tab.
	/// </summary>
	private void сохранитьМакрос(){
		listView_Макросы.Focus();
		for(int i=0; i < listView_Макросы.SelectedItems.Count; i++)
		{
			МакросДокумент макрос=(МакросДокумент)listView_Макросы.SelectedItems[i].Tag;
			макрос_Save(макрос);
			}
		обновитьКнопкиМакросов();
		}

	private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
		if(e.Button == toolBarButton_НовыйМакрос){
			ДобавитьМакрос();
			return;
			}
		if(e.Button == toolBarButton_УдалитьМакрос){
			УдалитьМакрос();
			return;
			}
		if(e.Button == toolBarButton_Save){
			сохранитьМакрос();
			return;
			}
		if(e.Button == toolBarButton_Close){
			закрытьМакрос(редактируемыйМакрос);
			return;
			}
		// Clicking the button body repeats the command last chosen from its drop-down, or adds a
		// pause if none was chosen yet.
		if(e.Button == toolBarButton_НоваяКоманда){
			if(lastCommand != null){
				lastCommand(this, EventArgs.Empty);
				return;
				}
			menuItem_Sleep_Click(menuItem_Sleep, EventArgs.Empty);
			return;
			}
		if(e.Button == toolBarButton_rename){
			// Renaming needs exactly one selected item; BeforeLabelEdit also cancels unless it is
			// the active tab's macro.
			if(listView_Макросы.SelectedItems.Count == 1)
				listView_Макросы.SelectedItems[0].BeginEdit();
			return;
			}
		if(e.Button == toolBarButton_УдалитьКоманду){
			УдалитьКоманду();
			return;
			}
		if(e.Button == toolBarButton_Вверх){
			КомандуВверх();
			return;
			}
		if(e.Button == toolBarButton_Вниз)
			КомандуВниз();
		}

	private void КомандуВверх(){
		МакросView view=найтиView(редактируемыйМакрос);
		if(view != null)
			view.переместитьАктивнуюКоманду(true);
		}

	private void КомандуВниз(){
		МакросView view=найтиView(редактируемыйМакрос);
		if(view != null)
			view.переместитьАктивнуюКоманду(false);
		}

	private void УдалитьКоманду(){
		МакросView view=найтиView(редактируемыйМакрос);
		if(view == null)
			return;
		view.удалитьАктивнуюКоманду();
		}

	/// <summary>
	/// Each add-command handler records itself in lastCommand even when no tab is open and nothing
	/// is added.
	/// </summary>
	private void menuItem_Sleep_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаSleep());
		lastCommand=new EventHandler(menuItem_Sleep_Click);
		}

	private void menuItem_PTZ_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаPTZ(сервер, получитьКамеру()));
		lastCommand=new EventHandler(menuItem_PTZ_Click);
		}

	private void menuItem_CAMALARM_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаТревогаНаКамере(сервер));
		lastCommand=new EventHandler(menuItem_CAMALARM_Click);
		}

	private void menuItem_ВЭРС_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаВэрс(сервер));
		lastCommand=new EventHandler(menuItem_ВЭРС_Click);
		}

	private void menuItem_ADAM_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаАдам(сервер));
		lastCommand=new EventHandler(menuItem_ADAM_Click);
		}

	/// <summary>
	/// The command code passes straight through; a settings object taken from the inspector is used
	/// when one can be built, otherwise the server-only constructor is used.
	/// </summary>
	private void добавитьКоманду(byte command){
		ОбъектНастройки objectNastroiki=получитьОбъектНастройки();
		КомандаРаботыСПеременной cmd=null;
		if(objectNastroiki != null)
			cmd=new КомандаРаботыСПеременной(command, objectNastroiki, сервер);
		else
			cmd=new КомандаРаботыСПеременной(command, сервер);
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(cmd);
		}

	private void menuItem_Remember_Click(object sender, EventArgs e){
		добавитьКоманду(18);
		lastCommand=new EventHandler(menuItem_Remember_Click);
		}

	private void menuItem_Restore_Click(object sender, EventArgs e){
		добавитьКоманду(19);
		lastCommand=new EventHandler(menuItem_Restore_Click);
		}

	private void menuItem_Set_Click(object sender, EventArgs e){
		добавитьКоманду(1);
		lastCommand=new EventHandler(menuItem_Set_Click);
		}

	private void menuItem_TempSet_Click(object sender, EventArgs e){
		добавитьКоманду(2);
		lastCommand=new EventHandler(menuItem_TempSet_Click);
		}

	/// <summary>
	/// Gives null when the inspected object is not a Видеовход, and the PTZ command is then built
	/// with null.
	/// </summary>
	private Видеовход получитьКамеру(){
		return ObjectsInspector.ВыбранныйОбъект as Видеовход;
		}

	/// <summary>
	/// Needs a selected grid item and an inspected object with a settings string. The grid item's
	/// descriptor must be MyPropertyDescriptor naming a settings type. It then walks up the grid
	/// items to the nearest one whose value has a settings string, keeping the inspected object if
	/// none has. The type is built by reflection from its (owner, string) constructor with a null
	/// string; a missing constructor or any exception gives null.
	/// </summary>
	private ОбъектНастройки получитьОбъектНастройки(){
		GridItem propObjects=ObjectsInspector.SelectedGridItem;
		IОбъектСоСтрокойНастройки selectedObject=ObjectsInspector.ВыбранныйОбъект as IОбъектСоСтрокойНастройки;
		if(propObjects == null || selectedObject == null)
			return null;
		MyPropertyDescriptor prop=propObjects.PropertyDescriptor as MyPropertyDescriptor;
		if(prop == null)
			return null;
		Type objectNastroikiClass=prop.ОбъектНастройки;
		if(objectNastroikiClass == null)
			return null;
		while(propObjects != null)
		{
			if(propObjects.Value is IОбъектСоСтрокойНастройки)
			{
				selectedObject=(IОбъектСоСтрокойНастройки)propObjects.Value;
				break;
			}
			propObjects=propObjects.Parent;
		}
		ConstructorInfo onct=objectNastroikiClass.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
			new[]{
				typeof(IОбъектСоСтрокойНастройки), typeof(string)
				}, null);
		if(onct == null)
			return null;
		try{
			return onct.Invoke(new object[]{
									selectedObject, null
									}) as ОбъектНастройки;
		}
		catch{
			}
		return null;
		}


	/// <summary>
	/// An empty or null label cancels the edit. The changed flag is read before the name is
	/// assigned because assigning it may change that flag.
	/// </summary>
	private void listView_Макросы_AfterLabelEdit(object sender, LabelEditEventArgs e){
		if(e.Label=="" || e.Label==null){
			e.CancelEdit=true;
			return;
			}
		МакросДокумент макрос=(МакросДокумент)((IList)listView_Макросы.Items)[e.Item];
		bool needSave=макрос.NeedSave;
		макрос.Имя=e.Label;
		// A never-stored macro is only refreshed; its new name goes to the server with its first
		// save.
		if(макрос.ID==-1)
		{
			listView_Макросы.RefreshItem(макрос);
			return;
			}
		// A macro with no other pending changes is saved at once with its new name; one with
		// pending changes keeps the name for the next save and raises no event.
		if(!needSave)
		{
			макрос_Save(макрос);
			OnМакросПереименован(макрос);
			return;
			}
		listView_Макросы.RefreshItem(макрос);
		}

	private void OnМакросПереименован(МакросДокумент макрос){
		if(МакросПереименован!=null)
			МакросПереименован(макрос);
		}
	/// <summary>
	/// Only a macro with an open tab is saved; otherwise it returns silently.
	/// </summary>
	private void макрос_Save(МакросДокумент макрос){
		if(найтиView(макрос) == null)
			return;
		макрос.Save();
		}

	/// <summary>
	/// Keeps the single name column sized to the list's width.
	/// </summary>
	private void listView_Макросы_Resize(object sender, EventArgs e){
		columnHeaderEx_ИмяМакроса.Width=listView_Макросы.Width-4;
		}

	private void обновитьКнопки(bool enabled){
		foreach(ToolBarButton btn in buttons)
			btn.Enabled=enabled;
		}

	/// <summary>
	/// Command buttons are enabled only while a tab is selected. Setting the list selection here
	/// raises SelectedIndexChanged, and показатьСоответствующуюСтраницу then returns early because
	/// the tab already matches.
	/// </summary>
	private void tabControl_SelectedIndexChanged(object sender, EventArgs e) {
		обновитьКнопки(редактируемыйМакрос != null);
		обновитьКнопкиМакросов();
		listView_Макросы.SelectedObject=редактируемыйМакрос;
		}

	private void макрос_ИзмененоИмя(object sender, EventArgs e){
		МакросДокумент макрос=(МакросДокумент)sender;
		МакросView view=найтиView(макрос);
		if(view != null)
			((TabPage)view.Tag).Text=макрос.ToString();
		listView_Макросы.RefreshItem(макрос);
		обновитьКнопкиМакросов();
		}

	/// <summary>
	/// With no server, all macro buttons are off. Rename needs the selected macro to be open in a
	/// tab, and Save needs it to have unsaved changes.
	/// </summary>
	private void обновитьКнопкиМакросов(){
		if(сервер == null){
			toolBarButton_НовыйМакрос.Enabled=false;
			toolBarButton_Save.Enabled=false;
			toolBarButton_rename.Enabled=false;
			toolBarButton_УдалитьМакрос.Enabled=false;
			return;
			}
		toolBarButton_УдалитьМакрос.Enabled=listView_Макросы.SelectedObject != null;
		toolBarButton_rename.Enabled=
		listView_Макросы.SelectedObject != null && редактируемыеМакросы_Contains((МакросДокумент)listView_Макросы.SelectedObject);
		toolBarButton_Save.Enabled=listView_Макросы.SelectedObject != null && ((МакросДокумент)listView_Макросы.SelectedObject).NeedSave;
		}

	private bool редактируемыеМакросы_Contains(МакросДокумент макрос){
		if(макрос == null)
			return false;
		foreach(TabPage page in tabControl.TabPages)
			if(((МакросView)page.Tag).Документ == макрос)
				return true;
		return false;
		}

	private void listView_Макросы_SelectedIndexChanged(object sender, EventArgs e){
		обновитьКнопкиМакросов();
		показатьСоответствующуюСтраницу((МакросДокумент)listView_Макросы.SelectedObject);
		}

	/// <summary>
	/// Does nothing for null, for the macro already shown, or for a macro without an open tab.
	/// </summary>
	private void показатьСоответствующуюСтраницу(МакросДокумент макрос){
		if(макрос == null)
			return;
		if(tabControl.SelectedTab != null && ((МакросView)tabControl.SelectedTab.Tag).Документ == макрос)
			return;
		foreach(TabPage page in tabControl.TabPages)
			if(((МакросView)page.Tag).Документ == макрос)
			{
				tabControl.SelectedTab=page;
				return;
				}
		}

	private void listView_Макросы_BeforeLabelEdit(object sender, LabelEditEventArgs e){
		if(редактируемыйМакрос == null || listView_Макросы.SelectedObject != редактируемыйМакрос)
			e.CancelEdit=true;
		}

	/// <summary>
	/// Any change in an open macro's commands refreshes the Save button.
	/// </summary>
	private void макрос_МакросИзменён(ListChangedEventArgs e){
		обновитьКнопкиМакросов();
		}

	#region сменный носитель

	/// <summary>
	/// The boolean picks the variant: true connects the media, false disconnects it; for the
	/// recording command true copies and false deletes.
	/// </summary>
	private void menuItem_HDD_Подключить_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаСменногоНосителяПодключение(true));
		lastCommand=new EventHandler(menuItem_HDD_Подключить_Click);
		}

	private void menuItem_HDD_Отключить_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаСменногоНосителяПодключение(false));
		lastCommand=new EventHandler(menuItem_HDD_Отключить_Click);
		}

	private void menuItem_HDD_Копировать_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаСменногоНосителяЗаписи(true));
		lastCommand=new EventHandler(menuItem_HDD_Копировать_Click);
		}

	private void menuItem_Удалить_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаСменногоНосителяЗаписи(false));
		lastCommand=new EventHandler(menuItem_Удалить_Click);
		}

#endregion сменный носитель

	private void menuItemIPCamGPIO_Click(object sender, EventArgs e){
		if(редактируемыйМакрос != null)
			редактируемыйМакрос.Add(new КомандаIPCamGPIO(сервер, ObjectsInspector.ВыбранныйОбъект as IGPIOOutPin));
		lastCommand=new EventHandler(menuItemIPCamGPIO_Click);
		}

	/// <summary>
	/// Handler of the command last chosen from the drop-down; null until a first choice is made.
	/// </summary>
	private EventHandler lastCommand = null;
	#endregion

	#region Controls

	private Panel panel_Подложка;
	private IMessageBoxManager messageBoxManager;
	/// <summary>
	/// Null while unbound; most handlers check it before touching the server.
	/// </summary>
	private Сервер сервер;
	private IContainer components;
	private ToolBar toolBar;
	private ImageList imageList_for_toolBar;
	private ToolBarButton toolBarButton_НовыйМакрос;
	private ToolBarButton toolBarButton_УдалитьМакрос;
	private ContextMenu contextMenu_НоваяКоманда;
	private Splitter splitter;
	private ToolBarButton toolBarButton_Save;
	private ListViewEx.ListViewEx listView_Макросы;
	private ColumnHeaderEx columnHeaderEx_ИмяМакроса;
	private MenuItem menuItem_Sleep;
	private MenuItem menuItem_PTZ;
	private MenuItem menuItem_ВЭРС;
	private MenuItem menuItem_ADAM;
	private MenuItem menuItem_Var;
	private MenuItem menuItem_Remember;
	private MenuItem menuItem_Restore;
	private MenuItem menuItem_Set;
	private MenuItem menuItem_TempSet;
	private ToolBarButton toolBarButton_rename;
	private SafeTabControl tabControl;
	private Panel panel_Команд;
	private ToolBar toolBar_Команд;
	private Panel panel_Макросов;
	private ToolBarButton toolBarButton_Close;
	private ToolBarButton toolBarButton_НоваяКоманда;
	private ToolBarButton toolBarButton_УдалитьКоманду;
	private ToolBarButton toolBarButton_Вверх;
	private ToolBarButton toolBarButton_Вниз;
	private ToolBarButton toolBarButton_separator;
	private MenuItem menuItem_CAMALARM;
	private MenuItem menuItem_HDD_Подключить;
	private MenuItem menuItem_HDD_Отключить;
	private MenuItem menuItem_HDD_Копировать;
	private MenuItem menuItem_Удалить;
	private MenuItem menuItem_HDD;
	private MenuItem menuItemIPCamGPIO;

	#endregion
}
}
