/*
 * A WinForms dialog that loads a camera's ONVIF settings in the background and then shows an
 * editor for them. While loading it shows a busy image and a label. Afterwards it embeds a WPF
 * editor view through an ElementHost, or shows an error text if loading failed. Save is disabled
 * until loading succeeds. Saving writes several setting groups to the camera in parallel, logs the
 * result of each group, reboots the camera if the network change asks for it, and passes the
 * device's address and ports to the supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonControls.Dialogs;
using NLog;
using vi;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.Properties;

namespace ВидеоКлиент.utils.Dialogs {
    public class OnvifCameraSettingsEditorViewWrapper : ДиалогBase {
        private ViewWrapper _wpfctl;
        private readonly vi.ILogSystem _logSystem;
        private IOnvifManager _onvifCameraManager;
        private readonly Imp.IPКамера _camera;
        /// <summary>
        /// Called after saving with the parsed device address, the RTSP port and the HTTP port; it
        /// may be null, which is checked before the call.
        /// </summary>
        private readonly Action<IPAddress, int?, int?> _changeCameraSettings;
        private System.ComponentModel.IContainer components;
        private Button CloseButton;
        private Button SaveButton;
        private PictureBox pictureBox1;
        private Label TextLabel;
        private readonly Logger _logger = LogManager.GetLogger("Onvif");

        public OnvifCameraSettingsEditorViewWrapper(IOnvifManager onvifCameraManager, Imp.IPКамера camera, Action<IPAddress, int?, int?> changeCameraIP, vi.ILogSystem logSystem) {
            _changeCameraSettings = changeCameraIP;

            _onvifCameraManager = onvifCameraManager;
            _camera = camera;
            InitializeComponent();
            _logSystem = logSystem;
        }

        /// <summary>
        /// The WPF wrapper is disposed only when the base close reports success; `_wpfctl` stays
        /// null until FillSettingsList runs, hence the null-conditional call.
        /// </summary>
        public override bool Закрыть() {
            bool result = base.Закрыть();
            if (result) {
                _wpfctl?.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Queries the camera in sequence: date and time first, then the settings, then the stream
        /// URIs. Because of ConfigureAwait(false) the code after each await may run on a pool
        /// thread, so every UI update goes through BeginInvoke. The three known exception types get
        /// fixed messages; any other exception shows its own message, and that catch must stay
        /// last.
        /// </summary>
        public async Task FillOnvifInfo() {
            _logger.Trace("Start FillOnvifInfo");
            try {
                _logger.Trace("Получение SystemDateAndTime");
                await _onvifCameraManager.OnvifDeviceManager.FillSystemDateAndTimeAsync().ConfigureAwait(false);
                _logger.Trace("FillCameraSettings");
                await _onvifCameraManager.FillCameraSettingsAsync(false).ConfigureAwait(false);
                await _onvifCameraManager.OnvifMediaManager.TryGetStreamsUrisAsync().ConfigureAwait(false);
                _logger.Trace("Значения настроек камеры получены");
                BeginInvoke(new Action<IOnvifManager>(OnCameraSettingsLoaded), _onvifCameraManager);
            }
            catch (OnvifCameraNotSupportedException) {
                BeginInvoke(new Action<string>(OnCameraSettingsLoadedFault), "Камера не поддерживает запрошеное действие.");
            }
            catch (OnvifCameraTimeoutException) {
                BeginInvoke(new Action<string>(OnCameraSettingsLoadedFault), "Превышено время ожидание ответа от камеры.");
            }
            catch (HttpStatusException e) {
                BeginInvoke(new Action<string>(OnCameraSettingsLoadedFault), string.Format("Ошибка HTTP : {0} {1}", e.StatusCode, e.Message));
            }
            catch (Exception e) {
                BeginInvoke(new Action<string>(OnCameraSettingsLoadedFault), e.Message);
            }
        }

        /// <summary>
        /// Replaces the busy image with the warning icon and shows the reason; Save stays disabled.
        /// </summary>
        private void OnCameraSettingsLoadedFault(string faultText) {
            pictureBox1.Image = Resources.warning;
            TextLabel.Text = faultText;
        }

        /// <summary>
        /// Runs on the UI thread. It hides the busy image and enables Save, then either shows a
        /// failure text for a null manager or hides the label and builds the editor.
        /// </summary>
        private void OnCameraSettingsLoaded(IOnvifManager onvifCameraManager) {
            pictureBox1.Visible = false;
            SaveButton.Enabled = true;
            if (onvifCameraManager == null) {
                TextLabel.Text = "Не удалось загрузить настройки камеры. \r\nВозможно, указан неверный пароль.\r\nВозможно, камера не поддерживает данный функционал.";
                return;
            }
            TextLabel.Visible = false;
            FillSettingsList(onvifCameraManager);
        }

        [STAThread]
        public void FillSettingsList(IOnvifManager onvifCameraManager) {
            _onvifCameraManager = onvifCameraManager;
            // The resolver returns a wrapper whose View becomes the hosted WPF content; the dialog
            // passes itself as the owner argument.
            _wpfctl = OnvifDependencyResolver.Instance.GetOnvifCameraSettingsEditorView(_onvifCameraManager, _camera, this);
            // The host covers the top 382 pixels, which leaves room for the buttons at y 392. It
            // starts at the dialog's current width and stretches with it because of its left and
            // right anchors.
            var wfHost = new System.Windows.Forms.Integration.ElementHost { Child = _wpfctl.View, Location = new Point(0, 0), Anchor = AnchorStyles.Left | AnchorStyles.Right, Width = Width, Height = 382 };
            Controls.Add(wfHost);
        }

        private void CloseButton_Click(object sender, EventArgs e) {
            Закрыть();
        }

        private void SaveButton_Click(object sender, EventArgs e) {
            // The host name is read once on the UI thread so that every log message below can name
            // the camera.
            var cameraUri = _onvifCameraManager.Uri.Host;

            var tasks = new List<Task<Task>>();
            // The outer task keeps the waiting off the UI thread; the ContinueWith below runs once
            // it finishes, whether or not any save failed.
            Task.Factory.StartNew(() => {
                bool rebootNeeded = false;
                // Запись события в журнал
                string messageText = String.Format("Сохранение параметров Onvif камеры {0}...", cameraUri);
                _logSystem.log_добавитьСобытие(new Событие(messageText, ТипСобытияEnum.Информация));
                // StartNew with an async lambda returns Task<Task>. The outer task ends at the
                // first await, and only the inner task tracks the real save, which is why the
                // tasks are unwrapped below.
                var taskSaveNetPoints = Task.Factory.StartNew(async () => {
                    await _onvifCameraManager.SaveImagingSettingsAsync().ConfigureAwait(false);
                });
                var taskSaveNetInts = Task.Factory.StartNew(async () => {
                    // Set by the inner task and read only after WaitAll, so the value is final
                    // when it is checked.
                    rebootNeeded = await _onvifCameraManager.OnvifDeviceManager.SetNetworkInterfacesAsync();
                });
                var taskSaveVideoConf = Task.Factory.StartNew(async () => {
                    await _onvifCameraManager.SetVideoEncoderConfigurationAsync();
                });
                var taskSaveNetProtocols = Task.Factory.StartNew(async () => {
                    await _onvifCameraManager.OnvifDeviceManager.SetNetworkProtocolsAsync();
                });
                var taskSaveAnalytics = Task.Factory.StartNew(async () => {
                    await _onvifCameraManager.SetAnalyticsConfigurationAsync();
                });
                // The profiles and PTZ tasks do nothing and finish at once, so they always log as
                // successful.
                var taskSaveProfiles = Task.Factory.StartNew(async () => {
                });
                var taskSavePtzConf = Task.Factory.StartNew(async () => {
                });
                tasks = new List<Task<Task>>() {
                    taskSaveNetPoints,
                    taskSaveNetInts,
                    taskSaveVideoConf,
                    taskSaveNetProtocols,
                    taskSaveAnalytics,
                    taskSaveProfiles,
                    taskSavePtzConf
                };
                // The unwrapped tasks are the real save operations. WaitAll throws an
                // AggregateException if any of them failed; it is swallowed here because the
                // continuation checks each task's fault.
                Task[] taskArray = tasks.Select(t => t.Unwrap()).ToArray();
                try { Task.WaitAll(taskArray); } catch (AggregateException) { }
                if (rebootNeeded) {
                    // The reboot is started but not awaited.
                    _onvifCameraManager.OnvifDeviceManager.RebootAsync();
                }
            }).ContinueWith(task => {
                // Each t.Result is the inner task, already finished because of WaitAll, so reading
                // it does not block and IsFaulted is final.
                if (tasks.Where(t => t.Result.IsFaulted).Any()) {
                    foreach (var t in tasks) {
                        string taskName = "";
                        // The list position gives the section name; for example, index 1 is the
                        // network-interface save.
                        if (tasks.IndexOf(t) == 0) taskName = "настроек изображения";
                        if (tasks.IndexOf(t) == 1) taskName = "сетевых настроек";
                        if (tasks.IndexOf(t) == 2) taskName = "конфигураций видео";
                        if (tasks.IndexOf(t) == 3) taskName = "настроек сетевых протоколов";
                        if (tasks.IndexOf(t) == 4) taskName = "настроек аналитики";
                        if (tasks.IndexOf(t) == 5) taskName = "профилей";
                        if (tasks.IndexOf(t) == 6) taskName = "настроек PTZ";
                        if (t.Result.IsFaulted) {
                            string reason = "";
                            // Checks the inner exception's message against known phrases, and a
                            // later match overrides an earlier one. If there is no inner
                            // exception, the resulting exception is caught and the reason stays
                            // empty.
                            try {
                                if (t.Result.Exception.InnerException.Message.ToLower().Contains("not supported")) reason = "Данная возможность не поддерживается.";
                                if (t.Result.Exception.InnerException.Message.ToLower().Contains("not implemented")) reason = "Данная возможность не поддерживается.";
                                if (t.Result.Exception.InnerException.Message.Contains("не поддерживается")) reason = "Данная возможность не поддерживается.";
                                if (t.Result.Exception.InnerException.Message.Contains("The configuration parameters are not possible to set")) reason = "Невозможно применить установленные параметры конфигурации.";
                            } catch (Exception) {}
                            string messageText = String.Format("Сохранение {0} onvif камеры {1} не выполнено! " + reason, taskName, cameraUri);
                            _logSystem.log_добавитьСобытие(new Событие(messageText, ТипСобытияEnum.Ошибка));
                        } else {
                            string messageText = String.Format("Сохранение {0} onvif камеры {1} успешно выполнено!", taskName, cameraUri);
                            _logSystem.log_добавитьСобытие(new Событие(messageText, ТипСобытияEnum.Информация));
                        }
                    }
                } else {
                    string messageText = String.Format("Настройки onvif камеры {0} успешно сохранены!", cameraUri);
                    _logSystem.log_добавитьСобытие(new Событие(messageText, ТипСобытияEnum.Информация));
                }

                // обновление IP-адреса и порта камеры у плеера
                var ipText = _onvifCameraManager.OnvifDeviceManager.DeviceAddress;
                if (!String.IsNullOrEmpty(ipText)) {
                    IPAddress newAddress;
                    // If parsing fails, newAddress stays null and null is still passed to the
                    // callback; for example, a host name instead of an IP gives null.
                    IPAddress.TryParse(ipText, out newAddress);
                    if (_changeCameraSettings != null) {
                        _changeCameraSettings(newAddress, _onvifCameraManager.OnvifDeviceManager.RTSPPort, _onvifCameraManager.OnvifDeviceManager.HTTPPort);
                    }
                }
            });
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for a 300×422 dialog: Save starts disabled, the busy image and the
        /// "loading" label sit in the area that the editor host later covers, and the buttons are
        /// anchored to the bottom right.
        /// </summary>
        private void InitializeComponent() {
            CloseButton = new Button();
            SaveButton = new Button();
            pictureBox1 = new PictureBox();
            TextLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            //
            // CloseButton
            //
            CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CloseButton.Location = new Point(215, 392);
            CloseButton.Name = "CloseButton";
            CloseButton.Size = new Size(75, 23);
            CloseButton.TabIndex = 1;
            CloseButton.Text = "Закрыть";
            CloseButton.UseVisualStyleBackColor = true;
            CloseButton.Click += CloseButton_Click;
            //
            // SaveButton
            //
            SaveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            SaveButton.Enabled = false;
            SaveButton.Location = new Point(134, 392);
            SaveButton.Name = "SaveButton";
            SaveButton.Size = new Size(75, 23);
            SaveButton.TabIndex = 2;
            SaveButton.Text = "Сохранить";
            SaveButton.UseVisualStyleBackColor = true;
            SaveButton.Click += SaveButton_Click;
            //
            // pictureBox1
            //
            pictureBox1.Cursor = Cursors.WaitCursor;
            pictureBox1.Image = Resources.ajax_loader;
            pictureBox1.Location = new Point(19, 121);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(50, 57);
            pictureBox1.TabIndex = 5;
            pictureBox1.TabStop = false;
            //
            // TextLabel
            //
            TextLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TextLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
            TextLabel.Location = new Point(80, 116);
            TextLabel.Name = "TextLabel";
            TextLabel.Size = new Size(202, 190);
            TextLabel.TabIndex = 4;
            TextLabel.Text = "Загрузка настроек..";
            //
            // OnvifCameraSettingsEditorViewWrapper
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLightLight;
            Controls.Add(SaveButton);
            Controls.Add(CloseButton);
            Controls.Add(pictureBox1);
            Controls.Add(TextLabel);
            Name = "OnvifCameraSettingsEditorViewWrapper";
            Size = new Size(300, 422);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
