/*
 * Base window for the server program, built on FormMainBase. SetMode maps each Mode value to a
 * modal dialog; while a dialog is open it sets DCRServerOptions.AlertBlock to true and closes
 * other forms, then reapplies user rights afterwards. ShowAuthDialog guards against opening a
 * second authorization dialog while one is already showing. The SDK server's IP and port are saved
 * before the options dialog; CheckSDKStatus then starts, stops or restarts the server to match the
 * new settings. OnSuccessInicialize applies rights, loads and sends alerts, and starts recognition
 * on the loaded channels whose appKey matches the server configuration key.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;

using System.Linq;


using Alrelin.Auto.Core;

using Alrelin.AppFramework;
using Alrelin.DominationWrapper;

using Alrelin.BL.BaseControls;
using Alrelin.BL.BD;
using Alrelin.Auto.Controls.OptionControls;
using Alrelin.BL;
using Alrelin.Auto.Controls.Lists;


using System.Drawing;
using Alrelin.Common.Core;
using Alrelin.Auto.Controls;

namespace Alrelin.Auto.Controls
{
	/// <summary>
	/// Диалоговое окно запущенной программы для сервера LU-AUTO.
	/// </summary>
    public class MainFormServerBase : FormMainBase 
	{
        /// <summary>
        /// SDK port and IP saved by RememberSDKStatus, for CheckSDKStatus to compare against after
        /// the options dialog.
        /// </summary>
        ushort _sdkPort;
        string _sdkIp;

        /// <summary>
        /// The first four members are numbered 0–3 explicitly; the rest follow on as 4 to 9.
        /// </summary>
        protected enum Mode
        {
            настройкиРаспознавания = 0,
            настройкиПользователей = 1,
            персонализация = 2,
            настройка = 3,
            about,
            parking,
            report,
            reEnter,
            outOfParking,
            cutParking
        }

        #region Конструкторы

        public MainFormServerBase(bool IamCreatedByDesiner)
            :base(IamCreatedByDesiner)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calls the other constructor with true, the designer path.
        /// </summary>
        [Obsolete("Метод только для дезайнера форм, которому необходим этот конструктор. Необходимо вызывать метод MainFormServerBase(false)", false)]
        public MainFormServerBase()
            : this(true)
        {
        }

        /// <summary>
        /// Инициализация компонентов формы приложения.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));

            // 
            // dominationControl
            // 
            this.dominationControl.Name = "dominationControl";

            // 
            // FormMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(984, 705);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";


        }

        #endregion

        /// <summary>
        /// Set while an authorization dialog is open, so re-entrant calls return at once.
        /// </summary>
        bool _authDialogIsShown = false;
        /// <summary>
        /// Запустить диалоговое окно проверки прав.
        /// </summary>
        protected bool ShowAuthDialog(AuthorisationMode mode)
        {
            // A re-entrant call returns false, which callers treat the same as a cancelled dialog.
            if (_authDialogIsShown)
                return false;
            _authDialogIsShown = true;
            try
            {
                using (FormDAAuthorisation daa = new FormDAAuthorisation(mode))
                    return DialogResult.OK == daa.ShowDialog(this);
            }
            finally
            {
                // Runs even if the dialog throws, so the guard never stays stuck at true.
                _authDialogIsShown = false;
            }
        }

        #region Контроль прав доступа.

        /// <summary>
        /// В зависимости от прав управляемых полномочий, конфигурируется диалоговое окно.
        /// </summary>
        protected virtual void ApplyUserRights()
        {}

        #endregion

        #region Виртуальный канал

        /// <summary>
        /// Виртуальный канал успешно стартанул программу
        /// </summary>
        public override void OnSuccessInicialize()
        {
            // параметры прав
            ApplyUserRights();
            // Alerts are loaded before they are sent.
            AlertDispather.Instance.Load();

            AlertDispather.Instance.SendMessages();

            if(LoadedChannels != null)
            {
            // Keeps only the channels that belong to this application's key. ToArray never returns
            // null, so StartRecognize always gets an array here, even if it is empty.
            ChannelDescription[] channels =
                  (from ch in LoadedChannels where ch.appKey == _serverConfig.ApplicationKey select ch).ToArray();

            StartRecognize(channels);
            }
        }

        #endregion

        /// <summary>
        /// Попытаться выйти из программы.
        /// </summary>
        protected void TryExit()
        {
            // Users with the AllowExit right exit at once. Others must confirm through the
            // authorization dialog, and cancelling leaves the form open.
            if (!AuthUserHelper.Instance.UserRights.AllowExit)
                if (!ShowAuthDialog(AuthorisationMode.AllowExit))
                    return;

            CloseMainForm(false);
        }

        /// <summary>
        /// Попытаться показать главное диалоговое окно.
        /// </summary>
        protected void TryShow()
        {
            // Same check as TryExit, using the AllowHide right.
            if (!AuthUserHelper.Instance.UserRights.AllowHide)
                if (!ShowAuthDialog(AuthorisationMode.AllowHide))
                    return;

            this.Show();
        }

        #region Открытие диалоговых окон программы.

        /// <summary>
        /// Перейти в другой диалог программы.
        /// </summary>
        /// <param name="mode">Режим, в который хотим перейти.</param>
        protected void SetMode(Mode mode)
        {
            // Stays null for the modes handled inline (report, out-of-parking, cut-parking), so
            // the shared dialog block below skips them.
            Form frm = null;
                switch (mode)
                {
                    // Editing users needs a fresh authorization first. On cancel the method
                    // returns before ApplyUserRights runs.
                    case Mode.настройкиПользователей:
                        using (FormDAAuthorisation daa = new FormDAAuthorisation(true))
                            if (DialogResult.OK != daa.ShowDialog())
                                return;
                        frm = new UserAccessEditForm();
                        break;
                    case Mode.настройкиРаспознавания:
                        frm = new GroupEditForm();
                        break;
                    case Mode.персонализация:
                        frm = new AutoOwnerEditingForm();
                        break;
                    case Mode.настройка:
                        // Saved before the options form opens, so CheckSDKStatus can detect a
                        // changed IP or port afterwards.
                        RememberSDKStatus();
                        frm = new OptionForm(base.DominationUser);
                        break;
                    case Mode.about:
                        frm = new AboutForm();
                        break;
                    case Mode.parking:
                        frm = new ParkingForm();
                        break;
                    case Mode.report:
                    case Mode.outOfParking:
                    case Mode.cutParking:
                        // The filter is created only once and then reused, so earlier choices
                        // carry over between calls.
                        if(_reqFilter == null)
                            _reqFilter = new RequestFilter();

                        // The two parking modes force their filter type. A plain report keeps the
                        // previous type unless it was a parking type, in which case it resets to
                        // CarByMask. For example, cutParking followed by report goes Parking →
                        // CarByMask.
                        if (mode == Mode.outOfParking)
                            _reqFilter.filterType = RequestFilter.FilterType.RequestedCarsOutParking;
                        else if(mode == Mode.cutParking)
                            _reqFilter.filterType = RequestFilter.FilterType.Parking;
                        else if(_reqFilter.filterType == RequestFilter.FilterType.Parking || _reqFilter.filterType == RequestFilter.FilterType.RequestedCarsOutParking)
                            _reqFilter.filterType = RequestFilter.FilterType.CarByMask;

                            

                        // Saves the current alert-block value so the finally block can restore it.
                        bool block = DCRServerOptions.AlertBlock;
                        DCRServerOptions.AlertBlock = true;
                        CloseAllForm();

                        try
                        {
                            using (RequestFilterForm requestForm = new RequestFilterForm(_reqFilter, TopMost))
                            {
                                requestForm.ShowDialog(this);
                                RequestFilter reqFilter = requestForm.Filter;
                                // Only a correct filter is stored and reported on; otherwise the
                                // previous filter is kept.
                                if (reqFilter.Correct)
                                {
                                    _reqFilter = reqFilter;
                                    // Out-of-parking requests get their own report form; every
                                    // other filter type goes to ReportForm.
                                    if(_reqFilter.filterType == RequestFilter.FilterType.RequestedCarsOutParking)
                                        using (OutOfParkingForm requestReport = new OutOfParkingForm(reqFilter))
                                            requestReport.ShowDialog(this);

                                    else
                                        using (ReportForm requestReport = new ReportForm(ref reqFilter))
                                            requestReport.ShowDialog(this);
                                        
                                }
                            }
                        }
                        finally
                        {
                            DCRServerOptions.AlertBlock = block;
                        }

                        break;
                    case Mode.reEnter:
                        frm = new FormDAAuthorisation();
                        break;
                    default:
                        break;
                }

                // Shared path for modes that set frm: block alerts, close other forms, show the
                // dialog modally, restore the block value, then dispose the form.
                if (frm != null)
                {
                    bool block = DCRServerOptions.AlertBlock;
                    DCRServerOptions.AlertBlock = true;
                    CloseAllForm();
                    frm.ShowDialog(this);
                    DCRServerOptions.AlertBlock = block;
                    frm.Dispose();
                }

                // Pairs with RememberSDKStatus and runs only after the options dialog.
                if (mode == Mode.настройка)
                    CheckSDKStatus();

                // Runs after every mode except the cancelled user-editing case, so the menus
                // reflect any change in rights.
                ApplyUserRights();            
        }

        /// <summary>
        /// Запомнить состояние SDK сервера до настройки программы.
        /// </summary>
        private void RememberSDKStatus()
        {
            _sdkPort = DCRServerOptions.SDK.GetPort();
            _sdkIp = DCRServerOptions.SDK.GetIP();
        }

        /// <summary>
        /// После настройки программы проверить изменилось ли состояние SDK сервера и открыть или закрыть вответствии с переменными.
        /// </summary>
        private void CheckSDKStatus()
        {
            // Enabled but not running: start the server, and show a message only if the start
            // succeeds.
            if (DCRServerOptions.SDK.GetEnable() && !IsSDKServerStarted())
            {
                if (StartSDKServer())
                    MessageBox.Show(this, "SDK сервер успешно запущен.",
                        Alrelin.AppFramework.App.Name, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Information);
            }
            else if (!DCRServerOptions.SDK.GetEnable() && IsSDKServerStarted())
            {
                // Disabled but still running: stop the server and report it.
                StopSDKServer();
                MessageBox.Show(this, "SDK сервер остановлен.",
                        Alrelin.AppFramework.App.Name,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
            }
            else
            {
                // Reached when the running state already matches the setting. The server is
                // restarted only if it is enabled and its IP or port changed. For example, port
                // 5000 changed to 5001 while running leads to stop, then start.
                if (_sdkPort != DCRServerOptions.SDK.GetPort() || _sdkIp != DCRServerOptions.SDK.GetIP())
                {
                    if (DCRServerOptions.SDK.GetEnable())
                    {
                        StopSDKServer();
                        if (StartSDKServer())
                            MessageBox.Show(this, "SDK сервер успешно перезапущен.",
                                Alrelin.AppFramework.App.Name,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    }
                }
            }
        }

        #endregion
        public override void OnCloseVirtualView()
        {
            // Rights are reapplied when the virtual view closes, which lifts the channel-choice
            // lock.
            ApplyUserRights();
        }

        public override Form GetLogotipForm()
        {
            // The splash form is built from the server configuration's loading image.
            return new DominationHeadForm(_serverConfig.LoadingServerImg);
        }
        public override bool LoadUser()
        {
            // If the saved user cannot be loaded, the login dialog is shown; cancelling it returns
            // false.
            if (!AuthUserHelper.Instance.Load())
            {
                using (FormDAAuthorisation daa = new FormDAAuthorisation())
                    if (DialogResult.OK != daa.ShowDialog())
                        return false;
            }
            return true;
        }
        #region данные для создания отчета
        //отчеты
        RequestFilter _reqFilter = null;

        #endregion    

    }

}
