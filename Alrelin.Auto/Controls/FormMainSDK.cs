/*
 * Builds the demo server window on top of MainFormServerBase. The constructor gets the
 * configuration-manager singleton, builds the menu, sets demo passwords and allows an empty
 * recognizer. Most menu handlers just pass a Mode value to the base SetMode. The channel-choice
 * and mode-switch handlers call ApplyUserRights again afterwards, so the menu reflects the new
 * state. StartRecognize records in _successStart whether channels were passed, and
 * OnSuccessInicialize reads that flag after the base call to decide whether to close or open the
 * virtual view.
 */
using System;
using System.Windows.Forms;

using Alrelin.AppFramework;
using Alrelin.DominationWrapper;
using Mirivio.Extentions.Configuration;

using Alrelin.BL.BD;
using Alrelin.BL.BaseControls;
using Alrelin.BL;
using Alrelin.Auto.Controls.OptionControls;
using Alrelin.Auto.Controls.Lists;
using Alrelin.Auto.Core;
using Alrelin.BL.Net.SDK;

namespace Alrelin.Auto.Controls
{
    /// <summary>
    /// Диалоговое окно запущенной программы для сервера LU-AUTO.
    /// </summary>
    public class FormMainSDK : MainFormServerBase 
	{
        /// <summary>
        /// Menu items created and wired in InitializeComponent. Many have Enabled toggled in
        /// ApplyUserRights, and menuItemChMode also has its caption changed in OnChangeWorkingMode.
        /// </summary>
        private MainMenu mainMenu;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItemChannelsOpt;
        private MenuItem menuItem11;
        private MenuItem menuItem12;
        private MenuItem menuItem13;
        private MenuItem menuItem14;
        private MenuItem menuItem15;
        private MenuItem menuItem17;
        private MenuItem menuItem18;
        private MenuItem menuItemChMode;
        private MenuItem menuItemCarsList;
        private MenuItem menuItemDBConfig;
        private MenuItem menuItemGroupList;
        private MenuItem menuItemUsers;
        private MenuItem menuItemSettings;
        private MenuItem menuItemRequestPrk;
        private MenuItem menuItemRequest;
        private MenuItem menuItemExit;
        private MenuItem menuItemReEnter;
        private MenuItem menuItem3;
        private MenuItem menuItem4;

        /// <summary>
        /// Assigned once in the constructor, where it sets the demo passwords.
        /// </summary>
        readonly IConfigManager configManager;

        #region Конструкторы

        /// <summary>
        /// Passes false to the base constructor, which is the non-designer path; the parameterless
        /// base constructor passes true and is marked obsolete.
        /// </summary>
        public FormMainSDK() : base(false)
        {
            configManager = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance;

            InitializeComponent();
            configManager.SetDemoPasswords();
            Recognizer.SetAllowEmptyRecognizer(); 
        }
        
        /// <summary>
        /// Инициализация компонентов формы приложения.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMainSDK));
            mainMenu = new MainMenu();
            menuItem1 = new MenuItem();
            menuItemChannelsOpt = new MenuItem();
            menuItem2 = new MenuItem();
            menuItemDBConfig = new MenuItem();
            menuItemUsers = new MenuItem();
            menuItemSettings = new MenuItem();
            menuItem17 = new MenuItem();
            menuItemReEnter = new MenuItem();
            menuItemExit = new MenuItem();
            menuItem15 = new MenuItem();
            menuItemGroupList = new MenuItem();
            menuItemCarsList = new MenuItem();
            menuItem18 = new MenuItem();
            menuItemRequest = new MenuItem();
            menuItemRequestPrk = new MenuItem();
            menuItem4 = new MenuItem();
            menuItem3 = new MenuItem();
            menuItem11 = new MenuItem();
            menuItem12 = new MenuItem();
            menuItem13 = new MenuItem();
            menuItem14 = new MenuItem();
            menuItemChMode = new MenuItem();
            
            // 
            // dominationControl
            // 
            this.dominationControl.Name = "dominationControl";
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new MenuItem[] { this.menuItem1, this.menuItem15, this.menuItem18, this.menuItem11 });
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new MenuItem[] { this.menuItemChMode, this.menuItemChannelsOpt, this.menuItem2, this.menuItemDBConfig, this.menuItemUsers, this.menuItemSettings, this.menuItem17, this.menuItemReEnter, this.menuItemExit });
            this.menuItem1.Text = "Программа";
            // 
            // menuItemChMode
            // 
            this.menuItemChMode.Index = 0;
            this.menuItemChMode.Text = "Режим настройки";
            this.menuItemChMode.Click += new EventHandler(ChangeModeClick);
            // 
            // menuItemChannelsOpt
            // 
            this.menuItemChannelsOpt.Index = 1;
            this.menuItemChannelsOpt.Text = "Выбор каналов";
            this.menuItemChannelsOpt.Click += new EventHandler(menuItem8_Click_1);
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
            this.menuItemDBConfig.Click += new EventHandler(menuItem6_Click);
            // 
            // menuItemUsers
            // 
            this.menuItemUsers.Index = 4;
            this.menuItemUsers.Text = "Пользователи...";
            this.menuItemUsers.Click += new EventHandler(menuItem9_Click_1);
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Index = 5;
            this.menuItemSettings.Text = "Настройка...";
            this.menuItemSettings.Click += new EventHandler(menuItem5_Click_1);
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
            this.menuItemReEnter.Click += new EventHandler(menuItemReEnter_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 8;
            this.menuItemExit.Text = "Завершение работы";
            this.menuItemExit.Click += new EventHandler(menuExit_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 1;
            this.menuItem15.MenuItems.AddRange(new MenuItem[] { this.menuItemGroupList, this.menuItemCarsList });
            this.menuItem15.Text = "Списки";
            // 
            // menuItemGroupList
            // 
            this.menuItemGroupList.Index = 0;
            this.menuItemGroupList.Text = "Группы...";
            this.menuItemGroupList.Click += new EventHandler(menuItem7_Click);
            // 
            // menuItemCarsList
            // 
            this.menuItemCarsList.Index = 1;
            this.menuItemCarsList.Text = "Автомобили...";
            this.menuItemCarsList.Click += new EventHandler(menuItem10_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 2;
            this.menuItem18.MenuItems.AddRange(new MenuItem[] { this.menuItemRequest, this.menuItemRequestPrk, this.menuItem4, this.menuItem3 });
            this.menuItem18.Text = "Отчеты";
            // 
            // menuItemRequest
            // 
            this.menuItemRequest.Index = 0;
            this.menuItemRequest.Text = "Запрос...";
            this.menuItemRequest.Click += new EventHandler(menuItem19_Click);
            // 
            // menuItemRequestPrk
            // 
            this.menuItemRequestPrk.Index = 1;
            this.menuItemRequestPrk.Text = "Парковка";
            this.menuItemRequestPrk.Click += new EventHandler(menuItem20_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "Выборочно по припаркованным автомобилям...";
            this.menuItem4.Click += new EventHandler(menuItem4_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 3;
            this.menuItem3.Text = "Проехавшие по парковке...";
            this.menuItem3.Click += new EventHandler(menuItem3_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 3;
            this.menuItem11.MenuItems.AddRange(new MenuItem[] { this.menuItem12, this.menuItem13, this.menuItem14 });
            this.menuItem11.Text = "Помощь";
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 0;
            this.menuItem12.Text = "Вызов справки";
            this.menuItem12.Click += new EventHandler(menuItem12_Click);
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
            this.menuItem14.Click += new EventHandler(menuItem14_Click);
            // 
            // FormMainSDK
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(984, 705);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.Name = "FormMainSDK";
            this.Text = "Domination АВТО Сервер Демо";

        }

        #endregion

        /// <summary>
        /// The explicit cast throws InvalidCastException if e is not an EventArgIfaceSDK.
        /// </summary>
        void res_MessageGenerated(object sender, EventArgs e)
        {
            GetServer().SendSDKTestMessage((EventArgIfaceSDK)e);
        }

        #region Контроль прав доступа.

        /// <summary>
        /// В зависимости от прав управляемых полномочий, конфигурируется диалоговое окно.
        /// </summary>
        protected override void ApplyUserRights()
        {
            // Reads the current user's rights once; the four flags below drive which menu items
            // are enabled.
            var userRights = AuthUserHelper.Instance.UserRights;

            var isAdmin = userRights.DoesHeAdmin;
            var allowEditList = userRights.ChangeListsAllow;
            var allowParking = userRights.ParkingEnabled;
            var allowRequest = userRights.RequestEnabled;

            // While channel choice is in progress, the configuration, list and report items are
            // all disabled, whatever the user's rights are.
            var onChannelChoose = this.OnChannelChoose;
            var isStarted = this.RecognitionHadBeenStarted;

            if (onChannelChoose)
            {
                menuItemChannelsOpt.Enabled = false;
                menuItemDBConfig.Enabled = false;
                menuItemUsers.Enabled = false;
                menuItemSettings.Enabled = false;

                // During channel choice, only non-admins can switch user.
                menuItemReEnter.Enabled = !isAdmin;

                menuItemGroupList.Enabled = false;
                menuItemCarsList.Enabled = false;
                menuItemRequestPrk.Enabled = false;
                menuItemRequest.Enabled = false;
                menuItemChMode.Enabled = false;

                // The second flag needs both admin rights and recognition already started. For
                // example, an admin before recognition starts gets (true, false).
                base.ButtonsEnabled(isAdmin, isAdmin && isStarted);
            }
            else
            {
                // Outside channel choice, the configuration items follow admin rights, while the
                // list and report items follow their own rights.
                menuItemChannelsOpt.Enabled = isAdmin;
                menuItemDBConfig.Enabled = isAdmin;
                menuItemUsers.Enabled = isAdmin;
                menuItemSettings.Enabled = isAdmin;
                menuItemChMode.Enabled = isAdmin;

                menuItemReEnter.Enabled = true;

                menuItemGroupList.Enabled = allowEditList;
                menuItemCarsList.Enabled = allowEditList;
                menuItemRequestPrk.Enabled = allowParking;
                menuItemRequest.Enabled = allowRequest;

                base.ButtonsEnabled(isAdmin, isAdmin);

            }
            // The two parking report items always mirror the request item, so they share its right
            // and its channel-choice lock. If RequestEnabled is false, all three are disabled.
            menuItem3.Enabled = menuItem4.Enabled = menuItemRequest.Enabled;

        }

        #endregion

        #region Обработчики меню

        /// <summary>
        /// Обработчик меню |Программа|Завершение работы.
        /// </summary>
        private void menuExit_Click(object sender, EventArgs e)
        {
            // Exit may first require an authorization dialog, depending on the user's AllowExit
            // right.
            TryExit();
        }

        /// <summary>
        /// Обработчик меню |Программа|Настройка.
        /// </summary>
        private void menuItem5_Click_1(object sender, EventArgs e)
        {
            // The base SetMode snapshots the SDK server's IP and port before the options dialog
            // and compares them afterwards.
            SetMode(Mode.настройка);
        }

        /// <summary>
        /// Обработчик меню |Списки|Группы.
        /// </summary>
        private void menuItem7_Click(object sender, EventArgs e)
        {
            // The "Groups" item maps to the recognition-settings mode, which opens the group
            // editor.
            SetMode(Mode.настройкиРаспознавания);
        }

        /// <summary>
        /// Обработчик меню |Программа|Выбор каналов
        /// </summary>
        private void menuItem8_Click_1(object sender, EventArgs e)
        {
            // Rights are reapplied after the view opens, so the menu picks up the channel-choice
            // lock.
            base.OpenVirtualView();
            this.ApplyUserRights();
        }

        /// <summary>
        /// Обработчик меню |Программа|Конфигурация БД
        /// </summary>
        private void menuItem6_Click(object sender, EventArgs e)
        {
            StartConfig(false);
        }

        /// <summary>
        /// Обработчик меню |Программа|Пользователи
        /// </summary>
        private void menuItem9_Click_1(object sender, EventArgs e)
        {
            // In the base SetMode this mode asks for authorization before the user editor opens;
            // if it is cancelled, nothing is shown.
            SetMode(Mode.настройкиПользователей);
        }

        /// <summary>
        /// Обработчик меню |Списки|Автомобили
        /// </summary>
        private void menuItem10_Click(object sender, EventArgs e)
        {
            // The "Cars" item maps to the personalization mode, which opens the owner editor.
            SetMode(Mode.персонализация);
        }

        /// <summary>
        /// Обработчик меню |Помощь|О программе
        /// </summary>
        private void menuItem14_Click(object sender, EventArgs e)
        {
            SetMode(Mode.about);
        }

        /// <summary>
        /// Обработчик меню |Отчеты|Парковка
        /// </summary>
        private void menuItem20_Click(object sender, EventArgs e)
        {
            SetMode(Mode.parking);
        }

        /// <summary>
        /// Обработчик меню |Помощь|Вызов справки.
        /// </summary>
        private void menuItem12_Click(object sender, EventArgs e)
        {
            // Opens the help file named by GuideInstaller.InternalHelpName, with this form as the
            // parent.
            Help.ShowHelp(this, Alrelin.AppFramework.Installation.GuideInstaller.InternalHelpName);
        }

        /// <summary>
        /// Обработчик меню |Отчеты|Запрос...
        /// </summary>       
        private void menuItem19_Click(object sender, EventArgs e)
        {
            // Opens the request filter dialog; in the base SetMode a previously chosen parking
            // filter type is reset to CarByMask here.
            SetMode(Mode.report);
        }

        /// <summary>
        /// Обработчик |Программу|Войти под другим именем
        /// </summary>
        private void menuItemReEnter_Click(object sender, EventArgs e)
        {
            // Shows the authorization dialog as a regular mode form.
            SetMode(Mode.reEnter);
        }

        #endregion

        #region

        void ChangeModeClick(object sender, EventArgs e)
        {
            // ChangeMode changes which items should be available, so ApplyUserRights runs right
            // after it.
            ChangeMode();
            this.ApplyUserRights();
        }

        #endregion

        #region Виртуальный канал

        /// <summary>
        /// Запрос на скрытие в трей: программа закрывается.
        /// </summary>
        public override bool MayHideToTray()
        {
            // Hiding to the tray is refused: the form closes instead, and false is returned.
            CloseMainForm(false);
            return false;
        }

        /// <summary>
        /// Виртуальный канал спрятался в трей
        /// </summary>
        public override bool OnHideToTrey()
        {
            // Same handling as MayHideToTray: the form closes and false is returned.
            CloseMainForm(false);
            return false;
        }

        /// <summary>
        /// Виртуальный канал успешно стартанул программу
        /// </summary>
        public override void OnSuccessInicialize()
        {
            // The base call applies rights, loads alerts and, if LoadedChannels is not null, calls
            // StartRecognize, which sets _successStart. The flag must therefore be read after this
            // call. If LoadedChannels is null, the flag keeps its previous value, which is false
            // at first.
            base.OnSuccessInicialize();
            if (_successStart)
                base.CloseVirtualView();
            else
                base.OpenVirtualView();
        }

        #endregion

        private void menuItem3_Click(object sender, EventArgs e)
        {
            // Forces the filter type to RequestedCarsOutParking, so the result is shown in
            // OutOfParkingForm.
            SetMode(Mode.outOfParking);
        }

        private void menuItem4_Click(object sender, EventArgs e)
        {
            // Forces the filter type to Parking before the filter dialog opens.
            SetMode(Mode.cutParking);
        }

        /// <summary>
        /// Запускать ли распознавание.
        /// </summary>
        protected override bool IsNeedStartRecognize()
        {
            // Returning false tells the base class not to start recognition.
            return false;
        }

        protected override IRecognizerControl CreateRecognizerControl(
            Domination.IImageDispatcher6 imageDisp,
            ISubscriber subscr)
        {
            // Every recognizer control this form uses is the SDK variant, built with the flag set
            // to true.
            return new RecognizerControlSDK(imageDisp, subscr, true);
        }
        
        public override void OnChangeWorkingMode(bool isNowWorkingMode)
        {
            // The caption names the mode the item switches to: while in working mode it offers the
            // settings mode, and vice versa.
            if (isNowWorkingMode)
                menuItemChMode.Text = "Режим настройки";
            else
                menuItemChMode.Text = "Рабочий режим";
        }

        protected override Alrelin.Common.Core.ErrorCheckerBase GetErrorChecker()
        {
            return new ErrorCheckerSDK();
        }

        /// <summary>
        /// True only when StartRecognize last received a non-null channel array;
        /// OnSuccessInicialize uses it to pick the virtual-view action.
        /// </summary>
        private bool _successStart;
        protected override bool StartRecognize(ChannelDescription[] h)
        {
            // An empty array is not null, so it still goes to the base StartRecognize. The
            // filtered array from the base OnSuccessInicialize is never null.
            if (h != null)
            {
                _successStart = true;
                return base.StartRecognize(h);
            }
            else
            {
                _successStart = false;
                return false;
            }
        }
    } 
}
