/*
 * Implements a side-panel dialog that finds Onvif cameras either by a timed network discovery or
 * by probing one typed address, and then hands the chosen camera's manager and stream descriptors
 * to a callback. Discovery replies arrive on a background thread. They pass through
 * OnFindDeviceAsync and OnNodeLoaded into the ListView, and BeginInvoke moves each UI step back to
 * the UI thread. Selecting a row stores its manager for the Add and Settings buttons. Both the
 * list path and the manual path end in TryAddCamera, which queries the device, checks compliance
 * and media support, closes the dialog and invokes the callback. The credential object passed in
 * is shared: AccountLogin updates it in place, and every manager created here is given it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using CommonControls.Dialogs;

using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;

using NLog;

using vi;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Диалог добавления камер Onvif /
    /// </summary>
    public class OnvifCamerasFinderView : ДиалогBase
    {
        #region Private fields

        /// <summary>
        /// Credential object shared with the caller. AccountLogin overwrites its UserName and
        /// Password, and every manager built here and every finder reopened from a settings editor
        /// receives this same instance.
        /// </summary>
        private readonly NetworkCredential _account;
        /// <summary>
        /// Manager of the row selected last. It is null until the first selection and keeps its
        /// value when the selection is cleared; only the disabled buttons stop it from being used
        /// then.
        /// </summary>
        private IOnvifManager _selectedOnvifCameraManager;

        private readonly ILogSystem _logSystem;
        private readonly IДиалогManager _dialogManager;
        private readonly IPКамера _camera;
        /// <summary>
        /// Called once a camera passes every check in TryAddCamera. Its arguments are the target
        /// camera, the manager, the main and additional stream descriptors, and the pull-point
        /// event address or null.
        /// </summary>
        private readonly Action<IPКамера, IOnvifManager, StreamUriDescriptor, StreamUriDescriptor, string> _onCameraSelect;
        /// <summary>
        /// Replaced by LoadDevice on every search, so stopFind cancels only the search started
        /// last.
        /// </summary>
        private CancellationTokenSource _findCamerasCancellationTokenSource;

        private readonly IOnvifServerInteractionManager _onvifServerInteraction;
        /// <summary>
        /// Camera number passed unchanged to every manager that OnvifDependencyResolver creates
        /// here.
        /// </summary>
        private readonly int _camNo;

        private readonly Logger _logger = LogManager.GetLogger("Onvif");

        #endregion

        #region Public ctors

        /// <summary>
        /// Stores the dependencies, builds the controls and copies the shared credentials into the
        /// login fields.
        /// </summary>
        public OnvifCamerasFinderView(IOnvifServerInteractionManager onvifServerInteraction, IPКамера camera, ILogSystem logSystem, IДиалогManager dialogManager, 
            Action<IPКамера, IOnvifManager, StreamUriDescriptor, StreamUriDescriptor, string> onCameraSelect, NetworkCredential account, int camNo)
        {
            _camNo = camNo;
            _account = account;
            _onvifServerInteraction = onvifServerInteraction;
            _onCameraSelect = onCameraSelect;
            _camera = camera;
            _dialogManager = dialogManager;
            _logSystem = logSystem;

            // The controls must exist before the text assignments below and before AccountLogin
            // writes to them.
            InitializeComponent();

            OnvifCameraLogin.Text = _account.UserName;
            OnvifCameraPass.Text = _account.Password;

            // A non-empty saved user name is applied at once, so the list and the "logged in as"
            // label start in the logged-in state. An empty name leaves the anonymous label from
            // the designer.
            if (_account.UserName != "")
            {
                AccountLogin();
            }
        }

       #endregion

        #region Private Methods

        /// <summary>
        /// Shows only the loader panel. FindDevices has already disabled the buttons before it
        /// calls LoadDevice.
        /// </summary>
        private void ShowCamerasSearchLoaderWrapper()
        {
            CamerasSearchLoaderWrapper.Visible = true;
        }

        /// <summary>
        /// Reverses both the loader and the button state that FindDevices set, apart from Select
        /// and Settings, which wait for a new selection. It must run on the UI thread, and
        /// OnFindCamerasComplete ensures that.
        /// </summary>
        private void HideCamerasSearchLoaderWrapper()
        {
            CamerasSearchLoaderWrapper.Visible = false;
            LoginButton.Enabled = true;
            stopFind.Visible = false;
            FindCamerasButton.Enabled = true;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Starts one discovery pass on a thread-pool task with a fresh cancellation source and
        /// returns at once. Rows reach the list later, one reply at a time.
        /// </summary>
        public void LoadDevice()
        {
            ShowCamerasSearchLoaderWrapper();
            // The handler is attached on every search, so after N searches it runs N times per
            // selection change. The repeated calls only set the same field and button states
            // again.
            CamerasListView.SelectedIndexChanged += CamerasListView_SelectedIndexChanged;

            // The previous source is replaced without being cancelled, so stopFind reaches only
            // this search.
            _findCamerasCancellationTokenSource = new CancellationTokenSource();
            // The same token also goes to StartNew, so a cancel that comes before the task starts
            // keeps the lambda from running.
            var token = _findCamerasCancellationTokenSource.Token;
            
            // StartNew with an async lambda returns a Task<Task>, and nothing waits on it. An
            // exception from discovery is not observed, and OnFindCamerasComplete is then never
            // reached, so the loader stays visible.
            Task.Factory.StartNew(async () => 
            {
                // Discovery runs for 5 seconds. The callback is invoked on a background thread for
                // each reply, so everything after it has to go back to the UI thread through
                // BeginInvoke.
                await _onvifServerInteraction.StartDiscovery(TimeSpan.FromSeconds(5), token, (name, uri) =>
                {
                    // Every reply gets its own new manager, duplicates included. AddCameraItem
                    // drops the duplicates later.
                    OnFindDeviceAsync(name, uri, OnNodeLoaded);
                }).Await();

                // This runs both when discovery ends and when it is cancelled early, if
                // StartDiscovery returns rather than throws on cancellation. It restores the
                // buttons that FindDevices disabled.
                OnFindCamerasComplete();
            }
            , token);
        }

        /// <summary>
        /// Builds a manager for one discovered address with the shared credentials as they are now
        /// and passes it, with the device name, to onCameraLoad. It runs synchronously on whatever
        /// thread the discovery callback uses.
        /// </summary>
        private void OnFindDeviceAsync(string name, Uri uri, Action<string, IOnvifManager> onCameraLoad)
        {
            // A new PTZVelocitySettings is built from the target camera for each call, so no two
            // managers share one settings object.
            var onvifCameraManager = OnvifDependencyResolver.Instance.GetOnvifCameraManager(
                _onvifServerInteraction,
                _account,
                _logSystem,
                uri,
                _camNo,
                new PTZVelocitySettings(_camera));
            
            // A newly found device has not yet been queried or logged into. TryAddCamera fills in
            // these flags later.
            onvifCameraManager.CameraIsOnvif = false; 
            onvifCameraManager.Authorized = false;

            // In LoadDevice, onCameraLoad is OnNodeLoaded, which moves to the UI thread itself.
            onCameraLoad.Invoke(name, onvifCameraManager);
        }

        /// <summary>
        /// Sets the discovery-side Add and Settings buttons from any thread. Off the UI thread the
        /// change is only queued with BeginInvoke, so it may not have happened yet when this
        /// returns.
        /// </summary>
        private void ChangeButtonsEnabled(bool enabledSelect, bool enabledSettings)
        {
            if (CamerasListView.InvokeRequired)
            {
                CamerasListView.BeginInvoke(new Action(() =>
                {
                    this.SelectCamerasButton.Enabled = enabledSelect;
                    this.CamerasSettingsButton.Enabled = enabledSettings;
                }));
            }
            else
            {
                this.SelectCamerasButton.Enabled = enabledSelect;
                this.CamerasSettingsButton.Enabled = enabledSettings;
            }
        }

        /// <summary>
        /// Keeps the selected manager and the Add and Settings buttons in step with the list
        /// selection.
        /// </summary>
        private void CamerasListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((ListView)sender).SelectedItems.Count > 0)
            {
                // MultiSelect is off, so the first selected item is the only one. Its Tag always
                // holds the manager set in OnNodeLoaded.
                _selectedOnvifCameraManager = (IOnvifManager)CamerasListView.SelectedItems[0].Tag;
                ChangeButtonsEnabled(true, true);
            }
            else
            {
                // Moving from one row to another first fires this with zero selected items, so the
                // buttons are disabled briefly and then enabled again by the second event.
                ChangeButtonsEnabled(false, false);
            }
        }

        /// <summary>
        /// Turns one found device into a row: the address text in the URL column, the name or the
        /// placeholder Н/Д in the second column, and the manager in Tag.
        /// </summary>
        private void OnNodeLoaded(string name, IOnvifManager onvifCameraManager)
        {
            // The method is re-posted to the UI thread before it touches the ListView item or the
            // control state.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, IOnvifManager>(OnNodeLoaded), name, onvifCameraManager);
                return;
            }

            // The list sorts ascending, so rows are ordered by this address text rather than by
            // the order in which replies arrive.
            var lvItem = new ListViewItem(onvifCameraManager.Uri.ToString());
            lvItem.Tag = onvifCameraManager;

            lvItem.SubItems.Add(string.IsNullOrEmpty(name) ? "Н/Д" : name);

            // This point is already on the UI thread, so AddCameraToListView takes its direct
            // branch.
            AddCameraToListView(lvItem);
        }

        /// <summary>
        /// Called from the discovery task, so HideCamerasSearchLoaderWrapper is queued to the UI
        /// thread through the list's BeginInvoke.
        /// </summary>
        private void OnFindCamerasComplete()
        {
            if (CamerasListView.InvokeRequired)
            {
                CamerasListView.BeginInvoke(new Action(HideCamerasSearchLoaderWrapper));
            }
            else
            {
                HideCamerasSearchLoaderWrapper();
            }
        }

        /// <summary>
        /// Добавление камер в ListView /
        /// </summary>
        /// <param name="lvItem"></param>
        private void AddCameraToListView(ListViewItem lvItem)
        {
            if (CamerasListView.InvokeRequired)
            {
                CamerasListView.BeginInvoke(new Action(() => AddCameraItem(lvItem)));
            }
            else
            {
                AddCameraItem(lvItem);
            }
        }

        /// <summary>
        /// Adds a row unless its address is already listed, then updates the count. Each reply is
        /// compared with every existing row.
        /// </summary>
        private void AddCameraItem(ListViewItem lvItem)
        {
            foreach (ListViewItem item in CamerasListView.Items)
            {
                // Devices often answer discovery more than once or on several interfaces. An item
                // whose Uri.Uri is already listed is ignored, so the count shows distinct
                // addresses only.
                if (((IOnvifManager)item.Tag).Uri.Uri == ((IOnvifManager)lvItem.Tag).Uri.Uri)
                {
                    return;
                }
            }

            CamerasListView.Items.Add(lvItem);
            // The count is taken after the add, so the first camera shows "Найдено камер: 1".
            label_Discovery_Summary.Text = $"Найдено камер: {CamerasListView.Items.Count}";
        }

        #endregion

        #region Events

        /// <summary>
        /// Closes through the base dialog without setting dialogResult to OK, which only a
        /// successful add does.
        /// </summary>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Закрыть();
        }

        private void SelectCamerasButton_Click(object sender, EventArgs e)
        {
            SelectCamera();
        }

        /// <summary>
        /// Discovery-side add: locks both buttons, shows a loading caption and passes the stored
        /// selection to TryAddCamera.
        /// </summary>
        private void SelectCamera()
        {
            ChangeButtonsEnabled(false, false);
            var onvifCameraManager = _selectedOnvifCameraManager;
            SelectCamerasButton.Text = "Загрузка ...";

            // The callback runs in the finally block of TryAddCamera, so the button text and state
            // are restored on success, on failure and on an exception.
            TryAddCamera(onvifCameraManager, (ocm) => 
            {
                SelectCamerasButton.Text = "Добавить камеру";
                ChangeButtonsEnabled(true, true);
            
            });
        }

        private void addCameraManual_Click(object sender, EventArgs e)
        {
            // The Tag is set only after a successful manual check, and the button is visible only
            // then. The current login is copied in because the check may have run before the
            // credentials changed.
            var onvifCameraManager = (IOnvifManager)conclusionLabel.Tag;

            onvifCameraManager.OnvifAccount.UserName = _account.UserName;
            onvifCameraManager.OnvifAccount.Password = _account.Password;

            // The manual buttons stay locked until TryAddCamera's finally block calls the restore
            // callback below.
            ChangeButtonsEnabledManual(false, false);
            addCameraManual.Text = "Загрузка ...";

            TryAddCamera(onvifCameraManager, (ocm) =>
            {
                addCameraManual.Text = "Добавить камеру";
                ChangeButtonsEnabledManual(true, true);
            });
        }

        /// <summary>
        /// This is async void, so an exception thrown after the try block, for example by a later
        /// check or by _onCameraSelect, goes to the synchronization context and is not caught here.
        /// </summary>
        private async void TryAddCamera(IOnvifManager onvifCameraManager, Action<IOnvifManager> onCameraFillSettings)
        {
            // Declared outside the try so that the checks after the finally block can read what
            // the requests returned.
            IEnumerable<StreamUriDescriptor> descriptors = Enumerable.Empty<StreamUriDescriptor>();
            string eventsPullpointUri = null;

            try
            {
                // The device time is read first, before the other requests. It is also the probe
                // that FindCameraManual uses to decide whether a device speaks Onvif.
                await onvifCameraManager.OnvifDeviceManager.FillSystemDateAndTimeAsync();
                // These requests run in order. If any of them throws, control jumps to the catch
                // and no later request is made.
                await onvifCameraManager.FillCameraSettingsAsync();

                descriptors = await onvifCameraManager.OnvifMediaManager.TryGetStreamsUrisAsync();

                // The event address is passed on only when the camera reports pull-point support.
                // Otherwise the callback receives null.
                if (onvifCameraManager.OnvifDeviceManager.Events_PullPointSupport)
                {
                    eventsPullpointUri = onvifCameraManager.OnvifDeviceManager.Events_XAddr;
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is logged. The caller gets no separate failure signal
                // besides the finally callback.
                var message = "При получении параметров Onvif произошла ошибка: " + exception.Message;

                _logSystem.log_добавитьСобытие(
                    new Событие(message, ТипСобытияEnum.ОшибкаСетевогоВзаимодействия));
                // The return inside the try still runs the finally block, so the caller's buttons
                // are re-enabled before this exits.
                return;
            }
            finally
            {
                // Both callers ignore the manager argument and use the callback only to restore
                // their own buttons.
                onCameraFillSettings(onvifCameraManager);
            }
            
            // The compliance and media checks run after the finally block, so the buttons are
            // already restored when one of them rejects the camera.
            if (!onvifCameraManager.OnvifDeviceManager.IsCompliant)
            {
                _logSystem.log_добавитьСобытие(
                    new Событие("Не получилось добавить камеру onvif!", ТипСобытияEnum.ОшибкаСетевогоВзаимодействия));
                return;
            }

            if (!onvifCameraManager.OnvifDeviceManager.IsMediaSupported)
            {
                _logSystem.log_добавитьСобытие(
                    new Событие("Данная камера не поддерживает вывод видео по протоколу Onvif!", ТипСобытияEnum.ОшибкаСетевогоВзаимодействия));
                return;
            }

            // A video device without a profile token is rejected with the same message as a device
            // that is not video, checked below.
            if (onvifCameraManager.IsVideo && onvifCameraManager.OnvifMediaManager.GetFirstProfileToken() == null)
            {
                _logSystem.log_добавитьСобытие(
                    new Событие("Не удается прочитать url потока. Возможно, не выполнен вход на камеру!", ТипСобытияEnum.ОшибкаСетевогоВзаимодействия));
                return;
            }

            if (!onvifCameraManager.IsVideo)
            {
                _logSystem.log_добавитьСобытие(
                    new Событие("Не удается прочитать url потока. Возможно, не выполнен вход на камеру!", ТипСобытияEnum.ОшибкаСетевогоВзаимодействия));
                return;
            }

            // The dialog is closed before the callback is invoked. The callback receives the first
            // descriptor as the main stream and the second as the additional one. Either may be
            // null: with a single stream the second is null, and with none both are null.
            this.dialogResult = DialogResult.OK;
            this.Закрыть();

            if (_onCameraSelect != null)
            {
                // Example: with three descriptors the first is passed as main, the second as
                // additional, and the third is dropped.
                _onCameraSelect(_camera, onvifCameraManager, descriptors.FirstOrDefault(), descriptors.Skip(1).FirstOrDefault(), eventsPullpointUri);
            }
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            AccountLogin();
        }

        /// <summary>
        /// This method does not contact the cameras. It only stores the typed credentials and
        /// resets the list for the next search.
        /// </summary>
        public void AccountLogin()
        {
            // Both selection buttons are disabled because the list is about to be cleared.
            SelectCamerasButton.Enabled = false;
            CamerasSettingsButton.Enabled = false;

            var account = new NetworkCredential();
            account.UserName = OnvifCameraLogin.Text;
            account.Password = OnvifCameraPass.Text;

            // The shared credential object is updated in place rather than replaced. Managers
            // created later, the manual path and dialogs reopened from the settings editor all
            // read this same instance.
            _account.UserName = account.UserName;
            _account.Password = account.Password;

            // An empty login shows the anonymous label, and the password is never displayed.
            CurrentLogin.Text = string.IsNullOrEmpty(_account.UserName) ? "анонимный пользователь" : _account.UserName;
                        
            // Managers already in the list were built with the previous credentials, so they are
            // dropped and a new search is needed.
            CamerasListView.Items.Clear();
            label_Discovery_Summary.Text = String.Empty;
        }

        /// <summary>
        /// stopFind is made visible here and then again a few lines later. Both lines leave it in
        /// the same state.
        /// </summary>
        public void FindDevices()
        {
            // Logging in, searching and acting on a listed manager are blocked until
            // HideCamerasSearchLoaderWrapper re-enables Login and Find; Select and Settings stay
            // off until a new selection.
            LoginButton.Enabled = false;
            SelectCamerasButton.Enabled = false;
            FindCamerasButton.Enabled = false;
            CamerasSettingsButton.Enabled = false;
            stopFind.Visible = true;

            // Old rows are removed before the new search, so the count label starts again from 1.
            this.CamerasListView.Items.Clear();
            this.label_Discovery_Summary.Text = String.Empty;
            this.stopFind.Visible = true;

            this.LoadDevice();
        }

        /// <summary>
        /// The lambda with ip, rPort and zbPort ignores its arguments. When the editor closes, this
        /// dialog is replaced by a new instance that searches again, and closing that instance also
        /// closes this one.
        /// </summary>
        private void EditCamerasSettings_Click(object sender, EventArgs e)
        {
            //контроллер настройки онвиф камеры
            var onvifCameraSettingsEditorViewWrapper = new OnvifCameraSettingsEditorViewWrapper(
                _selectedOnvifCameraManager,
                _camera,
                (ip, rPort, zbPort) => { return; },
                _logSystem);

            // FillOnvifInfo runs before the editor is shown, on the manager selected in the list.
            onvifCameraSettingsEditorViewWrapper.FillOnvifInfo();

            _dialogManager.показатьДиалогСбоку(onvifCameraSettingsEditorViewWrapper, (s, m) =>
                {
                    m.закрытьДиалогСбоку();
                    // The new finder shares _account. Its constructor already calls AccountLogin
                    // when the name is non-empty, and the explicit call below also covers an empty
                    // name by setting the anonymous label.
                    var fsd = new OnvifCamerasFinderView(_onvifServerInteraction, _camera, _logSystem, m, _onCameraSelect, _account, _camNo);
                    fsd.AccountLogin();
                    // The search starts before показатьДиалогСбоку shows the new finder.
                    fsd.FindDevices();
                    m.показатьДиалогСбоку(fsd, (диалог, manager) =>
                    {
                        manager.закрытьДиалогСбоку();
                        Закрыть();
                    });
                });
        }

        private void testCameraButton_Click(object sender, EventArgs e)
        {
            FindCameraManual();
        }

        private async void FindCameraManual()
        {
            Uri uri;
            if (!Uri.TryCreate("http://" + ManualIPAddress.Text, UriKind.Absolute, out uri))
            {
                conclusionLabel.Text = "Введите корректный адрес камеры (напр., 192.168.0.2:80)";
                conclusionLabel.ForeColor = Color.Red;
                 return;
            }

            conclusionLabel.Text = "Идет определение камеры...";
            conclusionLabel.ForeColor = Color.Black;

            buttonSettingsManual.Visible = false;
            addCameraManual.Visible = false;
            // The previous result is cleared before the request, so the add and settings buttons
            // never act on a stale manager while this check is pending.
            conclusionLabel.Tag = null;

            // A new manager is built for every check, using the shared credentials as they are
            // now.
            var onvifCameraManager = OnvifDependencyResolver.Instance.GetOnvifCameraManager(
                _onvifServerInteraction,
                _account,
                _logSystem,
                uri,
                _camNo,
                new PTZVelocitySettings(_camera));

            try
            {
                // Success here only means the device answered a time request. Credentials and
                // media support are checked later, in TryAddCamera.
                await onvifCameraManager.OnvifDeviceManager.FillSystemDateAndTimeAsync();

                conclusionLabel.Text = "Устройство " + uri.ToString() + " определено как Onvif";
                conclusionLabel.ForeColor = Color.Green;
                buttonSettingsManual.Visible = true;
                addCameraManual.Visible = true;
                conclusionLabel.Tag = onvifCameraManager;
            }
            catch (Exception)
            {
                conclusionLabel.Text = "Устройство не поддерживает стандарт Onvif";
                conclusionLabel.ForeColor = Color.Red;
                buttonSettingsManual.Visible = false;
                addCameraManual.Visible = false;
            }
        }

        /// <summary>
        /// Copies the current login into the manager found manually, as addCameraManual_Click does,
        /// then opens the settings editor for that manager.
        /// </summary>
        private void buttonSettingsManual_Click(object sender, EventArgs e)
        {
            var onvifCameraManager = (IOnvifManager)conclusionLabel.Tag;
            onvifCameraManager.OnvifAccount.UserName = _account.UserName;
            onvifCameraManager.OnvifAccount.Password = _account.Password;

            var onvifCameraSettingsEditorViewWrapper = new OnvifCameraSettingsEditorViewWrapper(
                onvifCameraManager,
                _camera,
                (ip, rPort, zbPort) => { return; }, 
              _logSystem);

            onvifCameraSettingsEditorViewWrapper.FillOnvifInfo();

            _dialogManager.показатьДиалогСбоку(onvifCameraSettingsEditorViewWrapper, (s, m) =>
            {
                m.закрытьДиалогСбоку();
                var fsd = 
                    new OnvifCamerasFinderView(_onvifServerInteraction, _camera, _logSystem, m, _onCameraSelect, _account, _camNo);

                // The settings editor may have changed the address, so the new dialog is filled
                // with the manager's current host and port and rechecks it.
                fsd.ManualIPAddress.Text = onvifCameraManager.Uri.Host + ":" + onvifCameraManager.Uri.Port;
                // FindCameraManual is async void, so this call only starts the probe, and its
                // result fills the new dialog later.
                fsd.FindCameraManual();
                m.показатьДиалогСбоку(fsd, (диалог, manager) =>
                {
                    manager.закрытьДиалогСбоку();
                    Закрыть();
                });
            });
        }

        private void ChangeButtonsEnabledManual(bool enabledSelect, bool enabledSettings)
        {
            // The check is made on CamerasListView because it shares its thread with these
            // buttons.
            if (CamerasListView.InvokeRequired)
            {
                CamerasListView.BeginInvoke(new Action(() =>
                {
                    this.addCameraManual.Enabled = enabledSelect;
                    this.buttonSettingsManual.Enabled = enabledSettings;
                }));
            }
            else
            {
                this.addCameraManual.Enabled = enabledSelect;
                this.buttonSettingsManual.Enabled = enabledSettings;
            }
        }

        private void stopFind_Click(object sender, EventArgs e)
        {
            // The token source is null until the first search has run. The catch covers that case
            // and a source that has already been disposed, so pressing Stop never throws.
            try
            {
                _findCamerasCancellationTokenSource.Cancel();
            }
            catch (Exception) 
            { };
        }

        private void FindCamerasButton_Click(object sender, EventArgs e)
        {
            this.FindDevices();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer container that Dispose releases together with the dialog.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button SelectCamerasButton;
        private System.Windows.Forms.ListView CamerasListView;
        private System.Windows.Forms.TextBox OnvifCameraLogin;
        private System.Windows.Forms.Label OnvifCameraLoginLabel;
        private System.Windows.Forms.Label OnvifCameraPassLabel;
        private System.Windows.Forms.TextBox OnvifCameraPass;
        private System.Windows.Forms.Button LoginButton;
        private System.Windows.Forms.ColumnHeader URL;
        private System.Windows.Forms.ColumnHeader Manufacturer;
        private System.Windows.Forms.Label CurrentLoginLabel;
        private System.Windows.Forms.Label CurrentLogin;
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Panel with the loader image and caption, shown only while a search runs.
        /// </summary>
        private System.Windows.Forms.Panel CamerasSearchLoaderWrapper;
        private System.Windows.Forms.Label CamerasSearchLabel;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button CamerasSettingsButton;
        private System.Windows.Forms.Label DiscoveryLabel;
        private System.Windows.Forms.Label ManualLabel;
        private System.Windows.Forms.Button testCameraButton;
        private System.Windows.Forms.Button addCameraManual;
        private System.Windows.Forms.Button buttonSettingsManual;
        /// <summary>
        /// Besides showing the result text, its Tag holds the manager from the last successful
        /// manual check, or null.
        /// </summary>
        private System.Windows.Forms.Label conclusionLabel;
        private System.Windows.Forms.Label httpLabel;
        /// <summary>
        /// Public; buttonSettingsManual_Click fills it on a new finder before calling
        /// FindCameraManual there.
        /// </summary>
        public System.Windows.Forms.TextBox ManualIPAddress;
        /// <summary>
        /// Visible only while a search runs; it cancels the current discovery token.
        /// </summary>
        private System.Windows.Forms.Button stopFind;
        private System.Windows.Forms.Button FindCamerasButton;
        /// <summary>
        /// Shows the number of distinct addresses found, and is emptied by login and by each new
        /// search.
        /// </summary>
        private System.Windows.Forms.Label label_Discovery_Summary;

        /// <summary>
        /// Releases the designer components only on an explicit Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: Select and Settings start disabled, the loader, Stop and the manual
        /// buttons start hidden, and the list is single-select, sorted ascending, in Details view.
        /// </summary>
        private void InitializeComponent()
        {
            this.SelectCamerasButton = new System.Windows.Forms.Button();
            this.CamerasListView = new System.Windows.Forms.ListView();
            this.URL = new System.Windows.Forms.ColumnHeader();
            this.Manufacturer = new System.Windows.Forms.ColumnHeader();
            this.OnvifCameraLogin = new System.Windows.Forms.TextBox();
            this.OnvifCameraLoginLabel = new System.Windows.Forms.Label();
            this.OnvifCameraPassLabel = new System.Windows.Forms.Label();
            this.OnvifCameraPass = new System.Windows.Forms.TextBox();
            this.LoginButton = new System.Windows.Forms.Button();
            this.CurrentLoginLabel = new System.Windows.Forms.Label();
            this.CurrentLogin = new System.Windows.Forms.Label();
            this.CamerasSearchLoaderWrapper = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.CamerasSearchLabel = new System.Windows.Forms.Label();
            this.CloseButton = new System.Windows.Forms.Button();
            this.CamerasSettingsButton = new System.Windows.Forms.Button();
            this.DiscoveryLabel = new System.Windows.Forms.Label();
            this.ManualLabel = new System.Windows.Forms.Label();
            this.ManualIPAddress = new System.Windows.Forms.TextBox();
            this.testCameraButton = new System.Windows.Forms.Button();
            this.addCameraManual = new System.Windows.Forms.Button();
            this.buttonSettingsManual = new System.Windows.Forms.Button();
            this.conclusionLabel = new System.Windows.Forms.Label();
            this.httpLabel = new System.Windows.Forms.Label();
            this.stopFind = new System.Windows.Forms.Button();
            this.FindCamerasButton = new System.Windows.Forms.Button();
            this.label_Discovery_Summary = new System.Windows.Forms.Label();
            this.CamerasSearchLoaderWrapper.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // SelectCamerasButton
            // 
            this.SelectCamerasButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectCamerasButton.Enabled = false;
            this.SelectCamerasButton.Location = new System.Drawing.Point(353, 330);
            this.SelectCamerasButton.Name = "SelectCamerasButton";
            this.SelectCamerasButton.Size = new System.Drawing.Size(105, 23);
            this.SelectCamerasButton.TabIndex = 0;
            this.SelectCamerasButton.Text = "Добавить камеру";
            this.SelectCamerasButton.UseVisualStyleBackColor = true;
            this.SelectCamerasButton.Click += new System.EventHandler(this.SelectCamerasButton_Click);
            // 
            // CamerasListView
            // 
            this.CamerasListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CamerasListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CamerasListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.URL,
            this.Manufacturer});
            this.CamerasListView.FullRowSelect = true;
            this.CamerasListView.GridLines = true;
            this.CamerasListView.Location = new System.Drawing.Point(6, 125);
            this.CamerasListView.MultiSelect = false;
            this.CamerasListView.Name = "CamerasListView";
            this.CamerasListView.Size = new System.Drawing.Size(452, 195);
            this.CamerasListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.CamerasListView.TabIndex = 1;
            this.CamerasListView.TileSize = new System.Drawing.Size(400, 100);
            this.CamerasListView.UseCompatibleStateImageBehavior = false;
            this.CamerasListView.View = System.Windows.Forms.View.Details;
            // 
            // URL
            // 
            this.URL.Text = "URL";
            this.URL.Width = 196;
            // 
            // Manufacturer
            // 
            this.Manufacturer.Text = "Название";
            this.Manufacturer.Width = 100;
            // 
            // OnvifCameraLogin
            // 
            this.OnvifCameraLogin.Location = new System.Drawing.Point(61, 7);
            this.OnvifCameraLogin.Name = "OnvifCameraLogin";
            this.OnvifCameraLogin.Size = new System.Drawing.Size(100, 20);
            this.OnvifCameraLogin.TabIndex = 2;
            // 
            // OnvifCameraLoginLabel
            // 
            this.OnvifCameraLoginLabel.AutoSize = true;
            this.OnvifCameraLoginLabel.Location = new System.Drawing.Point(5, 11);
            this.OnvifCameraLoginLabel.Name = "OnvifCameraLoginLabel";
            this.OnvifCameraLoginLabel.Size = new System.Drawing.Size(38, 13);
            this.OnvifCameraLoginLabel.TabIndex = 3;
            this.OnvifCameraLoginLabel.Text = "Логин";
            // 
            // OnvifCameraPassLabel
            // 
            this.OnvifCameraPassLabel.AutoSize = true;
            this.OnvifCameraPassLabel.Location = new System.Drawing.Point(5, 39);
            this.OnvifCameraPassLabel.Name = "OnvifCameraPassLabel";
            this.OnvifCameraPassLabel.Size = new System.Drawing.Size(45, 13);
            this.OnvifCameraPassLabel.TabIndex = 4;
            this.OnvifCameraPassLabel.Text = "Пароль";
            // 
            // OnvifCameraPass
            // 
            this.OnvifCameraPass.Location = new System.Drawing.Point(61, 36);
            this.OnvifCameraPass.Name = "OnvifCameraPass";
            this.OnvifCameraPass.PasswordChar = '*';
            this.OnvifCameraPass.Size = new System.Drawing.Size(100, 20);
            this.OnvifCameraPass.TabIndex = 5;
            this.OnvifCameraPass.UseSystemPasswordChar = true;
            // 
            // LoginButton
            // 
            this.LoginButton.Location = new System.Drawing.Point(180, 33);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(107, 23);
            this.LoginButton.TabIndex = 6;
            this.LoginButton.Text = "Войти";
            this.LoginButton.UseVisualStyleBackColor = true;
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
            // 
            // CurrentLoginLabel
            // 
            this.CurrentLoginLabel.AutoSize = true;
            this.CurrentLoginLabel.Location = new System.Drawing.Point(177, 11);
            this.CurrentLoginLabel.Name = "CurrentLoginLabel";
            this.CurrentLoginLabel.Size = new System.Drawing.Size(81, 13);
            this.CurrentLoginLabel.TabIndex = 7;
            this.CurrentLoginLabel.Text = "Вы вошли как ";
            // 
            // CurrentLogin
            // 
            this.CurrentLogin.AutoSize = true;
            this.CurrentLogin.Location = new System.Drawing.Point(252, 11);
            this.CurrentLogin.Name = "CurrentLogin";
            this.CurrentLogin.Size = new System.Drawing.Size(139, 13);
            this.CurrentLogin.TabIndex = 8;
            this.CurrentLogin.Text = "анонимный пользователь";
            // 
            // CamerasSearchLoaderWrapper
            // 
            this.CamerasSearchLoaderWrapper.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CamerasSearchLoaderWrapper.Controls.Add(this.pictureBox1);
            this.CamerasSearchLoaderWrapper.Controls.Add(this.CamerasSearchLabel);
            this.CamerasSearchLoaderWrapper.Location = new System.Drawing.Point(166, 86);
            this.CamerasSearchLoaderWrapper.Name = "CamerasSearchLoaderWrapper";
            this.CamerasSearchLoaderWrapper.Size = new System.Drawing.Size(243, 33);
            this.CamerasSearchLoaderWrapper.TabIndex = 10;
            this.CamerasSearchLoaderWrapper.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ВидеоКлиент.Properties.Resources.ajax_loader;
            this.pictureBox1.Location = new System.Drawing.Point(3, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(52, 17);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // CamerasSearchLabel
            // 
            this.CamerasSearchLabel.AutoSize = true;
            this.CamerasSearchLabel.Location = new System.Drawing.Point(56, 10);
            this.CamerasSearchLabel.Name = "CamerasSearchLabel";
            this.CamerasSearchLabel.Size = new System.Drawing.Size(83, 13);
            this.CamerasSearchLabel.TabIndex = 10;
            this.CamerasSearchLabel.Text = "Поиск камер...";
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.Location = new System.Drawing.Point(372, 478);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(86, 23);
            this.CloseButton.TabIndex = 0;
            this.CloseButton.Text = "Закрыть";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // CamerasSettingsButton
            // 
            this.CamerasSettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CamerasSettingsButton.Enabled = false;
            this.CamerasSettingsButton.Location = new System.Drawing.Point(272, 330);
            this.CamerasSettingsButton.Name = "CamerasSettingsButton";
            this.CamerasSettingsButton.Size = new System.Drawing.Size(75, 23);
            this.CamerasSettingsButton.TabIndex = 11;
            this.CamerasSettingsButton.Text = "Настройки";
            this.CamerasSettingsButton.UseVisualStyleBackColor = true;
            this.CamerasSettingsButton.Click += new System.EventHandler(this.EditCamerasSettings_Click);
            // 
            // DiscoveryLabel
            // 
            this.DiscoveryLabel.AutoSize = true;
            this.DiscoveryLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.DiscoveryLabel.Location = new System.Drawing.Point(3, 64);
            this.DiscoveryLabel.Name = "DiscoveryLabel";
            this.DiscoveryLabel.Size = new System.Drawing.Size(229, 17);
            this.DiscoveryLabel.TabIndex = 12;
            this.DiscoveryLabel.Text = "Автоматический поиск камер";
            // 
            // ManualLabel
            // 
            this.ManualLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ManualLabel.AutoSize = true;
            this.ManualLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ManualLabel.Location = new System.Drawing.Point(4, 373);
            this.ManualLabel.Name = "ManualLabel";
            this.ManualLabel.Size = new System.Drawing.Size(156, 17);
            this.ManualLabel.TabIndex = 13;
            this.ManualLabel.Text = "Ручное добавление";
            // 
            // ManualIPAddress
            // 
            this.ManualIPAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ManualIPAddress.Location = new System.Drawing.Point(46, 395);
            this.ManualIPAddress.Name = "ManualIPAddress";
            this.ManualIPAddress.Size = new System.Drawing.Size(328, 20);
            this.ManualIPAddress.TabIndex = 14;
            this.ManualIPAddress.Text = "192.168.0.1:80";
            // 
            // testCameraButton
            // 
            this.testCameraButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.testCameraButton.Location = new System.Drawing.Point(380, 393);
            this.testCameraButton.Name = "testCameraButton";
            this.testCameraButton.Size = new System.Drawing.Size(78, 23);
            this.testCameraButton.TabIndex = 15;
            this.testCameraButton.Text = "Проверить";
            this.testCameraButton.UseVisualStyleBackColor = true;
            this.testCameraButton.Click += new System.EventHandler(this.testCameraButton_Click);
            // 
            // addCameraManual
            // 
            this.addCameraManual.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.addCameraManual.Location = new System.Drawing.Point(353, 426);
            this.addCameraManual.Name = "addCameraManual";
            this.addCameraManual.Size = new System.Drawing.Size(105, 23);
            this.addCameraManual.TabIndex = 16;
            this.addCameraManual.Text = "Добавить камеру";
            this.addCameraManual.UseVisualStyleBackColor = true;
            this.addCameraManual.Visible = false;
            this.addCameraManual.Click += new System.EventHandler(this.addCameraManual_Click);
            // 
            // buttonSettingsManual
            // 
            this.buttonSettingsManual.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSettingsManual.Location = new System.Drawing.Point(272, 426);
            this.buttonSettingsManual.Name = "buttonSettingsManual";
            this.buttonSettingsManual.Size = new System.Drawing.Size(75, 23);
            this.buttonSettingsManual.TabIndex = 17;
            this.buttonSettingsManual.Text = "Настройки";
            this.buttonSettingsManual.UseVisualStyleBackColor = true;
            this.buttonSettingsManual.Visible = false;
            this.buttonSettingsManual.Click += new System.EventHandler(this.buttonSettingsManual_Click);
            // 
            // conclusionLabel
            // 
            this.conclusionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.conclusionLabel.Location = new System.Drawing.Point(8, 431);
            this.conclusionLabel.Name = "conclusionLabel";
            this.conclusionLabel.Size = new System.Drawing.Size(258, 63);
            this.conclusionLabel.TabIndex = 18;
            this.conclusionLabel.Text = "Введите адрес камеры";
            // 
            // httpLabel
            // 
            this.httpLabel.AutoSize = true;
            this.httpLabel.Location = new System.Drawing.Point(8, 399);
            this.httpLabel.Name = "httpLabel";
            this.httpLabel.Size = new System.Drawing.Size(38, 13);
            this.httpLabel.TabIndex = 19;
            this.httpLabel.Text = "http://";
            // 
            // stopFind
            // 
            this.stopFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.stopFind.Location = new System.Drawing.Point(415, 92);
            this.stopFind.Name = "stopFind";
            this.stopFind.Size = new System.Drawing.Size(41, 23);
            this.stopFind.TabIndex = 20;
            this.stopFind.Text = "Стоп";
            this.stopFind.UseVisualStyleBackColor = true;
            this.stopFind.Visible = false;
            this.stopFind.Click += new System.EventHandler(this.stopFind_Click);
            // 
            // FindCamerasButton
            // 
            this.FindCamerasButton.Location = new System.Drawing.Point(7, 92);
            this.FindCamerasButton.Name = "FindCamerasButton";
            this.FindCamerasButton.Size = new System.Drawing.Size(153, 23);
            this.FindCamerasButton.TabIndex = 21;
            this.FindCamerasButton.Text = "Поиск камер";
            this.FindCamerasButton.UseVisualStyleBackColor = true;
            this.FindCamerasButton.Click += new System.EventHandler(this.FindCamerasButton_Click);
            // 
            // label_Discovery_Summary
            // 
            this.label_Discovery_Summary.AutoSize = true;
            this.label_Discovery_Summary.Location = new System.Drawing.Point(3, 330);
            this.label_Discovery_Summary.Name = "label_Discovery_Summary";
            this.label_Discovery_Summary.Size = new System.Drawing.Size(0, 13);
            this.label_Discovery_Summary.TabIndex = 22;
            // 
            // OnvifCamerasFinderView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.label_Discovery_Summary);
            this.Controls.Add(this.FindCamerasButton);
            this.Controls.Add(this.stopFind);
            this.Controls.Add(this.addCameraManual);
            this.Controls.Add(this.buttonSettingsManual);
            this.Controls.Add(this.httpLabel);
            this.Controls.Add(this.conclusionLabel);
            this.Controls.Add(this.testCameraButton);
            this.Controls.Add(this.ManualIPAddress);
            this.Controls.Add(this.ManualLabel);
            this.Controls.Add(this.DiscoveryLabel);
            this.Controls.Add(this.CamerasSettingsButton);
            this.Controls.Add(this.SelectCamerasButton);
            this.Controls.Add(this.CamerasSearchLoaderWrapper);
            this.Controls.Add(this.CurrentLogin);
            this.Controls.Add(this.CurrentLoginLabel);
            this.Controls.Add(this.LoginButton);
            this.Controls.Add(this.OnvifCameraPass);
            this.Controls.Add(this.OnvifCameraPassLabel);
            this.Controls.Add(this.OnvifCameraLoginLabel);
            this.Controls.Add(this.OnvifCameraLogin);
            this.Controls.Add(this.CamerasListView);
            this.Controls.Add(this.CloseButton);
            this.Name = "OnvifCamerasFinderView";
            this.Size = new System.Drawing.Size(461, 508);
            this.CamerasSearchLoaderWrapper.ResumeLayout(false);
            this.CamerasSearchLoaderWrapper.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
