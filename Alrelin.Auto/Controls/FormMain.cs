/*
 * Serves as the main window of the recognition server: it builds the menu bar and a tray icon with
 * a three-item context menu, and sends menu clicks to base-class routines such as SetMode,
 * ChangeMode, TryShow and TryExit. ApplyUserRights enables or disables menu items from the current
 * user's rights and from whether channel choosing is active, and it sets the window title by
 * working mode. Lifecycle overrides decide when the tray icon appears: it is created hidden, shown
 * after successful initialization or whenever the window becomes invisible, and hidden and
 * disposed on stop and exit. Every hide action calls Close().
 */
using System;
using Alrelin.AppFramework;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Alrelin.BL.BD;
using Alrelin.BL.BaseControls;
using Alrelin.BL.BD.Users;
using Alrelin.AppFramework.Installation;
using Alrelin.Auto.Core;

namespace Alrelin.Auto.Controls
{
    public class FormMain : MainFormServerBase
	{
        /// <summary>
        /// Menu-bar items; InitializeComponent creates them and wires their Click handlers, and
        /// ApplyUserRights toggles them.
        /// </summary>
        private MainMenu mainMenu;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItemChannelsOpt;
        private MenuItem menuItemChangeMode;
        private MenuItem menuItem11;
        private MenuItem menuItem12;
        private MenuItem menuItem13;
        private MenuItem menuItem14;
        private MenuItem menuItem15;
        private MenuItem menuItem17;
        private MenuItem menuItem18;
        private MenuItem menuItemCarsList;
        private MenuItem menuItemDBConfig;
        private MenuItem menuItemGroupList;
        private MenuItem menuItemUsers;
        private MenuItem menuItemSettings;
        private MenuItem menuItemToTrey;
        private MenuItem menuItemRequestPrk;
        private MenuItem menuItemRequest;
        private MenuItem menuItemExit;
        private MenuItem menuItemReEnter;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private NotifyIcon notifyIcon;
        /// <summary>
        /// These captions also serve as keys in OnMenuItemClick, so each must stay distinct.
        /// </summary>
        private const string ITEM_SHOW_WINDOW = "Развернуть";
        private const string ITEM_HIDE_WINDOW = "Свернуть";
        private const string ITEM_EXIT_APPLICATION = "Выход";

        /// <summary>
        /// True only during the Close() call in OnStartServiceThreads, so MayHideToTray lets that
        /// startup hide through without a rights check or dialog.
        /// </summary>
        private bool _onHideOnStart;

        /// <summary>
        /// Positions in the tray menu built by CreateMenu, so they must match that item order;
        /// index 2 is the exit item.
        /// </summary>
        private const int IndexShowWindowInNotifIcon = 0;
        private const int IndexHideWindowInNotifIcon = 1;

        public FormMain() : base(false)
		{
			InitializeComponent();

            notifyIcon = new NotifyIcon();

            notifyIcon.Icon = new Icon(typeof(FormMain), "icon.ico");
			
            notifyIcon.Visible = true;
            notifyIcon.ContextMenu = CreateMenu();
            notifyIcon.DoubleClick += notifyIcon_DoubleClick;
            // The icon ends up hidden; OnSuccessInicialize or the window turning invisible shows
            // it later.
            notifyIcon.Visible = false;
        }

        private ContextMenu CreateMenu()
        {
            var menu = new ContextMenu(
                new[]{
                    new MenuItem(ITEM_SHOW_WINDOW),
                    new MenuItem(ITEM_HIDE_WINDOW),
                    new MenuItem(ITEM_EXIT_APPLICATION),
                });
            // Show starts disabled; after that, OnVisibleChanged keeps show and hide in opposite
            // states.
            menu.MenuItems[IndexShowWindowInNotifIcon].Enabled = false;

            // Добавляем ко всем пунктам меню один обработчик нажатия.
            foreach (MenuItem item in menu.MenuItems)
                item.Click += OnMenuItemClick;

            return menu;
        }

        private void OnMenuItemClick(object sender, EventArgs e)
        {
            // Dispatch compares the clicked item's caption with the constants, so a caption that
            // matches none of them does nothing.
            var actionText = ((MenuItem)sender).Text;
            if (actionText == ITEM_SHOW_WINDOW)
            {
                TryShow();
            }
            else if (actionText == ITEM_HIDE_WINDOW)
            {
                Close();
            }
            else if (actionText == ITEM_EXIT_APPLICATION)
            {
                TryExit();
            }
        }
        /// <summary>
        /// Double-click toggles: a visible window is hidden through Close(), and a hidden one is
        /// brought back through TryShow().
        /// </summary>
        void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (Visible)
            {
                Close();
            }
            else
            {
                TryShow();
            }
        }
        /// <summary>
        /// Требуется для работы конструктора форм Windows - не удаляйте
        /// этот метод.
        /// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemChangeMode = new System.Windows.Forms.MenuItem();
            this.menuItemChannelsOpt = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemDBConfig = new System.Windows.Forms.MenuItem();
            this.menuItemUsers = new System.Windows.Forms.MenuItem();
            this.menuItemSettings = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItemReEnter = new System.Windows.Forms.MenuItem();
            this.menuItemToTrey = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItemGroupList = new System.Windows.Forms.MenuItem();
            this.menuItemCarsList = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItemRequest = new System.Windows.Forms.MenuItem();
            this.menuItemRequestPrk = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.dominationControl.Name = "dominationControl";
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem15,
            this.menuItem18,
            this.menuItem11});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemChangeMode,
            this.menuItemChannelsOpt,
            this.menuItem2,
            this.menuItemDBConfig,
            this.menuItemUsers,
            this.menuItemSettings,
            this.menuItem17,
            this.menuItemReEnter,
            this.menuItemToTrey,
            this.menuItemExit});
            this.menuItem1.Text = "Программа";
            // 
            // menuItemChangeMode
            // 
            this.menuItemChangeMode.Index = 0;
            this.menuItemChangeMode.Text = "Рабочий режим";
            this.menuItemChangeMode.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // menuItemChannelsOpt
            // 
            this.menuItemChannelsOpt.Index = 1;
            this.menuItemChannelsOpt.Text = "Выбор каналов";
            this.menuItemChannelsOpt.Click += new System.EventHandler(this.menuItem8_Click_1);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.Text = "-";
            // 
            // menuItemDBConfig
            // 
            this.menuItemDBConfig.Index = 3;
            this.menuItemDBConfig.Text = "Конфигурация БД...";
            this.menuItemDBConfig.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItemUsers
            // 
            this.menuItemUsers.Index = 4;
            this.menuItemUsers.Text = "Пользователи...";
            this.menuItemUsers.Click += new System.EventHandler(this.menuItem9_Click_1);
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Index = 5;
            this.menuItemSettings.Text = "Настройка...";
            this.menuItemSettings.Click += new System.EventHandler(this.menuItem5_Click_1);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 6;
            this.menuItem17.Text = "-";
            // 
            // menuItemReEnter
            // 
            this.menuItemReEnter.Index = 7;
            this.menuItemReEnter.Text = "Войти под другим именем...";
            this.menuItemReEnter.Click += new System.EventHandler(this.menuItemReEnter_Click);
            // 
            // menuItemToTrey
            // 
            this.menuItemToTrey.Index = 8;
            this.menuItemToTrey.Text = "Свернуть в трей";
            this.menuItemToTrey.Click += new System.EventHandler(this.menuItem4_Click_1);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 9;
            this.menuItemExit.Text = "Завершение работы";
            this.menuItemExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 1;
            this.menuItem15.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemGroupList,
            this.menuItemCarsList});
            this.menuItem15.Text = "Списки";
            // 
            // menuItemGroupList
            // 
            this.menuItemGroupList.Index = 0;
            this.menuItemGroupList.Text = "Группы...";
            this.menuItemGroupList.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItemCarsList
            // 
            this.menuItemCarsList.Index = 1;
            this.menuItemCarsList.Text = "Автомобили...";
            this.menuItemCarsList.Click += new System.EventHandler(this.menuItem10_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 2;
            this.menuItem18.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemRequest,
            this.menuItemRequestPrk,
            this.menuItem4,
            this.menuItem3});
            this.menuItem18.Text = "Отчеты";
            // 
            // menuItemRequest
            // 
            this.menuItemRequest.Index = 0;
            this.menuItemRequest.Text = "Запрос...";
            this.menuItemRequest.Click += new System.EventHandler(this.menuItem19_Click);
            // 
            // menuItemRequestPrk
            // 
            this.menuItemRequestPrk.Index = 1;
            this.menuItemRequestPrk.Text = "Парковка";
            this.menuItemRequestPrk.Click += new System.EventHandler(this.menuItem20_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "Выборочно по припаркованным автомобилям...";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 3;
            this.menuItem3.Text = "Проехавшие по парковке...";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 3;
            this.menuItem11.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem12,
            this.menuItem13,
            this.menuItem14});
            this.menuItem11.Text = "Помощь";
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 0;
            this.menuItem12.Text = "Вызов справки";
            this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 1;
            this.menuItem13.Text = "-";
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 2;
            this.menuItem14.Text = "О программе";
            this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
            // 
            // FormMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(984, 705);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.Name = "FormMain";

        }

		#region Базовые атрибуты
        /// <summary>
        /// While channels are being chosen, nearly all items are locked; otherwise settings items
        /// need admin rights, the list items need ChangeListsAllow, and the reports need
        /// ParkingEnabled or RequestEnabled.
        /// </summary>
        protected override void ApplyUserRights()
        {
            UserRights rights = AuthUserHelper.Instance.UserRights;
            bool IsAdmin = rights.DoesHeAdmin;
            bool IsOpEdits = rights.ChangeListsAllow;
            bool IsParking = rights.ParkingEnabled;
            bool IsRequest = rights.RequestEnabled;
            bool isChoose = OnChannelChoose;
            bool isStarted = RecognitionHadBeenStarted;

            if (isChoose)
            {
                menuItemChangeMode.Enabled = false;
                menuItemChannelsOpt.Enabled = false;
                menuItemDBConfig.Enabled = false;
                menuItemUsers.Enabled = false;
                menuItemSettings.Enabled = false;
                // During channel choosing only a non-admin may log in under another name.
                menuItemReEnter.Enabled = !IsAdmin;
                menuItemToTrey.Enabled = false;
                menuItemGroupList.Enabled = false;
                menuItemCarsList.Enabled = false;
                menuItemRequestPrk.Enabled = false;
                menuItemRequest.Enabled = false;
                // Here the second button flag also needs recognition to have started, for example
                // admin with recognition not started gives (true, false).
                ButtonsEnabled(IsAdmin, IsAdmin && isStarted);
                menuItemToTrey.Enabled = false;
                // Index 1 is the tray hide item, so the window cannot be hidden from the tray
                // while channels are being chosen.
                notifyIcon.ContextMenu.MenuItems[1].Enabled = false;
            }
            else
            {
                menuItemChangeMode.Enabled = IsAdmin;
                menuItemChannelsOpt.Enabled = IsAdmin;
                menuItemDBConfig.Enabled = IsAdmin;
                menuItemUsers.Enabled = IsAdmin;
                menuItemSettings.Enabled = IsAdmin;
                menuItemReEnter.Enabled = true;
                menuItemToTrey.Enabled = true;
                menuItemGroupList.Enabled = IsOpEdits;
                menuItemCarsList.Enabled = IsOpEdits;
                menuItemRequestPrk.Enabled = IsParking;
                menuItemRequest.Enabled = IsRequest;
                ButtonsEnabled(IsAdmin, IsAdmin);
                menuItemToTrey.Enabled = true;
                notifyIcon.ContextMenu.MenuItems[1].Enabled = true;
            }

            // The two parking reports copy the request item's state, so they are off during
            // channel choosing and otherwise follow RequestEnabled.
            menuItem3.Enabled = menuItem4.Enabled = menuItemRequest.Enabled;

			// In demo mode the title is left as it is.
			if (!Alrelin.Auto.Core.Recognizer.DemoMode)
			{
	            if (this.IsWorkingMode)
	            {
	                this.Text = String.Format("{0} - {1}", App.Name, rights.Name);
	            }
	            else
	            {
	                // Outside working mode the title warns that registration is off and omits the
	                // user name.
	                this.Text = String.Format("{0} [РЕЖИМ НАСТРОЙКИ. РЕГИСТРАЦИЯ НЕ ВЕДЕТСЯ]", App.Name);
	            }
			}
        }

        /// <summary>
        /// The caption names the mode the item would switch to, and the rights are reapplied so the
        /// title matches the new mode.
        /// </summary>
        public override void OnChangeWorkingMode(bool isNowWorkingMode)
        {
            if (isNowWorkingMode)
            {
				menuItemChangeMode.Text = "Режим настройки";
            }
            else
            {
                	menuItemChangeMode.Text = "Рабочий режим";
            }
            this.ApplyUserRights();
        }
        #endregion
        #region Обработка событий меню
        /// <summary>
        /// Handler names do not match their items; InitializeComponent shows which item each is
        /// wired to.
        /// </summary>
        private void menuExit_Click(object sender, EventArgs e)
        {
            TryExit();
        }

        private void menuItem4_Click_1(object sender, EventArgs e)
        {
            Close();
        }

        private void menuItem5_Click_1(object sender, EventArgs e)
        {
            SetMode(Mode.настройка);
        }

        private void menuItem7_Click(object sender, EventArgs e)
        {
            SetMode(Mode.настройкиРаспознавания);
        }

        private void menuItem8_Click_1(object sender, EventArgs e)
        {
            // Rights are reapplied after the view opens so the menu reflects the channel-choosing
            // state.
            OpenVirtualView();
            ApplyUserRights();
        }

        private void menuItem9_Click(object sender, EventArgs e)
        {
            ChangeMode();
            ApplyUserRights();
        }

        private void menuItem6_Click(object sender, EventArgs e)
        {
            // The first-run path in OnFirstTimeNeedExit calls this with true instead.
            FormMainBase.StartConfig(false);
        }
		#endregion

        private void menuItem9_Click_1(object sender, EventArgs e)
        {
            SetMode(Mode.настройкиПользователей);
        }

        private void menuItem10_Click(object sender, EventArgs e)
        {
            SetMode(Mode.персонализация);
        }

        public override void OnStartServiceThreads()
        {
            // With the hide-to-tray option set, the window is hidden at startup while the flag
            // bypasses MayHideToTray's check.
            if (DCRServerOptions.HideToTrey)
            {
                // This flag lets the startup hide skip the rights check and dialog in
                // MayHideToTray. It is cleared once the startup hide is done.
                _onHideOnStart = true;
                Close();
                _onHideOnStart = false;
            }
        }

        public override bool MayHideToTray()
        {
            // Hiding is allowed during the startup hide, for users with AllowHide, or after a
            // successful auth dialog; the dialog opens only when both earlier checks are false.
            return _onHideOnStart || AuthUserHelper.Instance.UserRights.AllowHide ||
                ShowAuthDialog(AuthorisationMode.AllowHide);
        }

        private void menuItem14_Click(object sender, EventArgs e)
        {
            SetMode(Mode.about);
        }

        private void menuItem20_Click(object sender, EventArgs e)
        {
            SetMode(Mode.parking);
        }

        private void menuItem12_Click(object sender, EventArgs e)
        {
            // Opens the help file named by GuideInstaller.InternalHelpName, with this form as
            // parent.
            Help.ShowHelp(this, GuideInstaller.InternalHelpName);
        }

        private void menuItem19_Click(object sender, EventArgs e)
        {
            SetMode(Mode.report);
        }

        private void menuItemReEnter_Click(object sender, EventArgs e)
        {
            SetMode(Mode.reEnter);
        }

        /// <summary>
        /// Сообщает, что программа запущена впервые
        /// </summary>
        public override bool OnFirstTimeNeedExit()
        {
            // The first-run flag is cleared before asking, so the prompt appears only once
            // whatever the answer.
            DCRServerOptions.IsFirstTime = false;
            if (MessageBox.Show(String.Format("{0} запускается первый раз.\r\nРекомендуется выполнить конфигурацию базы данных.", App.Name),
                    App.Name,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // On Yes the user data is saved and configuration starts, and true tells the
                // caller to exit; No returns false and startup continues.
                AuthUserHelper.Instance.Save();
            FormMainBase.StartConfig(true);
                return true;
            }
            return false;

        }
        /// <summary>
        /// Все потоки остановлены, выходим
        /// </summary>
        public override void OnStopAllThreads()
        {
            // Only the icon is hidden here; OnExit disposes it.
            notifyIcon.Visible = false;
        }

        public override bool OnHideToTrey()
        {
            // The question is asked only in setup mode once recognition has started: Yes closes
            // the virtual view and switches mode, No hides without switching, and Cancel returns
            // false to stop the hide.
            if (!IsWorkingMode && RecognitionHadBeenStarted)
            {
                var result = MessageBox.Show(
                    "Переключиться в рабочий режим?",
                    App.Name, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                if (DialogResult.Yes == result) 
                   {
                    CloseVirtualView();
                        ChangeMode();
                }
                else if (DialogResult.Cancel == result)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Успешная инициализация, распознавание запущено
        /// </summary>
        public override void OnSuccessInicialize()
        {
            base.OnSuccessInicialize();
            notifyIcon.Visible = true;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // Keeps the tray menu consistent: only the action that changes the current state
                // is enabled.
                notifyIcon.ContextMenu.MenuItems[IndexShowWindowInNotifIcon].Enabled = false;
                notifyIcon.ContextMenu.MenuItems[IndexHideWindowInNotifIcon].Enabled = true;
            }
            else
            {
                notifyIcon.ContextMenu.MenuItems[IndexShowWindowInNotifIcon].Enabled = true;
                notifyIcon.ContextMenu.MenuItems[IndexHideWindowInNotifIcon].Enabled = false;
                // The icon is forced visible when the window hides, so the application can still
                // be reached from the tray.
                notifyIcon.Visible = true;
            }
        }

        public override void OnExit()
        {
            // The icon is hidden, disposed and released; no later code in this form may touch
            // notifyIcon after this.
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
            notifyIcon = null;
        }

        private void menuItem3_Click(object sender, EventArgs e)
        {
            SetMode(Mode.outOfParking);
        }

        private void menuItem4_Click(object sender, EventArgs e)
        {
            SetMode(Mode.cutParking);
        }
     }
}
