/*
 * Builds the main window of a plate-recognition server on top of the framework's form base. At
 * startup it checks the database link and version, loads the user, starts the recognition library
 * and fixes the channel count. It then connects the Domination control, builds the channels and
 * recognizer controls, and brings up the image server and the optional SDK server. BeforeStart
 * runs first, then StartDomination, then AfterStart; members that reach _recognizerControl without
 * ?. need StartDomination to have run. Closing is intercepted so the window hides to the tray
 * unless BeforeCloseFormBase has set _needClose. The public virtual no-op members at the end are
 * the hooks that derived forms fill in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;

using Domination;
using Alrelin.Auto.Core;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Installation;
using Alrelin.Auto.Core.Options;
using Alrelin.BL;
using Mirivio.Extentions.Configuration;
using Alrelin.BL.Net;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Global;
using Alrelin.Auto.Controls;
using Alrelin.Common.Controls;
using Alrelin.Common.Core;
using Alrelin.Extentions.HaspWrapper;
using Alrelin.Extentions.Loging;
using Alrelin.DominationWrapper;
using System.ComponentModel;


namespace Alrelin.Auto.Controls
{
    /// <summary>
    /// Overrides the base startup, channel and closing steps and implements IMainForm; concrete
    /// main forms supply behaviour through the virtual hooks at the bottom.
    /// </summary>
    public class FormMainBase : Common.Controls.FormDominationBase, IMainForm
    {
        /// <summary>
        /// Both config fields are assigned from the configuration manager's Current in the
        /// constructor and are used through different interfaces.
        /// </summary>
        protected IDbConfig _dbConfig;
        protected IServerConfig _serverConfig;
        private IConfigManager _configManager;

        /// <summary>
        /// These three stay null until StartDomination; _imageServer also stays null when its
        /// creation fails, which is why several members use ?. on them.
        /// </summary>
        private IRecognizerControl _recognizerControl = null;
        private ChannelsControl _channelsControl = null;
        private Server _imageServer = null;

        /// <summary>
        /// Set only in BeforeCloseFormBase; until then OnClosing cancels every close request.
        /// </summary>
        private bool _needClose = false;

        /// <summary>
        /// Stays -1 until BeforeStart; afterwards it holds the recognizer's channel count or
        /// MaxChannelCount, and GetChannels compares requested channels against it.
        /// </summary>
        private int _channelsNumber = -1;
        /// <summary>
        /// Counts socket failures across all image-server retries; nothing here resets it, so at
        /// most ErrorLimit retries happen in total.
        /// </summary>
        private int _errorCounter = 0;
        private const int ErrorLimit = 10;


        [Obsolete("Метод только для дезайнера форм, которому необходим этот конструктор. Необходимо вызывать метод FormMainBase(false)")]
        public FormMainBase() : this(true) {}

        /// <summary>
        /// The flag is passed unchanged to the base form.
        /// </summary>
        public FormMainBase(bool IamCreatedByDesiner)
            : base(IamCreatedByDesiner)
        {
            _configManager = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance;
            _dbConfig = _configManager.Current;
            _serverConfig = _configManager.Current;
        }

        /// <summary>
        /// Gives the base the error checker used by this application.
        /// </summary>
        protected override ErrorCheckerBase GetErrorChecker()
        {
                return new ErrorChecker();
        }

        /// <summary>
        /// Factory point; StartDomination calls it once with the control's image dispatcher and the
        /// subscriber, and derived forms may return their own implementation.
        /// </summary>
        protected virtual IRecognizerControl CreateRecognizerControl(Domination.IImageDispatcher6 imageDisp, ISubscriber subscr)
        {
            return new RecognizerControl(imageDisp, subscr);
        }

        /// <summary>
        /// Returns null before StartDomination or after a failed image-server creation.
        /// </summary>
        protected Server GetServer()
        {
            return _imageServer;
        }

        /// <summary>
        /// Each check that fails shows a message and returns false, which ends startup; only a
        /// status outside the known set or missing user rights throws.
        /// </summary>
        protected override bool BeforeStart()
        {
            // Runs ahead of the base checks and passes the executable's directory and application
            // type to PathHelper.
            MoveOldProfilesFromProgramDirectory();

            if (!base.BeforeStart())
                return false;
            
            HaspHelper.Instance.SetConfigurations();

            // The maxi version uses the configured database options; otherwise the connection is
            // set up for localhost.
            if (_serverConfig.IsMaxiVersion)
            {
                DBRequester.SetOptions(_dbConfig);
            }
            else
            {
                DBRequester.SetOptionsForLocalhost(_dbConfig);
            }

            // The status is obtained by checking against the version number held in the database
            // config.
            DBRequester.DatabaseStatus st = DBRequester.CheckDatabase(_dbConfig.DBVersionNumber);

            // On NoLink the user may open configuration, which starts the config tool and stops
            // startup; declining falls through to the switch and the NoLink error below.
            if (st == DBRequester.DatabaseStatus.NoLink)
            {
                if (DialogResult.Yes == MessageBox.Show("Соединение с базой данных не было установлено. Настройте параметры подключения и запустите приложение снова. Вы хотите произвести настройку подключения?",
                           App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    StartConfig(false);
                    return false;
                }
            }

            string message = null;
            switch (st)
            {
                case DBRequester.DatabaseStatus.WrongVersion:
                    message = "Номер версии базы данных не совпадает с номером версии Domination АВТО Сервер. Настройте параметры подключения к базе данных или переустановите базу данных, запустив \"SQL\\SQLSetup.exe\" c установочного диска. Выполнить настройку подключения сейчас?";
                    break;
                case DBRequester.DatabaseStatus.DamagedDB:
                    message = "База данных была повреждена. Переустановите базу данных, запустив \"SQL\\SQLSetup.exe\" c установочного диска.";
                    break;
                case DBRequester.DatabaseStatus.NoLink:
                    if (App.ApplicationType == AppFramework.ApplicationType.Demo)
                        message = "Нет связи с сервером базы данных, работа программы невозможна.\n\nЕсли база данных была установлена в демонстрационной версии, перезагрузите компьютер или переустановите базу данных.\n\nЕсли база данных была установлена в полной версии, убедитесь, что ключ защиты HASP установлен.";
                    else 
                        message = "Нет связи с сервером базы данных, работа сервера распознавания невозможна. Возможно, база данных установлена в демонстрационном режиме.\n\nЕсли база данных была установлена в полной версии, то запустите DominationAuto - Config, задайте порт сервера базы данных и перезагрузите компьютер.\r\n\r\nЕсли ошибка не устранена или база данных была установлена в демонстрационной версии, переустановите базу данных, запустив \"SQL\\SQLSetup.exe\" с установочного диска.";
                    break;
                case DBRequester.DatabaseStatus.OK:
                    message = null;
                    break;
                default:
                     // Any status other than the four handled ones aborts with an exception.
                     throw new Exception("Неизвестный статус базы данных.");
            }
            
            if (message != null)
            {
                // Only WrongVersion offers a Yes/No choice; Yes launches configuration with the
                // recognizer-start argument, No or any other status shows the error. Both paths
                // return false.
                if (st == DBRequester.DatabaseStatus.WrongVersion && MessageBox.Show(
                          message, App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    StartConfig(true);
                }
                else
                {
                    MessageBox.Show(message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }

            // The default LoadUser returns false, so a derived form must override it or startup
            // stops here.
            if (!LoadUser())
                return false;

            if (AuthUserHelper.Instance.UserRights == null)
                throw new Exception("Пользователь Domination АВТО не задан. Работа программы невозможна");

            // Answering anything but Yes clears the debug flag in the project options.
            if (ProjectOptions.Instance.Debug.Debug)
            {
                if (MessageBox.Show("Продолжить в отладочном режиме?", App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    ProjectOptions.Instance.Debug.Debug = false;
                }
            }
            
            // -1 from StartRecognizer means the user declined demo mode; forms that skip
            // recognition take the configured maximum instead.
            if (IsNeedStartRecognize())
            {
                _channelsNumber = StartRecognizer();
                if (_channelsNumber == -1)
                    return false;
            }
            else
                _channelsNumber = _serverConfig.MaxChannelCount;

            if (DCRServerOptions.IsFirstTime)
            {
                if (OnFirstTimeNeedExit())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Overriding this to false skips starting the library and also skips Recognizer.BreakAll
        /// on stop.
        /// </summary>
        protected virtual bool IsNeedStartRecognize()
        {
            return true;
        }

        /// <summary>
        /// Launches the config executable from the startup directory and adds the recognizer
        /// argument only when asked; any failure to start is reported as a missing file.
        /// </summary>
        public static void StartConfig(bool needStartAuto)
        {
            Process p = new Process();
            string s = Application.StartupPath + "\\DominationAutoConfig.exe";
            p.StartInfo.FileName = s;
            if (needStartAuto)
                p.StartInfo.Arguments = "-needStartRecognizer";
            try
            {
                p.Start();
            }
            catch
            {
                MessageBox.Show(string.Format("Не удается найти {0}", s), "Не удается найти указанный файл", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Maps the library's start code to a message; Success leaves it null, two count codes
        /// share one message, and unknown codes get a generic one. After an error, Yes marks the
        /// title as demo mode and No returns -1.
        /// </summary>
        private int StartRecognizer()
        {
            string message = null;
            switch(Recognizer.Start()) 
            {
                case Recognizer.StartErrorCode.Success:
                    message = null;
                    break;
                case Recognizer.StartErrorCode.LibError:
                    message = "Ошибка при инициализации библиотеки распознавания.";
                    break;
                case Recognizer.StartErrorCode.DeviceError:
                    message = "Ошибка при инициализации ключа Guardant.";
                    break;
                case Recognizer.StartErrorCode.FunctionsBlockError:
                    message = "Нет доступных каналов или использование функций распознавания автомобильных номеров запрещено.";
                    break;
                case Recognizer.StartErrorCode.WrongChannelCount:
                case Recognizer.StartErrorCode.NoAvailibleChanels:
                    message = "Не верное количество каналов распознавания.";
                    break;
                case Recognizer.StartErrorCode.LibVersionFailed:
                    message = "Библиотека распознавапния имеет неправильную версию.";
                    break;
                default:
                    message = "Неизвестная ошибка инициализации библиотеки распознавания.";
                    break;
            }
            if (message != null)
            {
                if (Recognizer.ErrorMessage != null)
                    message += "\n" + Recognizer.ErrorMessage;
                if (MessageBox.Show(this, string.Format("Работа функций распознавания невозможна: {0}\nПродолжить работу в демонстрационном режиме?", message),
                     App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    Text = string.Format("{0} [Демонстрационный режим]", App.Name);
                }
                else
                {
                    return -1;
                }
            }
            // Reached on success or after accepting demo mode; the count then comes from the
            // library in both cases.
            return Recognizer.ChannelsNumber;
        }

        /// <summary>
        /// Falls back to the auto-connecting user from the options; base authorization runs only
        /// when that one is empty too.
        /// </summary>
        protected override bool AuthorizeDomination()
        {
            if (DominationUser.IsEmpty)//для того, чтобы дать возможность при подключении к четвертой системе, которая была установлена перед этим
                DominationUser = DCRServerOptions.AutoConnectingUser;

            return !DominationUser.IsEmpty||base.AuthorizeDomination();
        }

        /// <summary>
        /// Requires a Domination user (see AuthorizeDomination). Any failure inside is logged and
        /// rethrown; the image server may still be unset after a socket failure, and members
        /// using it guard with ?. only in some places.
        /// </summary>
        protected override void StartDomination()
        {
            if (DominationUser.IsEmpty)
            {
                throw new Exception("Пользователь для подключения к серверам Domination не задан");
            }

            // The logo is shown and DoEvents lets it paint before the blocking connection work;
            // finally closes and disposes it whether or not startup succeeds.
            Form logotip = GetLogotipForm();

            try
            {
                if (logotip != null)
                {
                    logotip.Show();
                    Application.DoEvents();
                }

                base.StartDomination();

                // These lines use _idomControl, _viewManager and _serversManager, so they must
                // follow base.StartDomination.
                Global.IDominationControl = _idomControl;
                _channelsControl = new ChannelsControl(_viewManager, _serversManager);
                _channelsControl.ViewChanged += _channelsControl_ViewChanged;
                ChannelControlPlaced(_channelsControl);

                // The cast throws if the dispatcher does not implement IImageDispatcher6; the
                // catch below logs and rethrows that like any other failure.
                IImageDispatcher6 r = (IImageDispatcher6)dominationControl.ImageDispatcher;

                _recognizerControl = CreateRecognizerControl(r, _subscriber);
                _recognizerControl.ChangeWorkingMode += recognizerControl_ChangeWorkingMode;

                _recognizerControl.Dock = DockStyle.Fill;
                // The cast requires the recognizer implementation to derive from Control.
                MainPanelControls.Add((Control)_recognizerControl);

                // Called once after docking; OnRedraw repeats the call on each redraw.
                _recognizerControl.onMove();

                ImageServerInitialization(dominationControl);

                // The SDK server is started through _imageServer, which is still null if
                // image-server creation failed above; then it is started after a later retry.
                if (DCRServerOptions.SDK.GetEnable() && _imageServer != null)
                    StartSDKServer();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
                throw;
            }
            finally
            {
                if (logotip != null)
                {
                    logotip.Close();
                    logotip.Dispose();
                    logotip = null;
                }
            }
        }

        /// <summary>
        /// A socket failure is logged and the form subscribes to network availability changes so
        /// creation is retried later; any other failure only shows a message, with no retry. In
        /// both cases _imageServer stays as it was.
        /// </summary>
        private void ImageServerInitialization(Domination.DominationControl dominationControl1) 
        {
            try
            {
                _imageServer = Server.Instance(new MacrosManager(dominationControl1));
            }
            catch (System.Net.Sockets.SocketException sce)
            {
                Log.AddLog(sce);
                NetworkChange.NetworkAvailabilityChanged += NetworkAvailabilityChanged;
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
                ShowNetworkErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs from NetworkChange's event, off the UI thread, so StartSDKServer goes through
        /// Invoke because it shows a dialog owned by this form.
        /// </summary>
        private void NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e) 
        {
            try 
            {
                _imageServer = Server.Instance(new MacrosManager(dominationControl));
                if (DCRServerOptions.SDK.GetEnable() && !IsSDKServerStarted())
                    Invoke(new Func<bool>(StartSDKServer));
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Each socket failure waits five seconds and calls this handler again. Trace: the
                // first failure sees 0 and shows nothing, the second sees 1 and shows the notice,
                // and once the counter reaches 10 a further failure ends the retries silently.
                if (_errorCounter < ErrorLimit)
                {
                    if (_errorCounter == 1)
                    {
                        MessageBox.Show("Соединение с видеосервером отсутствует. Пожалуйста, дождитесь установки соединения", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    _errorCounter++;
                    Thread.Sleep(5000);
                    NetworkAvailabilityChanged(sender, e);

                }
            }
            catch (Exception ex)
            {
                ShowNetworkErrorMessage(ex.Message);
            }
        }

        private void ShowNetworkErrorMessage(string mess) 
        {
            MessageBox.Show(
                  string.Format("Не удалось получить доступ к видеосерверу: {0} \r\nПожалуйста, настройте параметры подключения", mess),
                  App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Expects _imageServer to be set. Codes outside the three listed leave the message null
        /// and return true; it returns bool so that it can be wrapped in Func&lt;bool&gt; for
        /// Invoke.
        /// </summary>
        protected bool StartSDKServer()
        {
            string message = null;
            switch (_imageServer.StartSDKServer())
            {
                case SDKServerStartErrorCode.WrongIp:
                    message = "Не правильно задан IP адрес";
                    break;
                case SDKServerStartErrorCode.WrongPort:
                    message = "Не правильно задан порт";
                    break;
                case SDKServerStartErrorCode.CannotStart:
                    message = "Возможно, указанный порт занят или IP адрес не доступен.";
                    break;
            }

            if (message != null)
            {
                message = "Невозможно запустить сервер для обслуживания SDK клиентов. SDK клиенты обслуживаться не будут. " + message;
                message += "\r\n\r\nДля того, чтобы запустить сервер для обслуживания SDK клиентов, проверьте настройки SDK подключения: Программа->Настройка, вкладка SDK.";
                MessageBox.Show(this, message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls the image server directly, so it needs _imageServer to be set.
        /// </summary>
        protected void StopSDKServer()
        {
            _imageServer.StopSDKServer();
        }

        /// <summary>
        /// Unlike StartSDKServer, this tolerates a missing image server and then reports false.
        /// </summary>
        protected bool IsSDKServerStarted()
        {
            return _imageServer != null && _imageServer.IsSDKServerStarted();
        }

        /// <summary>
        /// Keys are hooked and saved view options applied to the form only after base.AfterStart,
        /// then the success hook runs.
        /// </summary>
        protected override void AfterStart()
        {
            base.AfterStart();
            InicializeControls();
            ProjectOptions.Instance.View.Options.LoadParamToForm(this);
            OnSuccessInicialize();
        }
        private void InicializeControls()
        {
            KeyDown += FormMain_KeyDown;
        }


        /// <summary>
        /// Reads the channels stored for this application key from the database.
        /// </summary>
        protected override ChannelDescription[] GetSelectedChannels()
        {
            ChannelDescription[] channels = ChannelsRequester.GetChannels(_serverConfig.ApplicationKey);
            return channels;
        }
      
        /// <summary>
        /// Default hands the control to the base for placement; an override can place it elsewhere.
        /// </summary>
        public virtual void ChannelControlPlaced(ChannelsControl control)
        {
            SetControlToChannelsControl(control);
        }

        /// <summary>
        /// Passing false clears NeedRun so the application is not run again; the form's view
        /// settings are then saved before it closes.
        /// </summary>
        protected void CloseMainForm(bool restartNeededIfNonCriticalError)
        {
            if (!restartNeededIfNonCriticalError)
            {
                ApplicationBase.NeedRun = false;
            }

            ProjectOptions.Instance.View.Options.LoadParamsFromForm(this);
            ProjectOptions.Instance.Save();
            CloseForm();
        }

        protected void FlushDatabase()
        {
            _recognizerControl.FlushDatabase();
        }

        /// <summary>
        /// Re-enters itself on the UI thread when called from another thread. Order: exit hook,
        /// stop flag for channels, recognizer stop, library break (only if it was started), image
        /// server stop, then the derived hook.
        /// </summary>
        protected override void OnStopAllThreadsBase()
        {
            if (InvokeRequired)
            {
                StopAllThreadsHandler d = new StopAllThreadsHandler(OnStopAllThreadsBase);
                Invoke(d);
            }
            else
            {
                OnExitInic();
                if (_channelsControl != null)
                    _channelsControl.OnStop = true;
                _recognizerControl?.StopAll();
                if (IsNeedStartRecognize())
                    Recognizer.BreakAll();
                _imageServer?.Stop();
                OnStopAllThreads();
            }
        }

        /// <summary>
        /// An already cancelled close is left alone and a close after BeforeCloseFormBase goes to
        /// the base. Otherwise the close is cancelled, and with both tray hooks at their default
        /// false the window simply stays open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (e.Cancel)
                return;

            if (_needClose)
            {
                base.OnClosing(e);
                return;
            }

            e.Cancel = true;

            if (!MayHideToTray())
                return;

            // On hide, the recognizer's child forms are closed, and the virtual view is also
            // closed if recognition has started and channel choosing is active.
            if (OnHideToTrey())
            {
                Hide();
                if (_recognizerControl != null)
                {
                    _recognizerControl.CloseAllForm();
                    if (_recognizerControl.HadBeenStarted && OnChannelChoose)
                        CloseVirtualView();
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Forwards to RealtimeView, which defaults to true.
        /// </summary>
        protected override bool IsRealtime
        {
            get
            {
                return RealtimeView;
            }
        }

        /// <summary>
        /// Hiding to the tray sets the global flag and turns DirectX output off; showing turns it
        /// back on.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            bool inTrey = !Visible;
            Global.serverInTrey = inTrey;
            _recognizerControl?.SetDirectXOutput(!inTrey);
        }

        protected override void OnRedraw()
        {
            base.OnRedraw();
            _recognizerControl?.onMove();
        }

        /// <summary>
        /// Alerts stay blocked while the virtual view is open and are unblocked on close;
        /// recognizer forms are closed before the derived hook runs.
        /// </summary>
        protected override void OnOpenVirtualViewBase()
        {
            DCRServerOptions.AlertBlock = true;
            _recognizerControl.CloseAllForm();
            OnOpenVirtualView();
        }
        protected override void OnCloseVirtualViewBase()
        {
            DCRServerOptions.AlertBlock = false;
            OnCloseVirtualView();
        }
        /// <summary>
        /// Returning null makes the caller stop; the duplicate-name check runs before anything is
        /// read from the base.
        /// </summary>
        protected override ChannelDescription[] GetChannels()
        {
            _channelsControl.CheckChannels();

            if (_channelsControl.IsDuplicatedEntryExists)
            {
                MessageBox.Show("Названия каналов должны быть уникальными", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                _channelsControl.Focus();
                _channelsControl.Select();
                return null;
            }

            ChannelDescription[] channels = base.GetChannels();

            string[] channelsName = _channelsControl.ChannelNames;
            // Names are paired with base channels by index, so the two arrays must have equal
            // length.
            if (channelsName == null || channels == null || channelsName.Length != channels.Length)
                throw new Exception("Не верно заданы параметры");
            int neededChannels = 0;
            for (int i = 0; i < channels.Length; i++)
            {
                // Every channel gets its name, but only those marked Correct are counted.
                channels[i].channelName = channelsName[i];
                if (channels[i].Correct)
                    neededChannels++;
            }


            // Zero usable channels is accepted only in the Demo application type.
            if (neededChannels == 0 && App.ApplicationType != AppFramework.ApplicationType.Demo)
            {
                MessageBox.Show("Необходимо задать хотя бы один канал для распознавания", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            //информирование и проверка на то, что распознается больше чем есть каналов распознавания
            if (neededChannels > _channelsNumber && !Recognizer.DemoMode)
            {
                string requestedStr;
                // The separate branch gives singular wording for a single channel.
                if (_channelsNumber == 1)
                    requestedStr = "Будет распознаваться только первый канал.";
                else
                    requestedStr = string.Format("Будет распознаваться только первые {0} канала.", _channelsNumber);

                if (DialogResult.Cancel == MessageBox.Show(
                     string.Format("Количество доступных каналов - {0}, для распознования указано - {1}\r\n{2}", _channelsNumber, neededChannels, requestedStr),
                     App.Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                {
                    return null;
                }
            }
            return channels;
        }
        private void recognizerControl_ChangeWorkingMode(bool isNowWorkingMode)
        {
            OnChangeWorkingMode(isNowWorkingMode);
        }

        private void _channelsControl_ViewChanged()
        {
            OnViewChanged();
        }

        /// <summary>
        /// Makes the next OnClosing pass straight to the base close.
        /// </summary>
        protected override void BeforeCloseFormBase()
        {
            _needClose = true;
        }

        protected override void OnCloseFormBase()
        {
            OnExit();
        }

        protected override void OnStartServiceThreadsBase()
        {
            OnStartServiceThreads();
        }

        private void FormMain_KeyDown(object sender, KeyEventArgs e)
        {
            _recognizerControl.onKeyDown(e);
        }

        protected void ChangeMode()
        {
            _recognizerControl.ChangeMode();
        }

        protected bool IsWorkingMode
        {
            get
            {
                return _recognizerControl.IsWorkingMode;
            }
        }

        protected bool RecognitionHadBeenStarted
        {
            get
            {
                return _recognizerControl.HadBeenStarted;
            }
        }

       protected void CloseAllForm()
       {
           _recognizerControl?.CloseAllForm();
       }

        /// <summary>
        /// When the database has no channels for the key, they are inserted and given default
        /// rights; otherwise the new set is merged with the stored one.
        /// </summary>
        protected override void OnLoadChannels(ChannelDescription[] toLoad)
        {
            string appKey = _serverConfig.ApplicationKey;
            var channels = ChannelsRequester.GetChannels(appKey);
            if (channels == null)
            {
                ChannelsRequester.SetChannels(toLoad, appKey);
                AccessRequester.SetDefaultRigthForChannels(appKey);
            }
            else
                ChannelsRequester.UpdateChannels(toLoad, channels, appKey);
        }

        /// <summary>
        /// ChangeMode toggles the mode, so after Start it switches recognition into working mode.
        /// </summary>
        protected override void StartRecognizeProcess(ChannelDescription[] source, bool realtime)
        {
            _recognizerControl.Start(source, realtime);
            _recognizerControl.ChangeMode();
        }

        protected override void StopRecognizeProcess()
        {
            // Toggles out of working mode only when in it, then pauses.
            if (_recognizerControl.IsWorkingMode)
                _recognizerControl.ChangeMode();
            _recognizerControl.Pause();
        }

        private void MoveOldProfilesFromProgramDirectory()
        {
            string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
            PathHelper.CopyOldProfileToCommonAppDataDir(directoryName, App.ApplicationType);
        }

        public virtual void OnStopAllThreads() { }

        /// <summary>
        /// Default false stops BeforeStart, so a derived form must override this.
        /// </summary>
        public virtual bool LoadUser() 
        {
            return false;
        }

        /// <summary>
        /// Returning true on the first run stops startup.
        /// </summary>
        public virtual bool OnFirstTimeNeedExit()
        {
            return false;
        }

        /// <summary>
        /// Null means no logo is shown during connection.
        /// </summary>
        public virtual Form GetLogotipForm()
        {
            return null;

        }
        public virtual void OnSuccessInicialize() { }

        /// <summary>
        /// Both tray hooks default to false, which keeps the window open on a user close.
        /// </summary>
        public virtual bool MayHideToTray(){ return false; }

        public virtual bool OnHideToTrey() { return false; }

        public virtual void OnChangeWorkingMode(bool isNowWorkingMode) { }

        public virtual void OnExitInic() { }

        public virtual void OnExit() { }

        public virtual void OnOpenVirtualView() { }

        public virtual void OnCloseVirtualView() { }

        public virtual void OnStartServiceThreads() { }

        public virtual bool RealtimeView
        {
            get
            {
                return true;
            }
        }
        
        public virtual void OnViewChanged() { }

        /// <summary>
        /// Used to marshal OnStopAllThreadsBase onto the UI thread through Invoke.
        /// </summary>
        private delegate void StopAllThreadsHandler();
    }
}
