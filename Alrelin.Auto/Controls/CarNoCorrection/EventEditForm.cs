/*
 * Shows alert events one at a time so the operator can correct a car's number. The form shows the
 * car photo and the plate photo, and a hosted CarCorrectionPanel does the editing. SetChannel and
 * SetCorrectionCar both load an event through LoadCarDsc, which switches the shown CarDescription
 * and releases the previous one. Events that arrive while a modal dialog is up or AcceptMode is on
 * wait in a locked queue. When the panel raises EditFinished, the form loads the next event,
 * taking it from that queue or from the dispatcher and network through NextDsc, or it closes.
 * Closing only hides the form, so one instance is reused, and its visibility sets the shared
 * EventsMode flag and the saved window bounds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using Alrelin.AppFramework.BaseControls;
using Alrelin.Auto.Core.Options;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Exeptions;

namespace Alrelin.Auto.Controls.CarNoCorrection
{
    /// <summary>
    /// Форма для коррекции тревог в диалоговом режиме.
    /// Открывается по нажатию Ctl+Enter на панели просмотра фотографий по одному каналу или в динамическом режиме.
    /// </summary>
    public class EventEditForm : Form
    {
        private PictureBox pictureBoxCar;
        private PictureBox pictureBoxCarNo;
        private Panel panel4;
        private Panel panel5;
        private Panel panel1;
        private Panel panel3;
        private Panel panel;
        private CarCorrectionPanel _controlCorrection;
        private SqueeezeLabel labelChannels;
        private SqueeezeLabel labelTime;
        private ParedDataGrid dataGrid;
        private System.ComponentModel.Container components;

        //Флаг - запрещает закрытие формы
        private bool _stopClosing;
        /// <summary>
        /// Follows Visible and is set in OnVisibleChanged. SetCorrectionCar uses it to choose
        /// between opening the dialog and reusing the window that is already open.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Возвращает true если эта форма активна в настоящий момент.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
        }

        //Битмап-заглушка, если нет реального изображения
        private Bitmap _nonePicBitmap;

        /// <summary>
        /// Очередь для просмотра новых тревог и предыдущих тревог при ожидании завершения подтверждения обмена данными с сервером из предыдущей планируемой тревоги
        /// </summary>
        private Queue _alertDescriptions;

        private string[] _channelsNames;

        /// <summary>
        /// Channel passed to AlertDispather.GetCarId by NextDsc; it is used only when the pending
        /// queue is empty.
        /// </summary>
        private int _selectedChannel;

        /// <summary>
        /// Событие для повышения окна просмотра
        /// </summary>
        public static event EventHandler ShowEventEditForm;

        /// <summary>
        /// Флаг, что показывается окно с предложением просмотра результатов автоопределения
        /// </summary>
        private bool _modalDialogShow; 

        /// <summary>
        /// Upper bound for _alertDescriptions. Once the count exceeds it, the oldest entry is
        /// released before a new one is added, so at most MaxAlerts + 1 entries wait.
        /// </summary>
        private const int MaxAlerts = 50;
        /// <summary>
        /// Fixed width of the right-hand panel once the form is at least 715 pixels wide; see
        /// EventEditForm_SizeChanged.
        /// </summary>
        private const int panel3Width = 286;
        private const string _demoText = "Тревога";
        private const string _normalText = "Редактирование";

        /// <summary>
        /// Режим - только одно событие для просмотра.
        /// </summary>
        private bool _singleMode;

        /// <summary>
        /// Флаг - в режиме просмотра одного состояния - подтверждение было выполнено.
        /// </summary>
        private bool _singleEditFinished;

        /// <summary>
        /// Текущая выбранная для работы тревога.
        /// </summary>
        private CarDescription _loadedDescr;

        /// <summary>
        /// Флаг, что необходимо показать дополнительную форму с подтверждением тревог.
        /// </summary>
        private bool _needContinueToEdit;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public EventEditForm()
        {
            InitializeComponent();
            pictureBoxCar.BackColor = DefaultColor.Value;
            pictureBoxCarNo.BackColor = DefaultColor.Value;

            RefreshChannels();

            // The correction panel fills the right-hand area below the plate picture, and its
            // three events drive the whole flow of the form.
            _controlCorrection = new CarCorrectionPanel();
            _controlCorrection.Dock = DockStyle.Fill;
            _controlCorrection.EditFinished += new CarCorrectionPanel.EditFinishedHandler(_controlCorrection_EditFinished);
            _controlCorrection.ModalDialogShow += new CarCorrectionPanel.ModalDialogShowHandler(_controlCorrection_ModalDialogShow);
            _controlCorrection.ChannelTimesChanged += new ChannelTimesChangedHandler(_controlCorrection_ChannelTimesChanged);
            panel.Controls.Add(_controlCorrection);

            // Placeholder loaded from a resource next to the FormMain type; SetNewImages compares
            // against this exact instance.
            _nonePicBitmap = new Bitmap(typeof(FormMain), "nonePic.bmp");

            _alertDescriptions = new Queue();
            _isActive = false;

            _stopClosing = false;

            _singleMode = false;
            _singleEditFinished = false;
        }

        /// <summary>
        /// Переопределенный метод.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            _isActive = this.Visible;

            // When shown, the form restores the saved bounds only if they are non-empty, so on
            // first use it keeps its designer size. It then raises the static ShowEventEditForm
            // with null arguments and turns on the shared EventsMode.
            if (_isActive)
            {
                var bounds = ProjectOptions.Instance.Common.EventFormBounds.Options.Bounds;
                if (!bounds.IsEmpty)
                {
                    this.Bounds = bounds;
                }

                if (ShowEventEditForm != null)
                {
                    ShowEventEditForm(this, null);
                }
                DCRServerOptions.EventsMode = true;
            }
            else
            {
                // When hidden, the form saves its bounds for the next showing and resets
                // AcceptMode, so a later SetCorrectionCar loads directly instead of queueing.
                ProjectOptions.Instance.Common.EventFormBounds.Options.Bounds = this.Bounds;
                DCRServerOptions.EventsMode = false;
                _controlCorrection.AcceptMode = false;
            }
        }

        /// <summary>
        /// Обновить имена каналов.
        /// </summary>
        public void RefreshChannels()
        {
            _channelsNames = ChannelsRequester.AllChannelNames();
        }

        /// <summary>
        /// Установить указатель на канал в диалоге и запросить последнюю запись.
        /// </summary>
        /// <param name="channelIndex"></param>
        public bool SetChannel(int channelIndex)
        {
            // The channel must be set before NextDsc runs, because NextDsc asks the dispatcher for
            // that channel's car id.
            _selectedChannel = channelIndex;

            CarDescription dsc;

            try
            {
                dsc = NextDsc();
            }
            catch (NullLenghtException)
            {
                return false;
            }

            LoadCarDsc(ref dsc);

            return true;

        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();

                // The form holds one reference to the currently shown description, and it is given
                // back here.
                if (_loadedDescr != null)
                {
                    _loadedDescr.Release();
                }

            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the left panel fills the form with the car picture, the history grid
        /// and the channel and time labels at the bottom. The right panel has the plate picture on
        /// top and the host panel for the correction control below it.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EventEditForm));
            this.pictureBoxCar = new System.Windows.Forms.PictureBox();
            this.pictureBoxCarNo = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataGrid = new Alrelin.AppFramework.BaseControls.ParedDataGrid();
            this.panel5 = new System.Windows.Forms.Panel();
            this.labelTime = new Alrelin.AppFramework.BaseControls.SqueeezeLabel();
            this.labelChannels = new Alrelin.AppFramework.BaseControls.SqueeezeLabel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.panel5.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxCar
            // 
            this.pictureBoxCar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxCar.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxCar.Name = "pictureBoxCar";
            this.pictureBoxCar.Size = new System.Drawing.Size(540, 577);
            this.pictureBoxCar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxCar.TabIndex = 0;
            this.pictureBoxCar.TabStop = false;
            // 
            // pictureBoxCarNo
            // 
            this.pictureBoxCarNo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBoxCarNo.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxCarNo.Name = "pictureBoxCarNo";
            this.pictureBoxCarNo.Size = new System.Drawing.Size(244, 72);
            this.pictureBoxCarNo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxCarNo.TabIndex = 1;
            this.pictureBoxCarNo.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.dataGrid);
            this.panel1.Controls.Add(this.pictureBoxCar);
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(544, 613);
            this.panel1.TabIndex = 15;
            // 
            // dataGrid
            // 
            this.dataGrid.CaptionVisible = false;
            this.dataGrid.ColumnHeaderVisible = true;
            this.dataGrid.DataMember = "";
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dataGrid.Enabled = false;
            this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid.Location = new System.Drawing.Point(0, 473);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.Size = new System.Drawing.Size(540, 104);
            this.dataGrid.TabIndex = 1;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.labelTime);
            this.panel5.Controls.Add(this.labelChannels);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel5.Location = new System.Drawing.Point(0, 577);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(540, 32);
            this.panel5.TabIndex = 0;
            // 
            // labelTime
            // 
            this.labelTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTime.Location = new System.Drawing.Point(256, 0);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(284, 32);
            this.labelTime.TabIndex = 2;
            // 
            // labelChannels
            // 
            this.labelChannels.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelChannels.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelChannels.Location = new System.Drawing.Point(0, 0);
            this.labelChannels.Name = "labelChannels";
            this.labelChannels.Size = new System.Drawing.Size(256, 32);
            this.labelChannels.TabIndex = 1;
            // 
            // panel4
            // 
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.Controls.Add(this.panel);
            this.panel3.Controls.Add(this.pictureBoxCarNo);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(544, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(248, 613);
            this.panel3.TabIndex = 16;
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 72);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(244, 537);
            this.panel.TabIndex = 15;
            // 
            // EventEditForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(792, 613);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(492, 374);
            this.Name = "EventEditForm";
            this.ShowInTaskbar = false;
            this.Text = "Редактирование событий";
            this.SizeChanged += new System.EventHandler(this.EventEditForm_SizeChanged);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Переопределенный метод.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The close is refused while a single-mode edit is not yet confirmed. _stopClosing is
            // cleared so that it blocks only one attempt.
            if (e.Cancel || _stopClosing || (_singleMode && !_singleEditFinished))
            {
                _stopClosing = false;
                e.Cancel = true;
                return;
            }

            // The close is always cancelled after hiding. The instance and its queue survive, and
            // with ShowDialog, hiding ends the modal loop.
            this.Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Загрузить CarDsc.
        /// </summary>
        /// <param name="dsc"></param>
        private void LoadCarDsc(ref CarDescription dsc)
        {
            // Channel names are loaded again if the constructor could not get them.
            if (_channelsNames == null)
            {
                RefreshChannels();
            }

            // The previous description is released only after the picture boxes and the panel have
            // switched to the new one.
            var lastLoaded = _loadedDescr;
            _loadedDescr = dsc;

            labelChannels.Text = dsc.channelName;
            labelTime.Text = string.Format("{0:D} {0:T}", dsc.time);

            //Если программа работает в демоверсии, то показываем в качестве опознанных (зеленым) даже не подтвержденных авто.
            _controlCorrection.AcceptMode = Alrelin.AppFramework.App.ApplicationType == AppFramework.ApplicationType.Demo && dsc.groupDescription != null && dsc.groupDescription.Registed;

            // The window title shows the alert text in accept mode and the editing text otherwise.
            this.Text = _controlCorrection.AcceptMode ? _demoText : _normalText;

            SetNewImages(dsc.carImage, dsc.carNoImage);

            _controlCorrection.SetDsc(dsc);

            if (lastLoaded != null)
            {
                lastLoaded.Release();
            }
        }

        /// <summary>
        /// Установить картинки.
        /// </summary>
        /// <param name="carImage"></param>
        /// <param name="carNoImage"></param>
        private void SetNewImages(Bitmap carImage, Bitmap carNoImage)
        {
            Image oldCarImage = pictureBoxCar.Image;
            Image oldCarNoImage = pictureBoxCarNo.Image;

            // A missing image shows the placeholder unstretched. It is assigned only when the
            // placeholder is not already there, which avoids resetting the same image.
            if (carImage != null)
            {
                pictureBoxCar.SizeMode = PictureBoxSizeMode.StretchImage;
                pictureBoxCar.Image = carImage;
            }
            else if (oldCarImage != _nonePicBitmap)
            {
                pictureBoxCar.SizeMode = PictureBoxSizeMode.Normal;
                pictureBoxCar.Image = _nonePicBitmap;
            }

            if (carNoImage != null)
            {
                pictureBoxCarNo.SizeMode = PictureBoxSizeMode.StretchImage;
                pictureBoxCarNo.Image = carNoImage;
            }
            else if (oldCarNoImage != _nonePicBitmap)
            {
                pictureBoxCarNo.SizeMode = PictureBoxSizeMode.Normal;
                pictureBoxCarNo.Image = _nonePicBitmap;
            }
        }

        /// <summary>
        /// Проверить и показать.
        /// </summary>
        /// <param name="dsc"></param>
        /// <param name="owner"></param>
        /// <param name="singleMode"></param>
        public void SetCorrectionCar(ref CarDescription dsc, IWin32Window owner, bool singleMode)
        {
            // While a modal dialog is up or accept mode is on, the event is queued instead of
            // shown. AddRef gives the queue its own reference, and a later Dequeue hands that
            // reference to the next owner.
            if (_modalDialogShow || _controlCorrection.AcceptMode)
            {
                lock (_alertDescriptions.SyncRoot)
                {
                    if (_alertDescriptions.Count > MaxAlerts)
                    {
                        ((CarDescription)_alertDescriptions.Dequeue()).Release();
                    }

                    dsc.AddRef();
                    _alertDescriptions.Enqueue(dsc);
                }
                return;
            }

            // Single mode blocks closing in OnClosing until EditFinished sets _singleEditFinished.
            _singleMode = singleMode;
            _singleEditFinished = false;

            // This reference becomes _loadedDescr's and is released when the next description
            // replaces it.
            dsc.AddRef();
            LoadCarDsc(ref dsc);

            if (_isActive == false)
            {
                // ShowDialog blocks until the form hides, so when it returns the edit session is
                // over and the flag is cleared.
                this.ShowDialog(owner);
                _needContinueToEdit = false;
            }
            else
            {
                // AcceptMode is read after LoadCarDsc may have changed it. The flag stops
                // EditFinished from closing the form while events are still coming in.
                if (_controlCorrection.AcceptMode == false)
                {
                    _needContinueToEdit = true;
                }
            }
        }

        /// <summary>
        /// Найти следующую запись в базе.
        /// </summary>
        /// <returns></returns>
        private CarDescription NextDsc()
        {
            //Если есть запланированные подтверждения - показываем их.
            lock (_alertDescriptions.SyncRoot)
            {
                // Queued events come first and are returned with the reference taken at enqueue.
                if (_alertDescriptions.Count > 0)
                {
                    return (CarDescription)_alertDescriptions.Dequeue();
                }
            }

            ulong carTag;
            CarDescription dsc;

            while (true)
            {
                carTag = AlertDispather.Instance.GetCarId(_selectedChannel);
                dsc = new CarsRequester().GetOneCarFomNet(carTag, false, false, (IPEndPoint)null);

                // An empty date means the record is gone from the database. The user is told, the
                // id is removed from the dispatcher's list and the loop asks for the next id, so
                // the loop ends only on a found record or on an exception from the calls.
                if (dsc.IsEmptyDate == false)
                {
                    break;
                }

                MessageBox.Show(null,
                    "Запрашиваемое событие c id = " + carTag + " уже было удалено из базы данных.",
                    Alrelin.AppFramework.App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                AlertDispather.Instance.RemoveCarFromList(carTag);
            }

            // Images are fetched separately by car tag and written into the description's fields.
            StoreImagesDispatcher.GetImages(carTag, ref dsc.carImage, ref dsc.carNoImage);

            return dsc;
        }

        /// <summary>
        /// Нажато подтверждение.
        /// </summary>
        private void _controlCorrection_EditFinished()
        {
            // _singleEditFinished must be set before Close, or OnClosing would cancel the close.
            // The mode is reset afterwards for the next call.
            if (_singleMode)
            {
                _singleEditFinished = true;
                Close();
                _singleMode = false;
                return;
            }

            lock (_alertDescriptions.SyncRoot)
            {
                // In accept mode with nothing pending, the form closes instead of fetching a new
                // event from the network.
                if (_controlCorrection.AcceptMode == true &&
                   _needContinueToEdit == false && _alertDescriptions.Count == 0)
                {
                    Close();
                    return;
                }
            }

            CarDescription dsc;

            try
            {
                dsc = NextDsc();
            }
            catch (NullLenghtException)
            {
                Close();
                return;
            }

            // An empty description means there is nothing more to edit, so the form closes as it
            // does on the exception.
            if (dsc.IsEmpty)
            {
                Close();
                return;
            }

            LoadCarDsc(ref dsc);
        }

        /// <summary>
        /// Показ модального окна.
        /// </summary>
        /// <param name="show"></param>
        private void _controlCorrection_ModalDialogShow(bool show)
        {
            // The flag is stored first, so SetCorrectionCar queues while the dialog is open. When
            // the dialog closes outside accept mode, one waiting event is loaded and takes over
            // the queue's reference.
            _modalDialogShow = show;

            lock (_alertDescriptions.SyncRoot)
            {
                if (show == false)
                {
                    if (_controlCorrection.AcceptMode == false && _alertDescriptions.Count > 0)
                    {
                        CarDescription dsc = (CarDescription)_alertDescriptions.Dequeue();
                        LoadCarDsc(ref dsc);
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик изменения размеров окна.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventEditForm_SizeChanged(object sender, EventArgs e)
        {
            // The channel label gets two fifths of the inner width of the left panel. For example,
            // a width of 544 gives (544 - 4) * 2 / 5 = 216.
            labelChannels.Width = (panel1.Width - 4) * 2 / 5;

            // On narrow forms the right panel scales. For example, a form width of 600 gives 240,
            // and from 715 upward it is fixed at 286.
            if (this.Width < 715)
            {
                panel3.Width = this.Width * 2 / 5;
            }
            else
            {
                panel3.Width = panel3Width;
            }
        }

        /// <summary>
        /// Обработчик события для показа предыдущих регистраций.
        /// </summary>
        /// <param name="channelTimes"></param>
        private void _controlCorrection_ChannelTimesChanged(ChannelTime[] channelTimes)
        {
            // The event may come from another thread, so the call is re-posted to the UI thread
            // with BeginInvoke and returns at once.
            if (this.InvokeRequired)
            {
                ChannelTimesChangedHandler causeChange = _controlCorrection_ChannelTimesChanged;
                this.BeginInvoke(causeChange, new object[] { channelTimes });
                return;
            }

            if (channelTimes == null || channelTimes.Length == 0)
            {
                dataGrid.Visible = false;
                return;
            }

            var table = new DataTable("Предыдущая регистрация");

            table.Columns.Add("Канал");
            table.Columns.Add("Предыдущая фиксация");
            table.Columns.Add("Время");

            foreach (var ct in channelTimes)
            {
                table.Rows.Add(new object[]
					 {
						 ct.channel,
						 ct.time.ToString(),
						 string.Format("{0} дн. {1} ч. {2} м.", ct.delta.Days, ct.delta.Hours, ct.delta.Minutes)
					 }
                );
            }

            dataGrid.DataSource = table;
            dataGrid.Visible = true;
            // The grid is sized to its rows plus 25 pixels for the header. For example, 3 rows at
            // a row height of 16 give 73.
            dataGrid.Height = dataGrid.PreferredRowHeight * channelTimes.Length + 25;
        }
    }
}
