/*
 * A Windows Forms dialog for viewing and changing the motion detector settings of one Dahua
 * channel through a DahuaSdkManager. The login button resolves the camera's channel number, logs
 * in through the SDK and fills the activity checkbox and the two combo boxes from the device. The
 * settings panel stays disabled until that succeeds. The mask button switches between an editing
 * step and an apply step: editing installs a detector editing mechanism on the alarm detector
 * container and loads it with the device's current mask, and applying writes the edited zones and
 * both combo values back to the SDK and removes the mechanism. The save button sends the activity
 * flag and saves the parameters for the channel, and failures are written to the log system
 * instead of being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cells;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.DahuaRegistrator.SDK;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Convertors;
using CommonControls.Dialogs;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
    public class DahuaSDKSettingsEditorDialog : ДиалогBase
    {
        #region foes
        /// <summary>
        /// Supplies the registrator detector, video panels, command panel and objects inspector
        /// used while editing the mask, and holds the editing mechanism set through SetMech.
        /// </summary>
        private readonly DahuaAlarmDetectorContainer _alarmDetectorContainer;
        /// <summary>
        /// SDK session used for login, reading settings and writing them back; every channel
        /// argument passed to it comes from the same pure/hybrid lookup on _ipКамера.
        /// </summary>
        private readonly DahuaSdkManager _sdk;

        private readonly IPКамера _ipКамера;
        private readonly ILogSystem _logSystem;
        #endregion
        #region инициализация

        /// <summary>
        /// Builds only the layout and leaves the four injected fields null; the event handlers
        /// dereference those fields, so they need the four-argument constructor.
        /// </summary>
        public DahuaSDKSettingsEditorDialog()
        {
            InitializeComponent();
        }

        private void MotionConfigPanel_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The combo boxes are created by InitializeComponent, so their item lists can only be
        /// filled after it has run.
        /// </summary>
        public DahuaSDKSettingsEditorDialog(DahuaAlarmDetectorContainer alarmDetectorContainer,
            DahuaSdkManager sdk, 
            IPКамера ipКамера,
            ILogSystem logSystem)
        {
            _alarmDetectorContainer = alarmDetectorContainer;
            _sdk = sdk;
            _ipКамера = ipКамера;
            _logSystem = logSystem;
            InitializeComponent();

            // Sensitivity choices: Range(1, 101) yields 1..101, and keeping multiples of 5 gives
            // 5, 10, ..., 100 (20 items), so 0 is not offered.
            comboBox_local_sensetivity.Items.AddRange(Enumerable.Range(1, 101).Where(i => i % 5 == 0).Select(e1 => e1.ToString()).ToArray());
            // Threshold choices start at 0: Range(0, 101) gives 0..100, which is filtered to 0, 5,
            // ..., 100 (21 items).
            comboBox_threshold.Items.AddRange(Enumerable.Range(0, 101).Where(i => i % 5 == 0).Select(e1 => e1.ToString()).ToArray());

            ZenroRixRegSensitivityConverter.GetAllLevels();

            // Both combo boxes and their labels stay disabled until the mask button enters editing
            // mode; DropDownList restricts their text to the listed numbers, which the apply step
            // parses with Convert.ToInt32.
            comboBox_local_sensetivity.Enabled = false;
            comboBox_local_sensetivity.DropDownStyle = ComboBoxStyle.DropDownList;

            comboBox_threshold.Enabled = false;
            comboBox_threshold.DropDownStyle = ComboBoxStyle.DropDownList;

            label_local_sensetivity.Enabled = false;
            label_threshold.Enabled = false;
            // Save stays off until a login has filled the fields.
            button_save_changes.Enabled = false;
        }

        #endregion

        #region Параметры

        /// <summary>
        /// True for models the helper classifies as a Dahua channel or a Dahua registrator; such
        /// cameras get their channel number and registrator manager from the server's
        /// DahuaEncoderManager.
        /// </summary>
        public bool IsPureDahua
        {
            get { return IPCamModelHelper.IsDahuaChannel(_ipКамера.Model) || IPCamModelHelper.IsDahuaReg(_ipКамера.Model); }
        }

        /// <summary>
        /// Only consulted when IsPureDahua is false, and routes lookups to the server's
        /// DahuaEncoderHybridManager; if neither property holds, the channel stays 0 and no
        /// registrator manager is looked up.
        /// </summary>
        public bool IsHybridDahua
        {
            get { return IPCamModelHelper.IsDominationDahuaEncoder(_ipКамера.Model) || IPCamModelHelper.IsDominationDahuaChannel(_ipКамера.Model); }
        }
        #endregion

        #region Обработчики событий

        /// <summary>
        /// The finally block hides the loader on every exit, but the panel is re-enabled only on
        /// the success path. A failed login therefore leaves the settings disabled, while the login
        /// button, which sits outside the panel, stays available for another attempt.
        /// </summary>
        private async void LoginAndFillMotionConfig_Click(object sender, EventArgs e)
        {
            try
            {
                StartLoad();

                // Channel lookup repeated before each SDK call in this dialog: the pure or hybrid
                // encoder manager maps the camera's ordinal number to a channel, and the channel
                // stays 0 for other models.
                int channel = 0;
                if (IsPureDahua)
                {
                    channel = _ipКамера.Сервер.DahuaEncoderManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                }
                else if (IsHybridDahua)
                {
                    channel = _ipКамера.Сервер.DahuaEncoderHybridManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                }

                string result;
                try
                {
                    try
                    {
                        result = await _sdk.LoginAsync(channel);
                    }
                    catch (AggregateException aggregateEx)
                    {
                        // Rethrows the inner exception so the catch clauses below can match a
                        // DahuaRegLoginException that arrives wrapped in an AggregateException.
                        throw aggregateEx.InnerException;
                    }
                }
                catch (DahuaRegLoginException lginEx)
                {
                    // A login refusal is logged as information with the exception's own message;
                    // any other failure is logged as an error naming the encoder address.
                    SettingsEditorPanel.Enabled = false;
                    _logSystem.log_добавитьСобытие(new Событие(lginEx.ErrorMessage, ТипСобытияEnum.Информация));
                    return;
                }
                catch (Exception)
                {
                    SettingsEditorPanel.Enabled = false;
                    _logSystem.log_добавитьСобытие(new Событие(string.Format("Ошибка соединения с сервером-энкодером {0}", _ipКамера.IPDirectly), ТипСобытияEnum.Ошибка));
                    return;
                }

                // Parses the login response for this channel before the getters below read any
                // settings from the SDK.
                _sdk.ParseConnectData(result, channel);
                SettingsEditorPanel.Enabled = true;

                // The login is done once per dialog, and the button stays disabled afterwards.
                button_login.Enabled = false;

                //заполняем поля Motion detection config 
                var lvl = _sdk.GetDetectorEnabled();
                detectorEnabledCheckbox.Checked = lvl;

                int x1 = _sdk.GetLocalSensitivity();
                int localSensValue = Convert.ToInt32(x1.ToString());
                // Rounds down to the nearest multiple of 5 so the value matches a list item: 37
                // gives 37 - 2 = 35.
                if (localSensValue % 5 != 0)
                {
                    int temp = localSensValue % 5;
                    localSensValue = localSensValue - temp;
                }

                // The sensitivity list has no 0, so a device value from 0 to 4, which rounds to 0,
                // is shown as 5.
                if (localSensValue == 0)
                    localSensValue = 5;

                comboBox_local_sensetivity.SelectedItem = localSensValue.ToString();

                int x2 = _sdk.GetThreshold();
                int min_bd_sensitivity = Convert.ToInt32(x2.ToString());
                // Uses the same rounding for the threshold, so 63 becomes 60; 0 is kept because
                // the threshold list contains it.
                if (min_bd_sensitivity % 5 != 0)
                {
                    int temp = min_bd_sensitivity % 5;
                    min_bd_sensitivity = min_bd_sensitivity - temp;
                }

                comboBox_threshold.SelectedItem = min_bd_sensitivity.ToString();

                button_save_changes.Enabled = true;

                StopLoad();
            }
            catch (Exception)
            {
                // Failures after login, while parsing the response or reading settings, are logged
                // at debug level and leave the panel disabled.
                SettingsEditorPanel.Enabled = false;
                _logSystem.log_добавитьСобытие(new Событие("Вход на энкодер не выполнен или не удалось загрузить необходимую информацию энкодера.", ТипСобытияEnum.Отладка));
            }
            finally
            {
                loader.Visible = false;
            }
        }

        private void CloseDialog(object sender, EventArgs e)
        {
            Закрыть();
        }

        //изменить маску детектора
        private void EditDetectorMask(object sender, EventArgs e)
        {
            // Guard against a nested click while one is still being handled. The outer finally
            // clears the flag on every path, including the early return below.
            if (_isEditDetectorMaskAction)
                return;

            _isEditDetectorMaskAction = true;

            try
            {
                // Mask editing works on the video cell that shows this camera, so a camera not
                // placed in a view only gets a message box and nothing changes.
                if (!_ipКамера.камераПривязанаКЯчейке())
                {
                    MessageBox.Show("Для редактирования маски камеры добавьте камеру в вид.");
                    return;
                }

                // The first click enters editing mode and the next one applies the changes;
                // _isEditDetectorMode records which of the two is due.
                if (!_isEditDetectorMode)
                {
                    _isEditDetectorMode = true;
                    button_edit_detector_mask.Text = "Применить";

                    comboBox_local_sensetivity.Enabled = true;
                    comboBox_threshold.Enabled = true;

                    label_local_sensetivity.Enabled = true;
                    label_threshold.Enabled = true;

                    // Save is disabled while editing, so settings cannot be saved until the mask
                    // has been applied.
                    button_save_changes.Enabled = false;

                    // Reuses the container's existing editing mechanism if there is one; otherwise
                    // creates one from the container's panels and the log system.
                    var мех = _alarmDetectorContainer.МеханизмРедактированияДетекторов ??
                                         new МеханизмРедактированияДетекторов(
                                             _alarmDetectorContainer.VideoPanelsManager, 
                                             _alarmDetectorContainer.ПанельКоманд, 
                                             _alarmDetectorContainer.ObjectsInspector,
                                             _logSystem);

                    ((МеханизмРедактированияДетекторов)мех).HideButtonsMode = true;
                    // The mechanism is installed and its grid sized to the SDK's mask columns and
                    // rows before the device mask is loaded into the detector.
                    _alarmDetectorContainer.SetMech(мех);

                    var cols = _sdk.MaskColsCount;
                    var rows = _sdk.MaskRowsCount;
                    ((МеханизмРедактированияДетекторов)мех).SetMaskZone(cols, rows);

                    // These are the alarm detector and video input of the registrator detector
                    // pair. The mask and sensitivity are read from the registrator manager for
                    // that input's ordinal, chosen by the same pure/hybrid test as the channel
                    // lookup.
                    var detector = _alarmDetectorContainer.ДетекторРегистратора.дваДетектора.Тревога;
                    var ch = _alarmDetectorContainer.ДетекторРегистратора.дваДетектора.Видеовход;

                    DahuaSdkManager man = null;
                    
                    if (IsPureDahua)
                    {
                        man = ch.Сервер.DahuaEncoderManager.GetRegistratorManager(ch.ПорядковыйНомер);
                    }
                    else if (IsHybridDahua)
                    {
                        man = ch.Сервер.DahuaEncoderHybridManager.GetRegistratorManager(ch.ПорядковыйНомер);
                    }

                    // With no manager, either because the model is neither pure nor hybrid or
                    // because none was returned, the detector keeps its current mask and
                    // sensitivity and editing still starts.
                    if (man != null)
                    {
                        var arr = man.GetMotionMask();

                        // The manager's ILevel is converted to a percentage by the sensitivity
                        // converter before being stored on the alarm detector.
                        var sens = ZenroRixRegSensitivityConverter.ConvertPerIntToPerctnt(man.ILevel);

                        // The detector grid is resized to the SDK dimensions before the device
                        // mask array is assigned. The matching video cell, if one is found, gets
                        // the same zone grid and mask.
                        detector.ChangeMaskSize(cols, rows);
                        var cell = Helpers.найтиСоответствующуюЯчейку(ch, _alarmDetectorContainer.VideoPanelsManager) as TVideoCell;
                        if (cell != null)
                        {
                            cell.ChangeDetectorZones(cols, rows);
                            cell.SetDetectorMask(arr, true);
                        }

                        detector.Область = arr;
                        detector.дваДетектора.Тревога.Область = arr;
                        detector.дваДетектора.Тревога.Чувствительность = sens;
                    }

                    мех.начатьРедактированиеЗонДетекции(_alarmDetectorContainer.ДетекторРегистратора);
                }
                else
                {
                    // Apply step: the panel is disabled while the zones and parameters are
                    // written, and StopLoad in the finally re-enables it even if a write throws.
                    // If a write does throw, the dialog stays in editing mode, so the next click
                    // tries the apply again.
                    StartLoad();
                    try
                    {
                        //сохраняем состояние детектора на экземпляре SDK
                        var det = _alarmDetectorContainer.ДетекторРегистратора;

                        int channel = 0;
                        if (IsPureDahua)
                        {
                            channel = _ipКамера.Сервер.DahuaEncoderManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                        }
                        else if (IsHybridDahua)
                        {
                            channel = _ipКамера.Сервер.DahuaEncoderHybridManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                        }

                        _sdk.SetDetectorsZones(channel, det);

                        //сохранем локальную чувствительность и порог
                        _sdk.SetDetectorMaskParams(Convert.ToInt32(comboBox_local_sensetivity.Text), Convert.ToInt32(comboBox_threshold.Text));

                        //отключаем режим редактирования
                        _alarmDetectorContainer.SetMech(null);

                        // Returns to view mode: the button text, combo boxes and labels go back to
                        // their initial state, and saving is allowed again.
                        _isEditDetectorMode = false;
                        button_edit_detector_mask.Text = "Изменить";

                        comboBox_local_sensetivity.Enabled = false;
                        comboBox_threshold.Enabled = false;

                        label_local_sensetivity.Enabled = false;
                        label_threshold.Enabled = false;

                        button_save_changes.Enabled = true;
                    }
                    finally
                    {
                        StopLoad();
                    }
                }
            }
            finally
            {
                _isEditDetectorMaskAction = false;
            }
        }

        //сохранить изменения
        private void SaveChanges(object sender, EventArgs e)
        {
            // StartLoad disables the panel, so the checkbox and combo boxes cannot change during
            // the save; the save button itself sits outside the panel.
            StartLoad();

            var enabled = detectorEnabledCheckbox.Checked;
            // The activity flag is handed to the SDK before the channel is resolved; SaveParams
            // then writes the SDK's parameters for that channel.
            _sdk.SetParams(enabled);

            try
            {
                int channel = 0;
                if (IsPureDahua)
                {
                    channel = _ipКамера.Сервер.DahuaEncoderManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                }
                else if (IsHybridDahua)
                {
                    channel = _ipКамера.Сервер.DahuaEncoderHybridManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                }

                _sdk.SaveParams(channel);
            }
            catch (Exception)
            {
                // A SaveParams failure is logged as an error and not rethrown, and the panel is
                // re-enabled below in either case.
                _logSystem.log_добавитьСобытие(new Событие("Возникла ошибка при сохранении чувствительности детектора" +
                                                    " энкодера. Вероятно, пропала связь с энкодером." +
                                                    " Попробуйте зайти в окно корфигурации детектора" +
                                                    " заново.",
                                                    ТипСобытияEnum.Ошибка));
            }

            StopLoad();
        }

        #endregion

        #region  прочие методы

        //чтобы пользователь не слал много событий

        private void StartLoad()
        {
            // Only SettingsEditorPanel and its children are disabled; the login, save and close
            // buttons are direct children of the dialog and keep their state.
            loader.Visible = true;
            SettingsEditorPanel.Enabled = false;
        }

        private void StopLoad()
        {
            loader.Visible = false;
            SettingsEditorPanel.Enabled = true;
        }

        /// <summary>
        /// Writes the SDK's detector zones for the camera's channel and logs success or failure. It
        /// calls StopLoad on every path, so it pairs with an earlier StartLoad.
        /// </summary>
        private void SaveDetectorMask()
        {
            try
            {
                int channel = 0;
                if (IsPureDahua)
                {
                    channel = _ipКамера.Сервер.DahuaEncoderManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                }
                else if (IsHybridDahua)
                {
                    channel = _ipКамера.Сервер.DahuaEncoderHybridManager.GetChannelNumber(_ipКамера.ПорядковыйНомер);
                }
                _sdk.SaveDetectorsZones(channel);

                _logSystem.log_добавитьСобытие(new Событие("Детектор тревоги успешно сохранен",
                     ТипСобытияEnum.Информация));
            }
            catch (Exception)
            {
                _logSystem.log_добавитьСобытие(new Событие("Возникла ошибка при сохранении детектора тревоги",
                    ТипСобытияEnum.Ошибка));
            }
            finally
            {
                StopLoad();
            }
        }
        #endregion


        //ниже идут обозначения полей формы

        private System.Windows.Forms.Button button_close_dialog;
        private System.Windows.Forms.Panel SettingsEditorPanel;
        private System.Windows.Forms.Label label_mask_detector;
        private System.Windows.Forms.Button button_login;
        private System.Windows.Forms.PictureBox loader;
        private System.Windows.Forms.GroupBox MotionConfigPanel;
        private System.Windows.Forms.CheckBox detectorEnabledCheckbox;
        private System.Windows.Forms.Button button_edit_detector_mask;
        private System.Windows.Forms.Button button_save_changes;
        private System.Windows.Forms.Label label_detector_activity;
        private System.Windows.Forms.Label label_local_sensetivity;
        private System.Windows.Forms.Label label_threshold;
        private System.Windows.Forms.ComboBox comboBox_local_sensetivity;
        private System.Windows.Forms.ComboBox comboBox_threshold;

        /// <summary>
        /// False in view mode and true while the mask is being edited; the mask button's text
        /// follows this flag.
        /// </summary>
        private bool _isEditDetectorMode;
        /// <summary>
        /// Set for the duration of one EditDetectorMask call.
        /// </summary>
        private bool _isEditDetectorMaskAction;

        #region Вид формы

        /// <summary>
        /// Builds the layout with SettingsEditorPanel disabled and the loader hidden. Together with
        /// the constructor disabling save, this leaves only login and close usable until a login
        /// succeeds.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_close_dialog = new System.Windows.Forms.Button();
            this.button_login = new System.Windows.Forms.Button();
            this.button_edit_detector_mask = new System.Windows.Forms.Button();
            this.button_save_changes = new System.Windows.Forms.Button();
            this.SettingsEditorPanel = new System.Windows.Forms.Panel();
            this.MotionConfigPanel = new System.Windows.Forms.GroupBox();
            this.comboBox_local_sensetivity = new System.Windows.Forms.ComboBox();
            this.comboBox_threshold = new System.Windows.Forms.ComboBox();
            this.label_local_sensetivity = new System.Windows.Forms.Label();
            this.label_threshold = new System.Windows.Forms.Label();
            this.label_detector_activity = new System.Windows.Forms.Label();
            this.detectorEnabledCheckbox = new System.Windows.Forms.CheckBox();
            this.label_mask_detector = new System.Windows.Forms.Label();
            this.loader = new System.Windows.Forms.PictureBox();
            this.SettingsEditorPanel.SuspendLayout();
            this.MotionConfigPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loader)).BeginInit();
            this.SuspendLayout();
            // 
            // button_close_dialog
            // 
            this.button_close_dialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_close_dialog.Location = new System.Drawing.Point(234, 222);
            this.button_close_dialog.Name = "button_close_dialog";
            this.button_close_dialog.Size = new System.Drawing.Size(88, 23);
            this.button_close_dialog.TabIndex = 0;
            this.button_close_dialog.Text = "Закрыть";
            this.button_close_dialog.UseVisualStyleBackColor = true;
            this.button_close_dialog.Click += new System.EventHandler(this.CloseDialog);
            // 
            // button_login
            // 
            this.button_login.Location = new System.Drawing.Point(3, 7);
            this.button_login.Name = "button_login";
            this.button_login.Size = new System.Drawing.Size(96, 23);
            this.button_login.TabIndex = 1;
            this.button_login.Text = "Вход";
            this.button_login.UseVisualStyleBackColor = true;
            this.button_login.Click += new System.EventHandler(this.LoginAndFillMotionConfig_Click);
            // 
            // button_edit_detector_mask
            // 
            this.button_edit_detector_mask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button_edit_detector_mask.Location = new System.Drawing.Point(187, 52);
            this.button_edit_detector_mask.Name = "button_edit_detector_mask";
            this.button_edit_detector_mask.Size = new System.Drawing.Size(129, 23);
            this.button_edit_detector_mask.TabIndex = 4;
            this.button_edit_detector_mask.Text = "Изменить";
            this.button_edit_detector_mask.UseVisualStyleBackColor = true;
            this.button_edit_detector_mask.Click += new System.EventHandler(this.EditDetectorMask);
            // 
            // button_save_changes
            // 
            this.button_save_changes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_save_changes.Location = new System.Drawing.Point(139, 222);
            this.button_save_changes.Name = "button_save_changes";
            this.button_save_changes.Size = new System.Drawing.Size(89, 23);
            this.button_save_changes.TabIndex = 5;
            this.button_save_changes.Text = "Сохранить";
            this.button_save_changes.UseVisualStyleBackColor = true;
            this.button_save_changes.Click += new System.EventHandler(this.SaveChanges);
            // 
            // SettingsEditorPanel
            // 
            this.SettingsEditorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SettingsEditorPanel.Controls.Add(this.MotionConfigPanel);
            this.SettingsEditorPanel.Enabled = false;
            this.SettingsEditorPanel.Location = new System.Drawing.Point(3, 36);
            this.SettingsEditorPanel.Name = "SettingsEditorPanel";
            this.SettingsEditorPanel.Size = new System.Drawing.Size(328, 163);
            this.SettingsEditorPanel.TabIndex = 6;
            // 
            // MotionConfigPanel
            // 
            this.MotionConfigPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MotionConfigPanel.Controls.Add(this.comboBox_local_sensetivity);
            this.MotionConfigPanel.Controls.Add(this.comboBox_threshold);
            this.MotionConfigPanel.Controls.Add(this.label_local_sensetivity);
            this.MotionConfigPanel.Controls.Add(this.label_threshold);
            this.MotionConfigPanel.Controls.Add(this.label_detector_activity);
            this.MotionConfigPanel.Controls.Add(this.detectorEnabledCheckbox);
            this.MotionConfigPanel.Controls.Add(this.button_edit_detector_mask);
            this.MotionConfigPanel.Controls.Add(this.label_mask_detector);
            this.MotionConfigPanel.Location = new System.Drawing.Point(3, 3);
            this.MotionConfigPanel.Name = "MotionConfigPanel";
            this.MotionConfigPanel.Size = new System.Drawing.Size(322, 158);
            this.MotionConfigPanel.TabIndex = 20;
            this.MotionConfigPanel.TabStop = false;
            this.MotionConfigPanel.Text = "Настройка детектора движения";
            this.MotionConfigPanel.Enter += new System.EventHandler(this.MotionConfigPanel_Enter);
            // 
            // comboBox_local_sensetivity
            // 
            this.comboBox_local_sensetivity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_local_sensetivity.FormattingEnabled = true;
            this.comboBox_local_sensetivity.Location = new System.Drawing.Point(187, 109);
            this.comboBox_local_sensetivity.Name = "comboBox_local_sensetivity";
            this.comboBox_local_sensetivity.Size = new System.Drawing.Size(129, 21);
            this.comboBox_local_sensetivity.TabIndex = 15;
            // 
            // comboBox_threshold
            // 
            this.comboBox_threshold.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_threshold.FormattingEnabled = true;
            this.comboBox_threshold.Location = new System.Drawing.Point(187, 81);
            this.comboBox_threshold.Name = "comboBox_threshold";
            this.comboBox_threshold.Size = new System.Drawing.Size(129, 21);
            this.comboBox_threshold.TabIndex = 14;
            // 
            // label_local_sensetivity
            // 
            this.label_local_sensetivity.AutoSize = true;
            this.label_local_sensetivity.Location = new System.Drawing.Point(6, 112);
            this.label_local_sensetivity.Name = "label_local_sensetivity";
            this.label_local_sensetivity.Size = new System.Drawing.Size(101, 13);
            this.label_local_sensetivity.TabIndex = 13;
            this.label_local_sensetivity.Text = "Чувствительность";
            // 
            // label_threshold
            // 
            this.label_threshold.AutoSize = true;
            this.label_threshold.Location = new System.Drawing.Point(6, 84);
            this.label_threshold.Name = "label_threshold";
            this.label_threshold.Size = new System.Drawing.Size(38, 13);
            this.label_threshold.TabIndex = 12;
            this.label_threshold.Text = "Порог";
            // 
            // label_detector_activity
            // 
            this.label_detector_activity.AutoSize = true;
            this.label_detector_activity.Location = new System.Drawing.Point(6, 24);
            this.label_detector_activity.Name = "label_detector_activity";
            this.label_detector_activity.Size = new System.Drawing.Size(121, 13);
            this.label_detector_activity.TabIndex = 11;
            this.label_detector_activity.Text = "Активность детектора";
            // 
            // detectorEnabledCheckbox
            // 
            this.detectorEnabledCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.detectorEnabledCheckbox.AutoSize = true;
            this.detectorEnabledCheckbox.Location = new System.Drawing.Point(271, 23);
            this.detectorEnabledCheckbox.Name = "detectorEnabledCheckbox";
            this.detectorEnabledCheckbox.Size = new System.Drawing.Size(45, 17);
            this.detectorEnabledCheckbox.TabIndex = 10;
            this.detectorEnabledCheckbox.Text = "Вкл";
            this.detectorEnabledCheckbox.UseVisualStyleBackColor = true;
            // 
            // label_mask_detector
            // 
            this.label_mask_detector.AutoSize = true;
            this.label_mask_detector.Location = new System.Drawing.Point(6, 57);
            this.label_mask_detector.Name = "label_mask_detector";
            this.label_mask_detector.Size = new System.Drawing.Size(95, 13);
            this.label_mask_detector.TabIndex = 8;
            this.label_mask_detector.Text = "Маска детектора";
            // 
            // loader
            // 
            this.loader.Image = global::ВидеоКлиент.Properties.Resources.ajax_loader;
            this.loader.Location = new System.Drawing.Point(105, 12);
            this.loader.Name = "loader";
            this.loader.Size = new System.Drawing.Size(47, 13);
            this.loader.TabIndex = 7;
            this.loader.TabStop = false;
            this.loader.Visible = false;
            // 
            // DahuaSDKSettingsEditorDialog
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.loader);
            this.Controls.Add(this.button_close_dialog);
            this.Controls.Add(this.button_save_changes);
            this.Controls.Add(this.SettingsEditorPanel);
            this.Controls.Add(this.button_login);
            this.Name = "DahuaSDKSettingsEditorDialog";
            this.Size = new System.Drawing.Size(334, 251);
            this.SettingsEditorPanel.ResumeLayout(false);
            this.MotionConfigPanel.ResumeLayout(false);
            this.MotionConfigPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loader)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
