/*
 * Asks for the address, and optionally the type, of a new I/O controller on a given server. The
 * constructor subscribes to the server's disconnect event, shows the type list only when the
 * server's settings enable ОТК commands, and preselects the lowest free address. Confirming an
 * occupied address logs an event instead of closing; otherwise it sets the OK result and closes.
 * The buttons and the disconnect handler all close through Закрыть, which drops the server
 * subscription. Callers read Адрес, Тип, Сервер and DialogResult afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Диалог для создания плат в соответствии с типом.
    /// </summary>
    public class ДиалогНовогоУстройства : ДиалогBase
    {
        /// <summary>
        /// Журнал событий.
        /// </summary>
        private vi.ILogSystem logSystem;
        /// <summary>
        /// Сервер.
        /// </summary>
        private Сервер последняяПривязка;
        /// <summary>
        /// Сервер.
        /// </summary>
        private Сервер сервер;
        private System.Windows.Forms.Button button_Отмена;
        /// <summary>
        /// Кнопка Ок.
        /// </summary>
        protected System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_X;
        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.NumericUpDown numericUpDown_Адрес;
        private System.Windows.Forms.Label label_Адрес;
        /// <summary>
        /// Список доступных типов.
        /// </summary>
        private ComboBox comboBox_DeviceType;
        private System.Windows.Forms.Panel panel_Подложка;

        /// <summary>
        /// Адрес устройства.
        /// </summary>
        public int Адрес
        {
            // The maximum is 255 and the minimum stays at the NumericUpDown default of 0, so the
            // cast gives a value from 0 to 255 that can index the controller group.
            get { return (int)numericUpDown_Адрес.Value; }
        }

        /// <summary>
        /// Тип устройства.
        /// </summary>
        public vi.ТипИсточникаEnum Тип
        {
            get
            {
                switch((string)comboBox_DeviceType.SelectedItem)
                {
                    // Matches the literal list entry; an empty selection while the list is hidden,
                    // or "ADAM", gives AdamLikeClient.
                    case "ВЭРС":    return vi.ТипИсточникаEnum.VersClient;
                    default:        return vi.ТипИсточникаEnum.AdamLikeClient;
                }
            }
        }

        /// <summary>
        /// Получить сервер на котором создаётся устройство.
        /// </summary>
        public Сервер Сервер
        {
            // After closing, сервер is cleared but the last server is still returned, so callers
            // can read it once the dialog is closed.
            get  {  return сервер ?? последняяПривязка;  }
        }

        /// <summary>
        /// Результат работы диалога.
        /// </summary>
        public System.Windows.Forms.DialogResult DialogResult
        {
            // Becomes OK only after an unoccupied address is confirmed; cancel, X and a server
            // disconnect leave it as the base class had it.
            get { return this.dialogResult; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="сервер">Сервер.</param>
        /// <param name="logSystem">Журнал событий.</param>
        public ДиалогНовогоУстройства(Сервер сервер, vi.ILogSystem logSystem)
        {
            this.logSystem = logSystem;
            // Runs before InitializeComponent; this step touches only the server, not the
            // controls.
            привязатьсяКСерверу(сервер);
            InitializeComponent();
            // The server argument must not be null, because it is dereferenced here and in
            // привязатьсяКСерверу above.
            if(сервер.СистемныеОбъекты.настройки.ПоказыватьКомандыОТК)
            {
                comboBox_DeviceType.Items.AddRange(new object[]
                {
                    "ADAM",
                    "ВЭРС",
                });
                // ADAM is preselected, so Тип gives AdamLikeClient until ВЭРС is chosen.
                comboBox_DeviceType.SelectedIndex = 0;
                // The type list starts hidden, and the dialog grows by its height only when it is
                // shown.
                Height += comboBox_DeviceType.Height;
                comboBox_DeviceType.Visible = true;
            }
            SetText(сервер);

            // The address control's range is 0 to 255, matching the addresses that are scanned.
            подобратьАдрес();
        }

        private void привязатьсяКСерверу(Сервер сервер)
        {
            // Only one server subscription is ever active; rebinding drops the previous one first.
            if(this.сервер != null)
                отвязатьсяОтСервера();
            this.сервер = сервер;
            // Unlike сервер, this copy is never cleared by отвязатьсяОтСервера.
            последняяПривязка = this.сервер;
            // One subscription is added per binding; the matching removal is in
            // отвязатьсяОтСервера.
            сервер.СерверОтключён += new IСерверПлеераHandler(сервер_СерверОтключён);
        }
        private void отвязатьсяОтСервера()
        {
            // The null check makes a second unbind harmless, for example when Закрыть runs after a
            // disconnect has already closed the dialog.
            if(сервер == null)
                return;
            сервер.СерверОтключён -= new IСерверПлеераHandler(сервер_СерверОтключён);
            сервер = null;
        }

        /// <summary>
        /// Закрыть.
        /// </summary>
        public override bool Закрыть()
        {
            отвязатьсяОтСервера();
            return base.Закрыть();
        }

        private void подобратьАдрес()
        {
            // Without an IODevices collection no address is picked, and the control keeps its
            // initial value of 0.
            if(сервер.IODevices == null)
                return;
            ГруппаКонтроллёров группаКонтроллёров = сервер.IODevices.Контроллёры;
            // Addresses 0 to 255 are scanned; if none is free, the value stays at its default.
            for(int i = 0; i <= 255; i++)
            {
                // A null entry marks a free address. With controllers at 0 and 1 and none at 2,
                // the control is set to 2.
                if(группаКонтроллёров[i] == null)
                {
                    numericUpDown_Адрес.Value = i;
                    break;
                }
            }
        }

        private void InitializeComponent()
        {
            this.button_Отмена = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_X = new System.Windows.Forms.Button();
            this.label_Text = new System.Windows.Forms.Label();
            this.label_Адрес = new System.Windows.Forms.Label();
            this.numericUpDown_Адрес = new System.Windows.Forms.NumericUpDown();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.comboBox_DeviceType = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Адрес)).BeginInit();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Отмена
            // 
            this.button_Отмена.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Отмена.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Отмена.Location = new System.Drawing.Point(128, 96);
            this.button_Отмена.Name = "button_Отмена";
            this.button_Отмена.Size = new System.Drawing.Size(75, 23);
            this.button_Отмена.TabIndex = 8;
            this.button_Отмена.Text = "Отмена";
            this.button_Отмена.Click += new System.EventHandler(this.button_X_Click);
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_OK.Location = new System.Drawing.Point(48, 96);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 7;
            this.button_OK.Text = "Создать";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_X
            // 
            this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_X.Location = new System.Drawing.Point(196, 0);
            this.button_X.Name = "button_X";
            this.button_X.Size = new System.Drawing.Size(16, 16);
            this.button_X.TabIndex = 6;
            this.button_X.Text = "X";
            this.button_X.Click += new System.EventHandler(this.button_X_Click);
            // 
            // label_Text
            // 
            this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Text.Location = new System.Drawing.Point(8, 8);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(172, 40);
            this.label_Text.TabIndex = 9;
            this.label_Text.Text = "Новое устройство";
            // 
            // label_Адрес
            // 
            this.label_Адрес.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_Адрес.Location = new System.Drawing.Point(8, 64);
            this.label_Адрес.Name = "label_Адрес";
            this.label_Адрес.Size = new System.Drawing.Size(64, 16);
            this.label_Адрес.TabIndex = 11;
            this.label_Адрес.Text = "Адрес";
            // 
            // numericUpDown_Адрес
            // 
            this.numericUpDown_Адрес.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_Адрес.Location = new System.Drawing.Point(80, 64);
            this.numericUpDown_Адрес.Maximum = new decimal(255);
            this.numericUpDown_Адрес.Name = "numericUpDown_Адрес";
            this.numericUpDown_Адрес.Size = new System.Drawing.Size(124, 20);
            this.numericUpDown_Адрес.TabIndex = 13;
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.comboBox_DeviceType);
            this.panel_Подложка.Controls.Add(this.numericUpDown_Адрес);
            this.panel_Подложка.Controls.Add(this.button_OK);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Controls.Add(this.button_Отмена);
            this.panel_Подложка.Controls.Add(this.label_Адрес);
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(216, 128);
            this.panel_Подложка.TabIndex = 14;
            // 
            // comboBox_DeviceType
            // 
            this.comboBox_DeviceType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_DeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_DeviceType.FormattingEnabled = true;
            this.comboBox_DeviceType.Location = new System.Drawing.Point(11, 35);
            this.comboBox_DeviceType.Name = "comboBox_DeviceType";
            this.comboBox_DeviceType.Size = new System.Drawing.Size(192, 21);
            this.comboBox_DeviceType.TabIndex = 14;
            this.comboBox_DeviceType.Visible = false;
            // 
            // ДиалогНовогоУстройства
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel_Подложка);
            this.Name = "ДиалогНовогоУстройства";
            this.Size = new System.Drawing.Size(216, 128);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Адрес)).EndInit();
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Действия по закрытию диалога.
        /// </summary>
        private void button_X_Click(object sender, EventArgs e)
        {
            Закрыть();
        }
        /// <summary>
        /// Действия по закрытию диалога.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            // The address is checked again on confirm, because it may have been edited by hand.
            Контроллёр контроллёр = сервер.IODevices != null ? сервер.IODevices.Контроллёры[Адрес] : null;
            // A controller at the entered address blocks creation; with no IODevices collection,
            // any address is accepted.
            if(контроллёр != null)
            {
                string s = "По этому адресу уже находится устройство \"" + контроллёр.ToString() + "\"";
                // The problem is reported to the event log and the dialog stays open for another
                // address.
                logSystem.log_добавитьСобытие(new vi.Событие(s, vi.ТипСобытияEnum.ВнутреннейОшибки, контроллёр.Маркер));
                return;
            }

            // The result is set before Закрыть, so it is already OK when the dialog closes and
            // callers read DialogResult.
            dialogResult = DialogResult.OK;
            Закрыть();
        }

        /// <summary>
        /// Задать текст диалога.
        /// </summary>
        /// <param name="сервер"></param>
        private void SetText(Сервер сервер)
        {
            // The label always names an ADAM controller together with the server's ToString,
            // whichever type is chosen.
            label_Text.Text = "Новый контроллер ADAM на сервере \"" + сервер.ToString() + "\"";
        }

        /// <summary>
        /// Обработчик события.
        /// </summary>
        private void сервер_СерверОтключён(IСерверПлеера sender)
        {
            // The disconnect event may come from another thread, so closing is marshalled to the
            // UI thread.
            if(InvokeRequired)
                BeginInvoke(new IСерверПлеераHandler(сервер_СерверОтключён), new object[] { sender });
            else
                Закрыть();
        }
    }
}
