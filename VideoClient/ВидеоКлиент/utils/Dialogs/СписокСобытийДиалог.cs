/*
 * A tabbed editor for one server's event list. Each event type (user hotkeys, timers, camera,
 * alarm input, pin, loop and IP-device input events) gets its own list view, and a common list
 * shows them all together. Init must run once, after the service properties are set; it snapshots
 * the tabs and lists and builds the common list. привязатьсяКСерверу shows the tabs the server
 * allows and asks for its list, and заполнитьСписок later decodes the received SEvents into Event
 * rows and starts change tracking. Edits made with the toolbar or by drag-and-drop set
 * БылиИзмененияНаСервере, which enables Save. применить encodes, deduplicates and sends the
 * events, and отвязатьсяОтСервера offers to save, then disposes and clears everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ListViewEx;
using MyMenu;
using packetParser;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.Imp.Макросы;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Embedded as a ДиалогBase; it overrides Закрыть so that closing goes through the unbind and
    /// save question.
    /// </summary>
    public class СписокСобытийДиалог: ДиалогBase
    {
        /// <summary>
        /// Image indexes into the designer imageList used by the New button: user tab, timer tab,
        /// and a generic icon shown while New is disabled on other tabs.
        /// </summary>
        private const int ИКОНКА_ПОЛЬЗОВАТЕЛЬ = 0;
        private const int ИКОНКА_ТАЙМЕР = 1;
        private const int ИКОНКА_НОВЫЙ = 7;

        /// <summary>
        /// The bound server, or null when unbound. ОбновитьКнопки disables every button while it is
        /// null, and заполнитьСписок ignores lists that arrive while it is null.
        /// </summary>
        Сервер сервер;
        /// <summary>
        /// Filled in Init with the seven per-type lists followed by the common list. Code that must
        /// not touch the common list's items excludes it by reference, not by position.
        /// </summary>
        ListViewEx.ListViewEx[] списокСписков;
        /// <summary>
        /// Every tab page except Шлейфы, taken in Init before the control is emptied.
        /// привязатьсяКСерверу chooses from this set which pages to show.
        /// </summary>
        TabPage[] списокЗакладок;
        bool былиИзмененияНаСервере;
        /// <summary>
        /// Changes should go through this property rather than the field, because the setter keeps
        /// the Save button's Enabled state equal to the flag.
        /// </summary>
        bool БылиИзмененияНаСервере
        {
            get { return былиИзмененияНаСервере; }
            set
            {
                былиИзмененияНаСервере = value;
                toolBarButton_Save.Enabled = былиИзмененияНаСервере;
            }
        }

        /// <summary>
        /// Init reads ImageList and the service properties when it runs, and registers them as
        /// services on the user list. They must therefore be assigned before Init, or null gets
        /// registered.
        /// </summary>
        public ImageList ImageList { get; set; }
        public CommonControls.Dialogs.IMessageBoxManager MessageBoxManager { get; set; }
        public IHotKeysManager HotKeysManager { get; set; }
        public ILogSystem LogSystem { get; set; }
        public IObjectsInspector ObjectsInspector { get; set; }
        public ДиспетчерСерверов ДиспетчерСерверов { get; set; }
        /// <summary>
        /// Created in Init from the finished list array and this dialog. It is subscribed to the
        /// server's macro-list event only while a server is bound.
        /// </summary>
        ПолучательСпискаМакросов получательСпискаМакросов;

        private System.ComponentModel.IContainer components;
        private Panel panel_Подложка;
        private ToolBar toolBar;
        private ImageList imageList;
        private ToolBarButton toolBarButton_Удалить;
        private SafeTabControl tabControl;
        private TabPage tabPage_Пользовательские;
        private TabPage tabPage_Таймеры;
        private TabPage tabPage_Pins;
        private TabPage tabPage_Контакты;
        private TabPage tabPage_Шлейфы;
        private ToolBarButton toolBarButton_New;
        private TabPage tabPage_Все;
        private ToolBarButton toolBarButton_Save;
        private TabPage закладка_камеры;
        private ListViewEx.ListViewEx listView_списокКамер;
        private ColumnHeaderEx columnHeaderEx_камерыИсточник;
        private ColumnHeaderEx columnHeaderEx_камерыЗоны;
        private ColumnHeaderEx columnHeaderEx_камерыПараметр;
        private ColumnHeaderEx columnHeaderEx_камерыМакрос;
        private ColumnHeaderEx columnHeaderEx_камерыПоведение;
        private ListViewEx.ListViewEx listView_списокКонтактов;
        private ColumnHeaderEx columnHeaderEx_контактыИсточник;
        private ColumnHeaderEx columnHeaderEx_контактыПараметр;
        private ColumnHeaderEx columnHeaderEx_контактыМакрос;
        private ColumnHeaderEx columnHeaderEx_контактыПоведение;
        private ListViewEx.ListViewEx listView_списокТаймеров;
        private ColumnHeaderEx columnHeaderEx_таймерыВремя;
        private ColumnHeaderEx columnHeaderEx_таймерыПериод;
        private ColumnHeaderEx columnHeaderEx_таймерыМакрос;
        private ColumnHeaderEx columnHeaderEx_таймерыПоведение;
        private ListViewEx.ListViewEx listView_списокПользовательских;
        private ColumnHeaderEx columnHeaderEx_пользКлавиша;
        private ColumnHeaderEx columnHeaderEx_пользПрава;
        private ColumnHeaderEx columnHeaderEx_пользМакрос;
        private ColumnHeaderEx columnHeaderEx_пользПоведение;
        private ListViewEx.ListViewEx listView_списокШлейфов;
        private ColumnHeaderEx columnHeaderEx_шлейфыИсточник;
        private ColumnHeaderEx columnHeaderEx_шлейфыПараметр;
        private ColumnHeaderEx columnHeaderEx_шлейфыМакрос;
        private ColumnHeaderEx columnHeaderEx_шлейфыПоведение;
        private ListViewEx.ListViewEx listView_списокПинов;
        private ColumnHeaderEx columnHeaderEx_пиныИсточник;
        private ColumnHeaderEx columnHeaderEx_пиныСобытие;
        private ColumnHeaderEx columnHeaderEx_пиныМакрос;
        private ColumnHeaderEx columnHeaderEx_пиныПоведение;
        private ListViewEx.ListViewEx listView_ОбщийСписок;
        private ColumnHeaderEx columnHeaderEx_всеСобытие;
        private ColumnHeaderEx columnHeaderEx_всеМакрос;
        private ColumnHeaderEx columnHeaderEx_всеПоведение;
        private TabPage tabPage_IPCamsGPIO;
        private ListViewEx.ListViewEx listView_IPCamsGPIO;
        private ColumnHeaderEx columnHeaderEx1;
        private ColumnHeaderEx columnHeaderEx2;
        private ColumnHeaderEx columnHeaderEx3;
        private ColumnHeaderEx columnHeaderEx4;
        private ColumnHeaderEx columnHeaderEx_камерыНомерДетектораАналитики;
        private ColumnHeaderEx columnHeaderEx_камерыТипСобытияАналитики;
        private ColumnHeaderEx columnHeader_Presenter;

        /// <summary>
        /// Builds only the designer controls. Init must still be called before binding, because
        /// привязатьсяКСерверу reads списокЗакладок and списокСписков, which Init creates.
        /// </summary>
        public СписокСобытийДиалог()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call once, after the properties above are assigned and before the first
        /// привязатьсяКСерверу.
        /// </summary>
        public void Init()
        {
            // The Шлейфы tab is removed before the snapshot below, so it is never in
            // списокЗакладок and привязатьсяКСерверу can never add it back.
            tabControl.TabPages.Remove(tabPage_Шлейфы);

            // Drag-and-drop in Windows Forms requires an STA thread, and setting AllowDrop on an
            // MTA thread throws, so dropping is enabled only off MTA.
            bool allowDrop = Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA;
            listView_списокПинов.AllowDrop = allowDrop;
            listView_списокКамер.AllowDrop = allowDrop;
            listView_списокКонтактов.AllowDrop = allowDrop;
            listView_списокШлейфов.AllowDrop = allowDrop;
            listView_IPCamsGPIO.AllowDrop = allowDrop;
            listView_списокПользовательских.AllowDrop = allowDrop;

            // Сохраняем список закладок.
            списокЗакладок = new TabPage[tabControl.TabPages.Count];
            for (int i = 0; i < tabControl.TabPages.Count; i++)
                списокЗакладок[i] = tabControl.TabPages[i];
            // All pages are kept in списокЗакладок and removed from the control;
            // привязатьсяКСерверу then re-adds only those the bound server supports.
            tabControl.TabPages.Clear();

            // Заполняем списокСписков.
            списокСписков = new ListViewEx.ListViewEx[] {
				listView_списокКамер,
				listView_списокКонтактов,
				listView_IPCamsGPIO,
				listView_списокТаймеров,
				listView_списокПользовательских,
				listView_списокШлейфов,
				listView_списокПинов,
				listView_ОбщийСписок
			};

            // This must run after списокСписков is filled, because the composite is built by
            // iterating that array.
            настроитьРаботуОбщегоСписка();
            // ПолучательСпискаМакросов receives the final array, including the common list, so
            // списокСписков must be filled before it is created.
            получательСпискаМакросов = new ПолучательСпискаМакросов(списокСписков, this);

            // Every list, the common one included, refreshes the toolbar when its selection
            // changes, so Delete tracks the selection on the visible tab.
            foreach (ListViewEx.ListViewEx lv in списокСписков)
                lv.SelectedIndexChanged += listView_SelectedIndexChanged;

            foreach (ListViewEx.ListViewEx lv in списокСписков)
                lv.SmallImageList = ImageList;

            // These four services are added to the user-event list only; the other lists get no
            // services here.
            listView_списокПользовательских.AddService(typeof(IHotKeysManager), HotKeysManager);
            listView_списокПользовательских.AddService(typeof(ДиспетчерСерверов), ДиспетчерСерверов);
            listView_списокПользовательских.AddService(typeof(IObjectsInspector), ObjectsInspector);
            listView_списокПользовательских.AddService(typeof(ImageList), ImageList);

            // Both the timer list and the common list trigger the timer check. The handler scans
            // the item list of whichever list raised the change, and the common list also holds
            // the timer rows.
            listView_списокТаймеров.Items.ListChanged += TimersListChanged;
            listView_ОбщийСписок.Items.ListChanged += TimersListChanged;
            listView_ОбщийСписок.ShowItemToolTips =
            listView_списокТаймеров.ShowItemToolTips = true;
        }

        /// <summary>
        /// Written only by TimersListChanged. применить reads it after a save to decide whether to
        /// log the timer warning.
        /// </summary>
        bool IsInvalidTimersEventsDetected;

        /// <summary>
        /// Example: three timers share a TimeDescriptor and the first starts at 08:00. The first
        /// keeps WindowText, image 38 and an empty tooltip. The other two turn gray, get image 55
        /// and the duplicate tooltip, and the flag becomes true.
        /// </summary>
        void TimersListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
        {
            // The flag is recomputed from scratch on every change of the timer or common list. It
            // is read by применить only to log a warning, and saving is not blocked.
            IsInvalidTimersEventsDetected = false;

            var timerEvents = sender.ListView.ListViewItems.Cast<ListViewExItem>()
                .Select(i => new { Item = i, Event = i.Instance as СобытиеПоТаймеру })
                .Where(i => i.Event != null)
                .ToArray();
            // With no timer events the flag stays false and no item styling is touched.
            if (!timerEvents.Any())
                return;

            // UseItemStyleForSubItems makes ForeColor apply to the whole row. When both conditions
            // hold, the duplicate tooltip wins over the late-start tooltip.
            Action<ListViewExItem, bool, bool> SetItemError = (item, isDouble, isOvertime) =>
            {
                item.UseItemStyleForSubItems = true;
                item.ForeColor = isDouble || isOvertime ? SystemColors.GrayText : SystemColors.WindowText;
                // Image 55 marks an item in error and 38 a normal timer item; both indexes refer
                // to the shared ImageList assigned in Init.
                item.ImageIndex = isDouble || isOvertime ? 55 : 38;
                item.ToolTipText = isDouble
                    ? "Нельзя назначать события на одно и то же временя с одной и той же периодичностью."
                    : isOvertime
                        ? "Нельзя назначать события после 23:59:45."
                        : string.Empty;
            };
            // Timer events with the same TimeDescriptor collide. The first in each group is marked
            // only for a late start; every further one is marked as a duplicate. A start after
            // 23:59:45 marks the whole group as overtime.
            foreach (var group in timerEvents.GroupBy(i => i.Event.TimeDescriptor))
            {
                // Only the first event's Время decides the late start for the whole group. The
                // comparison is inclusive, so a start at exactly 23:59:45 counts as normal and
                // 23:59:46 does not.
                var withCollisionEvent = group.First();
                bool isNormalStart = withCollisionEvent.Event.Время <= new TimeSpan(23, 59, 45);
                SetItemError(withCollisionEvent.Item, false, !isNormalStart);

                // isCollision is true for every item reached by the inner loop, since Skip(1)
                // yields nothing when the group has one member.
                bool isCollision = group.Count() > 1;
                foreach (var collision in group.Skip(1))
                    SetItemError(collision.Item, isCollision, !isNormalStart);

                // The flag accumulates with OR over all groups, so one bad group is enough to set
                // it.
                IsInvalidTimersEventsDetected |= isCollision || !isNormalStart;
            }
        }

        private void настроитьРаботуОбщегоСписка()
        {
            // The common list's collection is a composite over every other list's Items, so it
            // holds no items of its own. It is therefore skipped wherever events are disposed,
            // cleared or encoded, because touching it would act on each event twice.
            IListViewExItemCollection[] allListControls = new IListViewExItemCollection[списокСписков.Length - 1];
            // The array has Length - 1 slots, which requires listView_ОбщийСписок to appear
            // exactly once in списокСписков. With a second copy or none, the index would run past
            // the end.
            int currentItem = 0;
            foreach (ListViewEx.ListViewEx listView in списокСписков)
                if (listView != listView_ОбщийСписок)
                    allListControls[currentItem++] = listView.Items;

            // The common list's own ListViewItems is passed to the composite, so rows added to any
            // child collection are presented through the common list.
            listView_ОбщийСписок.Items = new ListViewExItemCollectionComposite(listView_ОбщийСписок, allListControls, listView_ОбщийСписок.ListViewItems);
        }

        public void привязатьсяКСерверу(Сервер сервер)
        {
            // Rebinding first unbinds the current server. If the user cancels the save question,
            // the dialog stays on the old server and nothing changes.
            if (this.сервер != null)
                if (!отвязатьсяОтСервера())
                    return;
            // The new server is stored before any window or tab decision below, because all of
            // them read it.
            this.сервер = сервер;
            // A width of -2 auto-sizes the column to its header and 0 hides it; the zone column is
            // shown only when some camera IsHLorD7.
            columnHeaderEx_камерыЗоны.Width = сервер.Видеоустройства.Any(cam => cam.IsHLorD7) ? -2 : 0;
            // The two analytics columns share one width. They appear only when the server version
            // supports analytics in macros and at least one of its video devices is IP.
            int analysticsColumnWidth = 
                (сервер.Версия.IsVideoAnalyticsInMacrosSupported && сервер.Видеоустройства.Any(cam => cam.IsIP))
                ? -2 : 0;
            columnHeaderEx_камерыТипСобытияАналитики.Width = analysticsColumnWidth;
            columnHeaderEx_камерыНомерДетектораАналитики.Width = analysticsColumnWidth;
            foreach (TabPage tabPage in списокЗакладок)
            {
                // A tab is shown if the server is configurable, except the user tab, which is
                // always allowed. Alarm inputs need IODevices, pins need at least one IАдам
                // controller, and IP-device inputs need server support.
                bool needAdd = (сервер.МожемНастраивать || tabPage == tabPage_Пользовательские)
                    && !(tabPage == tabPage_Контакты && сервер.IODevices == null)
                    && !(tabPage == tabPage_Pins && !(сервер.IODevices != null && сервер.IODevices.Контроллёры.OfType<IАдам>().Any()));
                
                // The IP-device input tab additionally requires Поддерживаем_IPCamGPIO in the
                // server version.
                needAdd = needAdd && !(tabPage == tabPage_IPCamsGPIO && !сервер.Версия.Поддерживаем_IPCamGPIO);
                
                // TabPages.Add appends, so a page that becomes needed on a later binding is placed
                // after pages that stayed from the previous server.
                if (needAdd && !tabControl.TabPages.Contains(tabPage))
                    tabControl.TabPages.Add(tabPage);
                else if (!needAdd && tabControl.TabPages.Contains(tabPage))
                    tabControl.TabPages.Remove(tabPage);
            }

            // Очищаем списки
            foreach (var item in списокСписков)
            {
                // The clear happens while Items_ListChanged is not subscribed, so it does not mark
                // the list as changed. Subscription happens only after the server's list arrives.
                Items_Clear(item);
                // The placeholder stays visible until заполнитьСписок runs, which blanks
                // EmptyMessage on every list before adding rows.
                item.EmptyMessage = "[ ЗАГРУЗКА ]";
            }
            // Подписываемся на событие.
            сервер.ПолучилиСписокСобытий += сервер_ПолучилиСписокСобытий;
            // Загружаем список событий.
            получательСпискаМакросов.СписокМакросов = сервер.СписокМакросов;
            сервер.ПолучилиСписокМакросов += получательСпискаМакросов.сервер_ПолучилиСписокМакросов;

            // Loading is asynchronous, and the lists keep showing the loading message until
            // сервер_ПолучилиСписокСобытий fills them.
            сервер.получитьСписокСобытий();

            // Buttons are recomputed for the new server, since МожемНастраивать and the selected
            // tab decide New and Delete.
            ОбновитьКнопки();
        }

        /// <summary>
        /// Returns false only when the user answers Cancel; in that case the server stays bound and
        /// nothing is cleared. With no server bound it returns true immediately.
        /// </summary>
        public bool отвязатьсяОтСервера()
        {
            if (сервер == null)
                return true;

            // The question is asked only when saving is possible; otherwise unsaved edits are
            // dropped without a prompt.
            if (БылиИзмененияНаСервере && сервер.МожемНастраивать && сервер.Соединен)
            {
                // Yes saves through применить before the lists are torn down, No discards the
                // edits, and Cancel aborts the unbind.
                DialogResult question = MessageBoxManager.Question("Список событий изменён. Сохранить изменения?", "Сохранить изменения?", MessageBoxButtons.YesNoCancel);
                if (question == DialogResult.Yes)
                    применить();
                else if (question == DialogResult.Cancel)
                    return false;
            }

            // Закрываем все списки.
            foreach (ListViewEx.ListViewEx listView in списокСписков)
            {
                // Unsubscribing before the clear keeps the removal from flagging changes on a
                // server that is being released.
                listView.Items.ListChanged -= Items_ListChanged;
                if (listView != listView_ОбщийСписок)
                {
                    // Each event is detached from событие_EventChange before Dispose, so a
                    // disposed event can no longer refresh rows in the lists.
                    foreach (Event евент in listView.Items)
                    {
                        евент.EventChange -= событие_EventChange;
                        евент.Dispose();
                    }
                    Items_Clear(listView);
                }
            }

            ОбновитьКнопки();

            // Отписываемся от события.
            сервер.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;
            // Сервер больше не нужен.
            сервер.ПолучилиСписокМакросов -= получательСпискаМакросов.сервер_ПолучилиСписокМакросов;
            // With the field null, a list that arrives later through BeginInvoke is dropped by the
            // null check in заполнитьСписок.
            сервер = null;
            return true;
        }

        private static void Items_Clear(System.Windows.Forms.ListView listView)
        {
            listView.Items.Clear();
            // After Clear, items are removed one by one until the count is zero, as a fallback for
            // ListView versions where Clear leaves items behind.
            while (listView.Items.Count > 0)   // Беда с некоторыми версиями ListView.
                listView.Items.RemoveAt(0);
        }

        /// <summary>
        /// Designer layout. Tab pages are added here in the order Все, Пользовательские, Pins,
        /// Таймеры, камеры, Контакты, Шлейфы, IPCamsGPIO, and that order becomes the order of
        /// списокЗакладок. Every toolbar button starts disabled, and the drag handlers and
        /// tab-change handler are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(СписокСобытийДиалог));
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.tabControl = new MyMenu.SafeTabControl();
            this.tabPage_Все = new System.Windows.Forms.TabPage();
            this.listView_ОбщийСписок = new ListViewEx.ListViewEx();
            this.columnHeaderEx_всеСобытие = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_всеМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_всеПоведение = new ListViewEx.ColumnHeaderEx();
            this.tabPage_Пользовательские = new System.Windows.Forms.TabPage();
            this.listView_списокПользовательских = new ListViewEx.ListViewEx();
            this.columnHeaderEx_пользКлавиша = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_пользПрава = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_пользМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_пользПоведение = new ListViewEx.ColumnHeaderEx();
            this.columnHeader_Presenter = new ListViewEx.ColumnHeaderEx();
            this.tabPage_Pins = new System.Windows.Forms.TabPage();
            this.listView_списокПинов = new ListViewEx.ListViewEx();
            this.columnHeaderEx_пиныИсточник = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_пиныСобытие = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_пиныМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_пиныПоведение = new ListViewEx.ColumnHeaderEx();
            this.tabPage_Таймеры = new System.Windows.Forms.TabPage();
            this.listView_списокТаймеров = new ListViewEx.ListViewEx();
            this.columnHeaderEx_таймерыВремя = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_таймерыПериод = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_таймерыМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_таймерыПоведение = new ListViewEx.ColumnHeaderEx();
            this.закладка_камеры = new System.Windows.Forms.TabPage();
            this.listView_списокКамер = new ListViewEx.ListViewEx();
            this.columnHeaderEx_камерыИсточник = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_камерыПараметр = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_камерыНомерДетектораАналитики = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_камерыТипСобытияАналитики = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_камерыЗоны = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_камерыМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_камерыПоведение = new ListViewEx.ColumnHeaderEx();
            this.tabPage_Контакты = new System.Windows.Forms.TabPage();
            this.listView_списокКонтактов = new ListViewEx.ListViewEx();
            this.columnHeaderEx_контактыИсточник = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_контактыПараметр = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_контактыМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_контактыПоведение = new ListViewEx.ColumnHeaderEx();
            this.tabPage_Шлейфы = new System.Windows.Forms.TabPage();
            this.listView_списокШлейфов = new ListViewEx.ListViewEx();
            this.columnHeaderEx_шлейфыИсточник = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_шлейфыПараметр = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_шлейфыМакрос = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_шлейфыПоведение = new ListViewEx.ColumnHeaderEx();
            this.tabPage_IPCamsGPIO = new System.Windows.Forms.TabPage();
            this.listView_IPCamsGPIO = new ListViewEx.ListViewEx();
            this.columnHeaderEx1 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx2 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx3 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx4 = new ListViewEx.ColumnHeaderEx();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButton_New = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Удалить = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Save = new System.Windows.Forms.ToolBarButton();
            this.panel_Подложка.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage_Все.SuspendLayout();
            this.tabPage_Пользовательские.SuspendLayout();
            this.tabPage_Pins.SuspendLayout();
            this.tabPage_Таймеры.SuspendLayout();
            this.закладка_камеры.SuspendLayout();
            this.tabPage_Контакты.SuspendLayout();
            this.tabPage_Шлейфы.SuspendLayout();
            this.tabPage_IPCamsGPIO.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.tabControl);
            this.panel_Подложка.Controls.Add(this.toolBar);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(648, 304);
            this.panel_Подложка.TabIndex = 1;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPage_Все);
            this.tabControl.Controls.Add(this.tabPage_Пользовательские);
            this.tabControl.Controls.Add(this.tabPage_Pins);
            this.tabControl.Controls.Add(this.tabPage_Таймеры);
            this.tabControl.Controls.Add(this.закладка_камеры);
            this.tabControl.Controls.Add(this.tabPage_Контакты);
            this.tabControl.Controls.Add(this.tabPage_Шлейфы);
            this.tabControl.Controls.Add(this.tabPage_IPCamsGPIO);
            this.tabControl.ImageList = this.imageList;
            this.tabControl.Location = new System.Drawing.Point(0, 28);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(644, 264);
            this.tabControl.TabIndex = 11;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPage_Все
            // 
            this.tabPage_Все.Controls.Add(this.listView_ОбщийСписок);
            this.tabPage_Все.Location = new System.Drawing.Point(4, 23);
            this.tabPage_Все.Name = "tabPage_Все";
            this.tabPage_Все.Size = new System.Drawing.Size(636, 237);
            this.tabPage_Все.TabIndex = 6;
            this.tabPage_Все.Text = "Все";
            // 
            // listView_ОбщийСписок
            // 
            this.listView_ОбщийСписок.AllowColumnReorder = true;
            this.listView_ОбщийСписок.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_всеСобытие,
            this.columnHeaderEx_всеМакрос,
            this.columnHeaderEx_всеПоведение});
            this.listView_ОбщийСписок.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_ОбщийСписок.FullRowSelect = true;
            this.listView_ОбщийСписок.GridLines = true;
            this.listView_ОбщийСписок.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_ОбщийСписок.HideSelection = false;
            this.listView_ОбщийСписок.Location = new System.Drawing.Point(0, 0);
            this.listView_ОбщийСписок.Name = "listView_ОбщийСписок";
            this.listView_ОбщийСписок.Size = new System.Drawing.Size(636, 237);
            this.listView_ОбщийСписок.TabIndex = 0;
            this.listView_ОбщийСписок.UseCompatibleStateImageBehavior = false;
            this.listView_ОбщийСписок.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderEx_всеСобытие
            // 
            this.columnHeaderEx_всеСобытие.PropertyName = "";
            this.columnHeaderEx_всеСобытие.Text = "Событие";
            this.columnHeaderEx_всеСобытие.ToolTipText = "";
            this.columnHeaderEx_всеСобытие.Width = 320;
            // 
            // columnHeaderEx_всеМакрос
            // 
            this.columnHeaderEx_всеМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_всеМакрос.Text = "Макрос";
            this.columnHeaderEx_всеМакрос.ToolTipText = "";
            this.columnHeaderEx_всеМакрос.Width = 100;
            // 
            // columnHeaderEx_всеПоведение
            // 
            this.columnHeaderEx_всеПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_всеПоведение.Text = "Поведение";
            this.columnHeaderEx_всеПоведение.ToolTipText = "";
            this.columnHeaderEx_всеПоведение.Width = 80;
            // 
            // tabPage_Пользовательские
            // 
            this.tabPage_Пользовательские.Controls.Add(this.listView_списокПользовательских);
            this.tabPage_Пользовательские.ImageIndex = 0;
            this.tabPage_Пользовательские.Location = new System.Drawing.Point(4, 23);
            this.tabPage_Пользовательские.Name = "tabPage_Пользовательские";
            this.tabPage_Пользовательские.Size = new System.Drawing.Size(636, 237);
            this.tabPage_Пользовательские.TabIndex = 0;
            this.tabPage_Пользовательские.Text = "Пользовательские";
            // 
            // listView_списокПользовательских
            // 
            this.listView_списокПользовательских.AllowColumnReorder = true;
            this.listView_списокПользовательских.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_пользКлавиша,
            this.columnHeaderEx_пользПрава,
            this.columnHeaderEx_пользМакрос,
            this.columnHeaderEx_пользПоведение,
            this.columnHeader_Presenter});
            this.listView_списокПользовательских.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_списокПользовательских.FullRowSelect = true;
            this.listView_списокПользовательских.GridLines = true;
            this.listView_списокПользовательских.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_списокПользовательских.HideSelection = false;
            this.listView_списокПользовательских.Location = new System.Drawing.Point(0, 0);
            this.listView_списокПользовательских.Name = "listView_списокПользовательских";
            this.listView_списокПользовательских.Size = new System.Drawing.Size(636, 237);
            this.listView_списокПользовательских.TabIndex = 0;
            this.listView_списокПользовательских.UseCompatibleStateImageBehavior = false;
            this.listView_списокПользовательских.View = System.Windows.Forms.View.Details;
            this.listView_списокПользовательских.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_списокПользовательских_DragDrop);
            this.listView_списокПользовательских.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_списокПользовательских_DragEnter);
            // 
            // columnHeaderEx_пользКлавиша
            // 
            this.columnHeaderEx_пользКлавиша.PropertyName = "ГорячаяКлавиша";
            this.columnHeaderEx_пользКлавиша.Text = "Клавиша";
            this.columnHeaderEx_пользКлавиша.ToolTipText = "";
            this.columnHeaderEx_пользКлавиша.Width = 97;
            // 
            // columnHeaderEx_пользПрава
            // 
            this.columnHeaderEx_пользПрава.PropertyName = "Права";
            this.columnHeaderEx_пользПрава.Text = "Права";
            this.columnHeaderEx_пользПрава.ToolTipText = "";
            this.columnHeaderEx_пользПрава.Width = 99;
            // 
            // columnHeaderEx_пользМакрос
            // 
            this.columnHeaderEx_пользМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_пользМакрос.Text = "Макрос";
            this.columnHeaderEx_пользМакрос.ToolTipText = "";
            this.columnHeaderEx_пользМакрос.Width = 112;
            // 
            // columnHeaderEx_пользПоведение
            // 
            this.columnHeaderEx_пользПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_пользПоведение.Text = "Поведение";
            this.columnHeaderEx_пользПоведение.ToolTipText = "";
            this.columnHeaderEx_пользПоведение.Width = 113;
            // 
            // columnHeader_Presenter
            // 
            this.columnHeader_Presenter.PropertyName = "Presenter";
            this.columnHeader_Presenter.Text = "Объект с меню";
            this.columnHeader_Presenter.ToolTipText = "Объект, в контекстное меню которого будет добавлена команда с макросом.";
            this.columnHeader_Presenter.Width = 187;
            // 
            // tabPage_Pins
            // 
            this.tabPage_Pins.Controls.Add(this.listView_списокПинов);
            this.tabPage_Pins.ImageIndex = 3;
            this.tabPage_Pins.Location = new System.Drawing.Point(4, 23);
            this.tabPage_Pins.Name = "tabPage_Pins";
            this.tabPage_Pins.Size = new System.Drawing.Size(636, 237);
            this.tabPage_Pins.TabIndex = 3;
            this.tabPage_Pins.Text = "Контакты";
            // 
            // listView_списокПинов
            // 
            this.listView_списокПинов.AllowColumnReorder = true;
            this.listView_списокПинов.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_пиныИсточник,
            this.columnHeaderEx_пиныСобытие,
            this.columnHeaderEx_пиныМакрос,
            this.columnHeaderEx_пиныПоведение});
            this.listView_списокПинов.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_списокПинов.FullRowSelect = true;
            this.listView_списокПинов.GridLines = true;
            this.listView_списокПинов.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_списокПинов.HideSelection = false;
            this.listView_списокПинов.Location = new System.Drawing.Point(0, 0);
            this.listView_списокПинов.Name = "listView_списокПинов";
            this.listView_списокПинов.Size = new System.Drawing.Size(636, 237);
            this.listView_списокПинов.TabIndex = 1;
            this.listView_списокПинов.UseCompatibleStateImageBehavior = false;
            this.listView_списокПинов.View = System.Windows.Forms.View.Details;
            this.listView_списокПинов.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_Pins_DragDrop);
            this.listView_списокПинов.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_Pins_DragEnter);
            // 
            // columnHeaderEx_пиныИсточник
            // 
            this.columnHeaderEx_пиныИсточник.PropertyName = "Источник";
            this.columnHeaderEx_пиныИсточник.Text = "Пин(ы)";
            this.columnHeaderEx_пиныИсточник.ToolTipText = "";
            this.columnHeaderEx_пиныИсточник.Width = 122;
            // 
            // columnHeaderEx_пиныСобытие
            // 
            this.columnHeaderEx_пиныСобытие.PropertyName = "Замыкание";
            this.columnHeaderEx_пиныСобытие.Text = "Событие";
            this.columnHeaderEx_пиныСобытие.ToolTipText = "";
            this.columnHeaderEx_пиныСобытие.Width = 165;
            // 
            // columnHeaderEx_пиныМакрос
            // 
            this.columnHeaderEx_пиныМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_пиныМакрос.Text = "Макрос";
            this.columnHeaderEx_пиныМакрос.ToolTipText = "";
            this.columnHeaderEx_пиныМакрос.Width = 143;
            // 
            // columnHeaderEx_пиныПоведение
            // 
            this.columnHeaderEx_пиныПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_пиныПоведение.Text = "Поведение";
            this.columnHeaderEx_пиныПоведение.ToolTipText = "";
            this.columnHeaderEx_пиныПоведение.Width = 108;
            // 
            // tabPage_Таймеры
            // 
            this.tabPage_Таймеры.Controls.Add(this.listView_списокТаймеров);
            this.tabPage_Таймеры.ImageIndex = 1;
            this.tabPage_Таймеры.Location = new System.Drawing.Point(4, 23);
            this.tabPage_Таймеры.Name = "tabPage_Таймеры";
            this.tabPage_Таймеры.Size = new System.Drawing.Size(636, 237);
            this.tabPage_Таймеры.TabIndex = 1;
            this.tabPage_Таймеры.Text = "Таймеры";
            // 
            // listView_списокТаймеров
            // 
            this.listView_списокТаймеров.AllowColumnReorder = true;
            this.listView_списокТаймеров.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_таймерыВремя,
            this.columnHeaderEx_таймерыПериод,
            this.columnHeaderEx_таймерыМакрос,
            this.columnHeaderEx_таймерыПоведение});
            this.listView_списокТаймеров.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_списокТаймеров.FullRowSelect = true;
            this.listView_списокТаймеров.GridLines = true;
            this.listView_списокТаймеров.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_списокТаймеров.HideSelection = false;
            this.listView_списокТаймеров.Location = new System.Drawing.Point(0, 0);
            this.listView_списокТаймеров.Name = "listView_списокТаймеров";
            this.listView_списокТаймеров.Size = new System.Drawing.Size(636, 237);
            this.listView_списокТаймеров.TabIndex = 0;
            this.listView_списокТаймеров.UseCompatibleStateImageBehavior = false;
            this.listView_списокТаймеров.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderEx_таймерыВремя
            // 
            this.columnHeaderEx_таймерыВремя.PropertyName = "Время";
            this.columnHeaderEx_таймерыВремя.Text = "Время";
            this.columnHeaderEx_таймерыВремя.ToolTipText = "";
            this.columnHeaderEx_таймерыВремя.Width = 153;
            // 
            // columnHeaderEx_таймерыПериод
            // 
            this.columnHeaderEx_таймерыПериод.PropertyName = "Период";
            this.columnHeaderEx_таймерыПериод.Text = "День";
            this.columnHeaderEx_таймерыПериод.ToolTipText = "";
            this.columnHeaderEx_таймерыПериод.Width = 123;
            // 
            // columnHeaderEx_таймерыМакрос
            // 
            this.columnHeaderEx_таймерыМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_таймерыМакрос.Text = "Макрос";
            this.columnHeaderEx_таймерыМакрос.ToolTipText = "";
            this.columnHeaderEx_таймерыМакрос.Width = 167;
            // 
            // columnHeaderEx_таймерыПоведение
            // 
            this.columnHeaderEx_таймерыПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_таймерыПоведение.Text = "Поведение";
            this.columnHeaderEx_таймерыПоведение.ToolTipText = "";
            this.columnHeaderEx_таймерыПоведение.Width = 103;
            // 
            // закладка_камеры
            // 
            this.закладка_камеры.Controls.Add(this.listView_списокКамер);
            this.закладка_камеры.ImageIndex = 6;
            this.закладка_камеры.Location = new System.Drawing.Point(4, 23);
            this.закладка_камеры.Name = "закладка_камеры";
            this.закладка_камеры.Size = new System.Drawing.Size(636, 237);
            this.закладка_камеры.TabIndex = 7;
            this.закладка_камеры.Text = "Камеры";
            // 
            // listView_списокКамер
            // 
            this.listView_списокКамер.AllowColumnReorder = true;
            this.listView_списокКамер.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_камерыИсточник,
            this.columnHeaderEx_камерыПараметр,
            this.columnHeaderEx_камерыНомерДетектораАналитики,
            this.columnHeaderEx_камерыТипСобытияАналитики,
            this.columnHeaderEx_камерыЗоны,
            this.columnHeaderEx_камерыМакрос,
            this.columnHeaderEx_камерыПоведение});
            this.listView_списокКамер.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_списокКамер.FullRowSelect = true;
            this.listView_списокКамер.GridLines = true;
            this.listView_списокКамер.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_списокКамер.HideSelection = false;
            this.listView_списокКамер.Location = new System.Drawing.Point(0, 0);
            this.listView_списокКамер.Name = "listView_списокКамер";
            this.listView_списокКамер.Size = new System.Drawing.Size(636, 237);
            this.listView_списокКамер.TabIndex = 0;
            this.listView_списокКамер.UseCompatibleStateImageBehavior = false;
            this.listView_списокКамер.View = System.Windows.Forms.View.Details;
            this.listView_списокКамер.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_Камеры_DragDrop);
            this.listView_списокКамер.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_Камеры_DragEnter);
            // 
            // columnHeaderEx_камерыИсточник
            // 
            this.columnHeaderEx_камерыИсточник.PropertyName = "Источник";
            this.columnHeaderEx_камерыИсточник.Text = "Камеры";
            this.columnHeaderEx_камерыИсточник.ToolTipText = "";
            this.columnHeaderEx_камерыИсточник.Width = 139;
            // 
            // columnHeaderEx_камерыПараметр
            // 
            this.columnHeaderEx_камерыПараметр.PropertyName = "Параметр";
            this.columnHeaderEx_камерыПараметр.Text = "Событие";
            this.columnHeaderEx_камерыПараметр.ToolTipText = "";
            this.columnHeaderEx_камерыПараметр.Width = 131;
            // 
            // columnHeaderEx_камерыНомерДетектораАналитики
            // 
            this.columnHeaderEx_камерыНомерДетектораАналитики.PropertyName = "AnalyticsEventType";
            this.columnHeaderEx_камерыНомерДетектораАналитики.Text = "Тип события аналитики";
            this.columnHeaderEx_камерыНомерДетектораАналитики.ToolTipText = "";
            this.columnHeaderEx_камерыНомерДетектораАналитики.Width = 165;
            // 
            // columnHeaderEx_камерыТипСобытияАналитики
            // 
            this.columnHeaderEx_камерыТипСобытияАналитики.PropertyName = "AnaliticsStart";
            this.columnHeaderEx_камерыТипСобытияАналитики.Text = "Состояние события аналитики";
            this.columnHeaderEx_камерыТипСобытияАналитики.ToolTipText = "";
            this.columnHeaderEx_камерыТипСобытияАналитики.Width = 174;
            // 
            // columnHeaderEx_камерыЗоны
            // 
            this.columnHeaderEx_камерыЗоны.PropertyName = "Зоны";
            this.columnHeaderEx_камерыЗоны.Text = "Зоны";
            this.columnHeaderEx_камерыЗоны.ToolTipText = "";
            this.columnHeaderEx_камерыЗоны.Width = 134;
            // 
            // columnHeaderEx_камерыМакрос
            // 
            this.columnHeaderEx_камерыМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_камерыМакрос.Text = "Макрос";
            this.columnHeaderEx_камерыМакрос.ToolTipText = "";
            this.columnHeaderEx_камерыМакрос.Width = 126;
            // 
            // columnHeaderEx_камерыПоведение
            // 
            this.columnHeaderEx_камерыПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_камерыПоведение.Text = "Поведение";
            this.columnHeaderEx_камерыПоведение.ToolTipText = "";
            this.columnHeaderEx_камерыПоведение.Width = 85;
            // 
            // tabPage_Контакты
            // 
            this.tabPage_Контакты.Controls.Add(this.listView_списокКонтактов);
            this.tabPage_Контакты.ImageIndex = 5;
            this.tabPage_Контакты.Location = new System.Drawing.Point(4, 23);
            this.tabPage_Контакты.Name = "tabPage_Контакты";
            this.tabPage_Контакты.Size = new System.Drawing.Size(636, 237);
            this.tabPage_Контакты.TabIndex = 4;
            this.tabPage_Контакты.Text = "Тревожные входы";
            // 
            // listView_списокКонтактов
            // 
            this.listView_списокКонтактов.AllowColumnReorder = true;
            this.listView_списокКонтактов.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_контактыИсточник,
            this.columnHeaderEx_контактыПараметр,
            this.columnHeaderEx_контактыМакрос,
            this.columnHeaderEx_контактыПоведение});
            this.listView_списокКонтактов.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_списокКонтактов.FullRowSelect = true;
            this.listView_списокКонтактов.GridLines = true;
            this.listView_списокКонтактов.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_списокКонтактов.HideSelection = false;
            this.listView_списокКонтактов.Location = new System.Drawing.Point(0, 0);
            this.listView_списокКонтактов.Name = "listView_списокКонтактов";
            this.listView_списокКонтактов.Size = new System.Drawing.Size(636, 237);
            this.listView_списокКонтактов.TabIndex = 0;
            this.listView_списокКонтактов.UseCompatibleStateImageBehavior = false;
            this.listView_списокКонтактов.View = System.Windows.Forms.View.Details;
            this.listView_списокКонтактов.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_Контакты_DragDrop);
            this.listView_списокКонтактов.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_Контакты_DragEnter);
            // 
            // columnHeaderEx_контактыИсточник
            // 
            this.columnHeaderEx_контактыИсточник.PropertyName = "Источник";
            this.columnHeaderEx_контактыИсточник.Text = "Контакт";
            this.columnHeaderEx_контактыИсточник.ToolTipText = "";
            this.columnHeaderEx_контактыИсточник.Width = 155;
            // 
            // columnHeaderEx_контактыПараметр
            // 
            this.columnHeaderEx_контактыПараметр.PropertyName = "Замыкание";
            this.columnHeaderEx_контактыПараметр.Text = "Событие";
            this.columnHeaderEx_контактыПараметр.ToolTipText = "";
            this.columnHeaderEx_контактыПараметр.Width = 121;
            // 
            // columnHeaderEx_контактыМакрос
            // 
            this.columnHeaderEx_контактыМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_контактыМакрос.Text = "Макрос";
            this.columnHeaderEx_контактыМакрос.ToolTipText = "";
            this.columnHeaderEx_контактыМакрос.Width = 152;
            // 
            // columnHeaderEx_контактыПоведение
            // 
            this.columnHeaderEx_контактыПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_контактыПоведение.Text = "Поведение";
            this.columnHeaderEx_контактыПоведение.ToolTipText = "";
            this.columnHeaderEx_контактыПоведение.Width = 109;
            // 
            // tabPage_Шлейфы
            // 
            this.tabPage_Шлейфы.Controls.Add(this.listView_списокШлейфов);
            this.tabPage_Шлейфы.ImageIndex = 4;
            this.tabPage_Шлейфы.Location = new System.Drawing.Point(4, 23);
            this.tabPage_Шлейфы.Name = "tabPage_Шлейфы";
            this.tabPage_Шлейфы.Size = new System.Drawing.Size(636, 237);
            this.tabPage_Шлейфы.TabIndex = 5;
            this.tabPage_Шлейфы.Text = "Шлейфы";
            // 
            // listView_списокШлейфов
            // 
            this.listView_списокШлейфов.AllowColumnReorder = true;
            this.listView_списокШлейфов.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_шлейфыИсточник,
            this.columnHeaderEx_шлейфыПараметр,
            this.columnHeaderEx_шлейфыМакрос,
            this.columnHeaderEx_шлейфыПоведение});
            this.listView_списокШлейфов.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_списокШлейфов.FullRowSelect = true;
            this.listView_списокШлейфов.GridLines = true;
            this.listView_списокШлейфов.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_списокШлейфов.HideSelection = false;
            this.listView_списокШлейфов.Location = new System.Drawing.Point(0, 0);
            this.listView_списокШлейфов.Name = "listView_списокШлейфов";
            this.listView_списокШлейфов.Size = new System.Drawing.Size(636, 237);
            this.listView_списокШлейфов.TabIndex = 0;
            this.listView_списокШлейфов.UseCompatibleStateImageBehavior = false;
            this.listView_списокШлейфов.View = System.Windows.Forms.View.Details;
            this.listView_списокШлейфов.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_Шлейфы_DragDrop);
            this.listView_списокШлейфов.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_Шлейфы_DragEnter);
            // 
            // columnHeaderEx_шлейфыИсточник
            // 
            this.columnHeaderEx_шлейфыИсточник.PropertyName = "Источник";
            this.columnHeaderEx_шлейфыИсточник.Text = "Источник";
            this.columnHeaderEx_шлейфыИсточник.ToolTipText = "";
            this.columnHeaderEx_шлейфыИсточник.Width = 145;
            // 
            // columnHeaderEx_шлейфыПараметр
            // 
            this.columnHeaderEx_шлейфыПараметр.PropertyName = "событиеШлейфа";
            this.columnHeaderEx_шлейфыПараметр.Text = "Событие";
            this.columnHeaderEx_шлейфыПараметр.ToolTipText = "";
            this.columnHeaderEx_шлейфыПараметр.Width = 131;
            // 
            // columnHeaderEx_шлейфыМакрос
            // 
            this.columnHeaderEx_шлейфыМакрос.PropertyName = "Макрос";
            this.columnHeaderEx_шлейфыМакрос.Text = "Макрос";
            this.columnHeaderEx_шлейфыМакрос.ToolTipText = "";
            this.columnHeaderEx_шлейфыМакрос.Width = 120;
            // 
            // columnHeaderEx_шлейфыПоведение
            // 
            this.columnHeaderEx_шлейфыПоведение.PropertyName = "Поведение";
            this.columnHeaderEx_шлейфыПоведение.Text = "Поведение";
            this.columnHeaderEx_шлейфыПоведение.ToolTipText = "";
            this.columnHeaderEx_шлейфыПоведение.Width = 142;
            // 
            // tabPage_IPCamsGPIO
            // 
            this.tabPage_IPCamsGPIO.Controls.Add(this.listView_IPCamsGPIO);
            this.tabPage_IPCamsGPIO.ImageIndex = 5;
            this.tabPage_IPCamsGPIO.Location = new System.Drawing.Point(4, 23);
            this.tabPage_IPCamsGPIO.Name = "tabPage_IPCamsGPIO";
            this.tabPage_IPCamsGPIO.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_IPCamsGPIO.Size = new System.Drawing.Size(636, 237);
            this.tabPage_IPCamsGPIO.TabIndex = 8;
            this.tabPage_IPCamsGPIO.Text = "Тревожные входы IP-устройств";
            this.tabPage_IPCamsGPIO.UseVisualStyleBackColor = true;
            // 
            // listView_IPCamsGPIO
            // 
            this.listView_IPCamsGPIO.AllowColumnReorder = true;
            this.listView_IPCamsGPIO.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx1,
            this.columnHeaderEx2,
            this.columnHeaderEx3,
            this.columnHeaderEx4});
            this.listView_IPCamsGPIO.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_IPCamsGPIO.FullRowSelect = true;
            this.listView_IPCamsGPIO.GridLines = true;
            this.listView_IPCamsGPIO.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_IPCamsGPIO.HideSelection = false;
            this.listView_IPCamsGPIO.Location = new System.Drawing.Point(3, 3);
            this.listView_IPCamsGPIO.Name = "listView_IPCamsGPIO";
            this.listView_IPCamsGPIO.Size = new System.Drawing.Size(630, 231);
            this.listView_IPCamsGPIO.TabIndex = 1;
            this.listView_IPCamsGPIO.UseCompatibleStateImageBehavior = false;
            this.listView_IPCamsGPIO.View = System.Windows.Forms.View.Details;
            this.listView_IPCamsGPIO.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_IPCamsGPIO_DragDrop);
            this.listView_IPCamsGPIO.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_IPCamsGPIO_DragEnter);
            // 
            // columnHeaderEx1
            // 
            this.columnHeaderEx1.PropertyName = "Источник";
            this.columnHeaderEx1.Text = "Контакт";
            this.columnHeaderEx1.ToolTipText = "";
            this.columnHeaderEx1.Width = 155;
            // 
            // columnHeaderEx2
            // 
            this.columnHeaderEx2.PropertyName = "Замыкание";
            this.columnHeaderEx2.Text = "Событие";
            this.columnHeaderEx2.ToolTipText = "";
            this.columnHeaderEx2.Width = 121;
            // 
            // columnHeaderEx3
            // 
            this.columnHeaderEx3.PropertyName = "Макрос";
            this.columnHeaderEx3.Text = "Макрос";
            this.columnHeaderEx3.ToolTipText = "";
            this.columnHeaderEx3.Width = 152;
            // 
            // columnHeaderEx4
            // 
            this.columnHeaderEx4.PropertyName = "Поведение";
            this.columnHeaderEx4.Text = "Поведение";
            this.columnHeaderEx4.ToolTipText = "";
            this.columnHeaderEx4.Width = 109;
            // 
            // imageList
            // 
            this.imageList.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream"));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            // 
            // toolBar
            // 
            this.toolBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.toolBar.AutoSize = false;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton_New,
            this.toolBarButton_Удалить,
            this.toolBarButton_Save});
            this.toolBar.Divider = false;
            this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.Location = new System.Drawing.Point(2, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(640, 26);
            this.toolBar.TabIndex = 7;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButton_New
            // 
            this.toolBarButton_New.Enabled = false;
            this.toolBarButton_New.ImageIndex = 7;
            this.toolBarButton_New.Name = "toolBarButton_New";
            this.toolBarButton_New.ToolTipText = "Новое событие";
            // 
            // toolBarButton_Удалить
            // 
            this.toolBarButton_Удалить.Enabled = false;
            this.toolBarButton_Удалить.ImageIndex = 2;
            this.toolBarButton_Удалить.Name = "toolBarButton_Удалить";
            this.toolBarButton_Удалить.ToolTipText = "Удалить событие";
            // 
            // toolBarButton_Save
            // 
            this.toolBarButton_Save.Enabled = false;
            this.toolBarButton_Save.ImageIndex = 8;
            this.toolBarButton_Save.Name = "toolBarButton_Save";
            this.toolBarButton_Save.ToolTipText = "Сохранить изменения";
            // 
            // СписокСобытийДиалог
            // 
            this.Controls.Add(this.panel_Подложка);
            this.Name = "СписокСобытийДиалог";
            this.Size = new System.Drawing.Size(648, 304);
            this.panel_Подложка.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPage_Все.ResumeLayout(false);
            this.tabPage_Пользовательские.ResumeLayout(false);
            this.tabPage_Pins.ResumeLayout(false);
            this.tabPage_Таймеры.ResumeLayout(false);
            this.закладка_камеры.ResumeLayout(false);
            this.tabPage_Контакты.ResumeLayout(false);
            this.tabPage_Шлейфы.ResumeLayout(false);
            this.tabPage_IPCamsGPIO.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The handler unsubscribes from the bound server (this.сервер), not from the sender
        /// argument. One binding therefore consumes a single list, and the next list is taken only
        /// after привязатьсяКСерверу subscribes again.
        /// </summary>
        private void сервер_ПолучилиСписокСобытий(Clients.TControlClient сервер, IEnumerable<SEvent> список)
        {
            // The first list after the dialog asked fills it (the list is also asked for when the server
            // gets ready); a copy, since the connection reads the next list into the same one.
            var привязан = this.сервер;
            if (привязан != null)
                привязан.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;
            заполнитьСписок(список.ToList());
        }

        /// <summary>
        /// Delegate matching заполнитьСписок, used only to re-enter it on the UI thread through
        /// BeginInvoke.
        /// </summary>
        delegate void заполнитьСписокDelegate(IEnumerable<SEvent> список);
        /// <summary>
        /// Called with the server's list after a bind, and by применить with the deduplicated list
        /// it just sent. Both callers expect every list to be empty and unsubscribed from
        /// Items_ListChanged.
        /// </summary>
        private void заполнитьСписок(IEnumerable<SEvent> список)
        {
            // Server events may arrive on a non-UI thread, so the call is marshalled with
            // BeginInvoke. The server may be unbound before it runs, hence the null check below.
            if (InvokeRequired)
            {
                BeginInvoke(new заполнитьСписокDelegate(заполнитьСписок), new object[] { список });
                return;
            }
            if (сервер == null)
                return;

            // Перемещаем в соответствующие списки полученые события.
            foreach (ListViewEx.ListViewEx listView in списокСписков)
                listView.EmptyMessage = string.Empty;

            // Example: a ДС_ТИП_ТАМПЕРRD7 event goes to the camera list, and an EIPCamGPIO event
            // goes to the IP-device input list.
            foreach (SEvent sEvent in список)
            {
                ListViewEx.ListViewEx listView = null;
                // Events of a type not listed below get no list and are skipped; since применить
                // encodes only what is shown, a save drops them from the server.
                if (sEvent.et == EEventType.ДС_ТИП_ПОЛЬЗ)
                    listView = listView_списокПользовательских;
                else if (sEvent.et == EEventType.ДС_ТИП_ТАЙМЕР)
                    listView = listView_списокТаймеров;
                else if (sEvent.et == EEventType.ДС_ТИП_ВИП || sEvent.et == EEventType.ДС_ТИП_ТАМПЕР || sEvent.et == EEventType.ДС_ТИП_ТАМПЕРRD7 || sEvent.et == EEventType.ДС_ТИП_ВИПRD7 || sEvent.et == EEventType.ДС_ТИП_АНАЛИТИКА)
                    listView = listView_списокКамер;
                else if (sEvent.et == EEventType.ДС_ТИП_Pin)
                    listView = listView_списокПинов;
                else if (sEvent.et == EEventType.ДС_ТИП_ТРЕВОГА)
                    listView = listView_списокКонтактов;
                else if (sEvent.et == EEventType.ДС_ТИП_ШЛЕЙФ)
                    listView = listView_списокШлейфов;
                else if (sEvent.et == EEventType.EIPCamGPIO)
                    listView = listView_IPCamsGPIO;

                if (listView != null)
                {
                    // decode turns one SEvent into a collection of Event objects, an ArrayList
                    // given the cast below, bound to this server and the hotkey manager.
                    var events = Event.decode(sEvent, сервер, HotKeysManager);
                    // Iterates a clone because events are removed from the original. A user event
                    // whose required rights exceed the current access level is hidden.
                    foreach (Event invalidEvent in (ArrayList)events.Clone())
                        if (invalidEvent is ПользовательскоеСобытие && ((ПользовательскоеСобытие)invalidEvent).Права > ((ПользовательскоеСобытие)invalidEvent).Уровень_доступа)
                            events.Remove(invalidEvent);
                    // Each shown event is subscribed to событие_EventChange so that its edits
                    // repaint its row. отвязатьсяОтСервера removes this subscription.
                    foreach (Event евент in events)
                    {
                        евент.EventChange += событие_EventChange;
                        listView.Items.Add(евент); // one by one: AddRange tells no one, and the common list shows the rows it is told of
                    }
                }
            }

            // Every fill adds one Items_ListChanged handler per list. Both paths that lead here
            // unsubscribe beforehand: unbinding does so for the bind path, and the dedup branch of
            // применить does so itself. This keeps each list from holding two handlers.
            foreach (ListViewEx.ListViewEx lv in списокСписков)
                lv.Items.ListChanged += Items_ListChanged;
            // A freshly loaded list counts as unchanged; this also clears the flag after the dedup
            // reload in применить.
            БылиИзмененияНаСервере = false;
        }


        /// <summary>
        /// Returns the smallest id ≥ кандидат not used by a user event. With ids 0, 1 and 3
        /// present, calling with 0 returns 2. Recursion depth grows with the run of taken ids.
        /// </summary>
        int найтиСвободныйНомерПользовательскогоСобытия(int кандидат)
        {
            // The foreach casts every item, so the user list must hold only
            // ПользовательскоеСобытие objects. Each recursive step rescans the whole list.
            foreach (ПользовательскоеСобытие macrosEvent in listView_списокПользовательских.Items)
                if (macrosEvent.id == кандидат)
                    return найтиСвободныйНомерПользовательскогоСобытия(кандидат + 1);
            return кандидат;
        }

        /// <summary>
        /// New user event with the lowest free id. Adding it raises ListChanged, which sets the
        /// changed flag once tracking is active.
        /// </summary>
        private void button_Пользователь_Click(object sender, EventArgs e)
        {
            int id = найтиСвободныйНомерПользовательскогоСобытия(0);
            var pEvent = ПользовательскоеСобытие.Новое(сервер, id, HotKeysManager);
            listView_списокПользовательских.Items.Add(pEvent);
            ОбновитьКнопки();
        }

        /// <summary>
        /// New timer event. Adding it also triggers TimersListChanged, which restyles any timer
        /// that collides.
        /// </summary>
        private void button_Timer_Click(object sender, EventArgs e)
        {
            listView_списокТаймеров.Items.Add(СобытиеПоТаймеру.Новое(сервер));
            ОбновитьКнопки();
        }

        /// <summary>
        /// Reached from the Save button and from the Yes answer when unbinding. It does nothing
        /// while the changed flag is false.
        /// </summary>
        private void применить()
        {
            if (БылиИзмененияНаСервере)
            {
                List<SEvent> pEvents = new List<SEvent>();
                // encode appends the SEvent form of each Event to pEvents. The common list is
                // skipped because its rows already come from the other lists.
                foreach (ListViewEx.ListViewEx lv in списокСписков)
                    if (lv != listView_ОбщийСписок)
                        foreach (Event sEvent in lv.Items)
                            ВидеоКлиент.Imp.События.Event.encode(sEvent, pEvents);

                bool invalidEventsDetected = false;
                // Pairwise duplicate scan over encoded events: two entries are duplicates when
                // addr, et and event_arg all match. On a match the later-checked index j is
                // removed and the inner loop breaks, so each i drops at most one duplicate per
                // pass; with three identical entries, one survives after i=0 and i=1 each remove
                // one.
                for (int i = 0; i < pEvents.Count; i++)
                    for (int j = 0; j < pEvents.Count; j++)
                        if (i != j)
                        {
                            SEvent ev1 = pEvents[i];
                            SEvent ev2 = pEvents[j];
                            if (ev1.addr == ev2.addr && ev1.et == ev2.et && ev1.event_arg == ev2.event_arg)
                            {
                                pEvents.RemoveAt(j);
                                invalidEventsDetected = true;
                                break;
                            }
                        }

                // The changed flag stays set when установитьСписокСобытий returns false, so the
                // Save button remains enabled and a later close still asks to save.
                БылиИзмененияНаСервере = !сервер.установитьСписокСобытий(pEvents);

                // Lazy query, enumerated only when SetFor reads it. It casts every item of the
                // user list to ПользовательскоеСобытие.
                IEnumerable<Tuple<int, МаркерИсточника>> linkedWithServerPresenters =
                        listView_списокПользовательских.Items.Cast<ПользовательскоеСобытие>()
                        .Where(e => e.Presenter != null && !e.Presenter.IsEmpty())
                        .Select(e => Tuple.Create(e.id, e.Presenter));


                // Presenter links go to PresentersForServersEventsManager keyed by user event id,
                // so only user events with a non-empty Presenter are passed.
                PresentersForServersEventsManager.SetFor(сервер, linkedWithServerPresenters);

                // A duplicate was found, so the lists are rebuilt from what was actually sent. The
                // message goes to the log as Важное rather than to a dialog.
                if (invalidEventsDetected)
                {
                    string msg = "Некоторые события имели одинаковые аргументы. Дубли не были сохранены.";
                    LogSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Важное, null));
                    foreach (ListViewEx.ListViewEx listView in списокСписков)
                    {
                        listView.Items.ListChanged -= Items_ListChanged;
                        Items_Clear(listView);
                    }
                    // Refills the lists from the deduplicated pEvents so the screen shows what was
                    // actually sent. This runs after the lists were cleared, and заполнитьСписок
                    // re-subscribes Items_ListChanged and resets the changed flag to false.
                    заполнитьСписок(pEvents);
                }

                // Logged only; events that fail the timer check were still sent with the rest.
                if (IsInvalidTimersEventsDetected)
                {
                    string msg = "Некоторые события по таймеру неверно сконфигурированы и могут не сработать.";
                    LogSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Важное, null));
                }
            }
        }

        /// <summary>
        /// Marks the result as Cancel before closing. Closing still runs the save question in
        /// отвязатьсяОтСервера.
        /// </summary>
        private void button_Отмена_Click(object sender, EventArgs e)
        {
            dialogResult = DialogResult.Cancel;
            Закрыть();
        }

        /// <summary>
        /// Returns false and keeps the dialog open when the user cancels the save question;
        /// otherwise it resets the inspector's drag strategy and closes through the base class.
        /// </summary>
        public override bool Закрыть()
        {
            // Pending in-place edits are committed first, so they count as changes before the save
            // question is asked.
            foreach (ListViewEx.ListViewEx listView in списокСписков)
                if (listView.Editing)
                    listView.EndEditing(true);
            if (!отвязатьсяОтСервера())
                return false;
            ObjectsInspector.НоваяСтратегияПеретаскивания = false;
            return base.Закрыть();
        }

        /// <summary>
        /// New acts only on the user and timer tabs, matching ОбновитьКнопки, which enables New
        /// only there.
        /// </summary>
        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == toolBarButton_New)
            {
                if (tabControl.SelectedTab == tabPage_Пользовательские)
                    button_Пользователь_Click(this, EventArgs.Empty);
                else if (tabControl.SelectedTab == tabPage_Таймеры)
                    button_Timer_Click(this, EventArgs.Empty);
            }
            else if (e.Button == toolBarButton_Удалить) button_Удалить_Click(this, EventArgs.Empty);
            else if (e.Button == toolBarButton_Save) применить();
        }

        /// <summary>
        /// Selection changes affect only whether Delete is enabled.
        /// </summary>
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ОбновитьКнопки();
        }

        /// <summary>
        /// Each property is written only when its value differs from the current one.
        /// </summary>
        private void setToolBarButton_New(int imageIndex, bool enabled)
        {
            if (toolBarButton_New.ImageIndex != imageIndex)
                toolBarButton_New.ImageIndex = imageIndex;
            if (toolBarButton_New.Enabled != enabled)
                toolBarButton_New.Enabled = enabled;
        }

        /// <summary>
        /// Example: a configurable server with the Таймеры tab selected and no row selected enables
        /// New with the timer icon and disables Delete. Save is not touched here while a server is
        /// bound, since the changed-flag setter owns it.
        /// </summary>
        private void ОбновитьКнопки()
        {
            if (сервер == null || !сервер.МожемНастраивать)
            {
                toolBarButton_New.Enabled = false;
                toolBarButton_Удалить.Enabled = false;
                toolBarButton_Save.Enabled = false;
            }
            else
            {
                // Deleting from the common list is disabled because its items belong to the
                // per-type lists.
                toolBarButton_Удалить.Enabled = ActiveListView != null && ActiveListView.SelectedItems.Count > 0 && ActiveListView != listView_ОбщийСписок;
                if (tabControl.SelectedTab == tabPage_Пользовательские) setToolBarButton_New(ИКОНКА_ПОЛЬЗОВАТЕЛЬ, true);
                else if (tabControl.SelectedTab == tabPage_Таймеры) setToolBarButton_New(ИКОНКА_ТАЙМЕР, true);
                else setToolBarButton_New(ИКОНКА_НОВЫЙ, false);
            }
        }

        /// <summary>
        /// Returns null when no tab is selected, the page has no controls, or its first control is
        /// not a ListViewEx.
        /// </summary>
        private ListViewEx.ListViewEx ActiveListView
        {
            get
            {
                // Assumes the list view is the first control on each tab page.
                return tabControl.SelectedTab == null || tabControl.SelectedTab.Controls.Count == 0 ? null : tabControl.SelectedTab.Controls[0] as ListViewEx.ListViewEx;
            }
        }

        /// <summary>
        /// Reached through the Delete button, which ОбновитьКнопки enables only when ActiveListView
        /// is non-null, has a selection and is not the common list. The method relies on that and
        /// does not check for null.
        /// </summary>
        private void button_Удалить_Click(object sender, EventArgs e)
        {
            // Editing is cancelled before removal so the editor does not stay bound to a removed
            // item. Always removing index 0 of the selection avoids index shifts as items go.
            ActiveListView.EndEditing(false);
            while (ActiveListView.SelectedIndices.Count > 0)
            {
                int index = ActiveListView.SelectedIndices[0];
                // Events that implement IСобытиеСМетодомУдаления get their удалить call before the
                // row is removed; other events are only removed.
                var remove = ActiveListView.Items[index] as IСобытиеСМетодомУдаления;
                if (remove != null) remove.удалить();
                ActiveListView.Items.RemoveAt(index);

            }
            if (ActiveListView.Items.Count == 0) ActiveListView.Refresh();
        }

        /// <summary>
        /// Returns null when the drag carries no DragNDropData or its object is not a T.
        /// </summary>
        static T GetDropObjecxtAs<T>(DragEventArgs args) where T : class, IИсточникСигнала
        {
            var dragAndDropData = (DragNDropData)args.Data.GetData(typeof(DragNDropData));
            return dragAndDropData == null ? null : dragAndDropData.obj as T;
        }

        /// <summary>
        /// Move is allowed only for a Видеовход whose Host is the bound server's Host, so devices
        /// from another server cannot be dropped. The pattern test also rejects a null result.
        /// </summary>
        private void listView_Камеры_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (GetDropObjecxtAs<Видеовход>(e) is IИсточникСигнала obj && obj.Host == сервер.Host)
                e.Effect = DragDropEffects.Move;
        }

        private void listView_Pins_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            // The pin list accepts either a Pin or an Адам controller; Pin is tried first.
            IИсточникСигнала obj = GetDropObjecxtAs<Pin>(e) ?? (IИсточникСигнала)GetDropObjecxtAs<Адам>(e);
            if (obj != null && obj.Host == сервер.Host)
                e.Effect = DragDropEffects.Move;
        }
        /// <summary>
        /// Same rule as the camera list, for Контакт sources.
        /// </summary>
        private void listView_Контакты_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (GetDropObjecxtAs<Контакт>(e) is IИсточникСигнала obj && obj.Host == сервер.Host)
                e.Effect = DragDropEffects.Move;
        }
        /// <summary>
        /// Same rule, for Шлейф sources. The Шлейфы tab is never shown, so this list cannot
        /// normally be reached.
        /// </summary>
        private void listView_Шлейфы_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (GetDropObjecxtAs<Шлейф>(e) is IИсточникСигнала obj && obj.Host == сервер.Host)
                e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Same host rule, for sources typed IGPIOInPin.
        /// </summary>
        private void listView_IPCamsGPIO_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (GetDropObjecxtAs<IGPIOInPin>(e) is IИсточникСигнала obj && obj.Host == сервер.Host)
                e.Effect = DragDropEffects.Move;
        }

        private void listView_списокПользовательских_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            // User events accept any signal source whose marker belongs to this server; the marker
            // becomes the event's Presenter.
            if (GetDropObjecxtAs<IИсточникСигнала>(e)?.Маркер.Host == сервер.Host)
                e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Windows Forms raises DragDrop only when DragEnter left a non-None effect, so the host
        /// check is not repeated in the drop handlers. Adding the new event raises ListChanged and
        /// sets the changed flag.
        /// </summary>
        private void listView_Шлейфы_DragDrop(object sender, DragEventArgs e)
        {
            if (GetDropObjecxtAs<Шлейф>(e) is Шлейф obj)
                listView_списокШлейфов.Items.Add(СобытиеНаШлейфе.Новое(obj));
        }

        private void listView_Камеры_DragDrop(object sender, DragEventArgs e)
        {
            if (GetDropObjecxtAs<Видеовход>(e) is Видеовход obj)
                listView_списокКамер.Items.Add(СобытиеНаКамере.Новое(obj));
        }

        private void listView_Контакты_DragDrop(object sender, DragEventArgs e)
        {
            // A contact event is created with the contact's own Host passed in alongside it.
            if (GetDropObjecxtAs<Контакт>(e) is Контакт obj)
                listView_списокКонтактов.Items.Add(СобытиеНаКонтакте.Новое(obj, obj.Host));
        }

        private void listView_Pins_DragDrop(object sender, DragEventArgs e)
        {
            Event evnt = null;
            // A Pin is tried first; only when the dragged object is not a Pin is it tried as an
            // Адам controller. Anything else adds nothing.
            if (GetDropObjecxtAs<Pin>(e) is Pin pin)
                evnt = СобытиеНаПине.Новое(pin);
            else if (GetDropObjecxtAs<Адам>(e) is Адам adam)
                evnt = СобытиеНаАдаме.Новое(adam);
            if (evnt != null)
                listView_списокПинов.Items.Add(evnt);
        }

        private void listView_IPCamsGPIO_DragDrop(object sender, DragEventArgs e)
        {
            // An IP-device input event is created from the dropped GPIOInPin and its Host.
            if (GetDropObjecxtAs<GPIOInPin>(e) is GPIOInPin obj)
                listView_IPCamsGPIO.Items.Add(СобытиеIPCamGPIO.Новое(obj, obj.Host));
        }

        /// <summary>
        /// The dropped source's marker becomes the Presenter of a new user event that takes the
        /// lowest free id.
        /// </summary>
        private void listView_списокПользовательских_DragDrop(object sender, DragEventArgs e)
        {
            if (GetDropObjecxtAs<IИсточникСигнала>(e) is IИсточникСигнала obj)
            {
                int id = найтиСвободныйНомерПользовательскогоСобытия(0);
                var pUsrEvent = ПользовательскоеСобытие.Новое(сервер, id, HotKeysManager);
                pUsrEvent.Presenter = obj.Маркер;
                listView_списокПользовательских.Items.Add(pUsrEvent);
            }
        }

        /// <summary>
        /// The selected tab decides the New icon and whether New is enabled.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            ОбновитьКнопки();
        }

        /// <summary>
        /// Any add, remove or clear on a tracked list marks unsaved changes, but only while a
        /// configurable server is bound. With no server, or one that cannot be configured, the flag
        /// is set to false.
        /// </summary>
        void Items_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs e)
        {
            БылиИзмененияНаСервере = сервер != null && сервер.МожемНастраивать;
        }

        void событие_EventChange(ВидеоКлиент.Imp.События.Event sender)
        {
            // Pin and Адам events are also refreshed in their own list. The common list is
            // refreshed for every event.
            if (sender is СобытиеНаАдаме || sender is СобытиеНаПине)
                listView_списокПинов.RefreshItem(sender);
            listView_ОбщийСписок.RefreshItem(sender);
        }

        /// <summary>
        /// Example: if macro 5 changes, only rows whose Макрос equals 5 are refreshed in the
        /// per-type lists, while the common list gets a single Update call.
        /// </summary>
        public void OnСписокМакросовИзменён(МакросДокумент макрос)
        {
            // The common list is only repainted; the other lists refresh just the items whose
            // macro matches the changed one.
            foreach (ListViewEx.ListViewEx списокСписоков in списокСписков)
                if (списокСписоков == listView_ОбщийСписок)
                    списокСписоков.Update();
                else
                    foreach (Event событие in списокСписоков.Items)
                        if (событие.Макрос == макрос.ID)
                            списокСписоков.RefreshItem(событие);
        }
    }
}
