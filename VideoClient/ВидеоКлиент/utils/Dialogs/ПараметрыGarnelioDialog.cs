/*
 * Builds a small panel for editing camera parameters: the user picks one parameter from a grouped
 * drop-down, and the panel creates a matching editor control at run time. init subscribes to each
 * camera's events, collects browsable descriptors from connected cameras into categories, and
 * fills the combo box. done undoes those subscriptions, so the two run as a pair on every rebuild.
 * The editor control's change handlers write values to every merged camera instance. Camera
 * notifications come back through _настройки_GarnelioParamChanged, which refreshes the control
 * while мыМеняем is set. A one-second timer defers track-bar refreshes while a mouse button is
 * held.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Dialogs;
using MyMenu;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Convertors;
using System.Collections;
using ВидеоКлиент.utils.Editors;
using System.Reflection;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Settings panel for one or more cameras. Each ПараметрыGarnelioImp in настройки is one camera;
	/// a parameter edit is written to every camera that reports that parameter. It registers itself
	/// as IDialogDesigner in its own service container so that custom editors can add a control
	/// below the standard one.
	/// </summary>
	public class ПараметрыGarnelioDialog : ДиалогBase, IСлушательСменыАктивнойКамеры, IDialogDesigner
	{
		#region Инициализация

		private Panel panel_Подложка;
		private Button button_X;
		private Label label_Text;
        private TextBox textBox_Description;
        private Panel panel_Editor;
        private GComboBox comboBox_Param;
        
		/// <summary>
		/// One entry per edited camera. init and done both iterate this array, so it must hold the
		/// same array between an init and its matching done; сменаКамеры replaces it with a
		/// one-element array.
		/// </summary>
		private ПараметрыGarnelioImp[] настройки;
        /// <summary>
        /// Once вызватьЧерезСекунду enables it, it ticks every second and checks
        /// отложенноеОбновление.
        /// </summary>
        private System.Windows.Forms.Timer секундныйТаймер; // нужен для вызова с задержкой

		private ILogSystem logSystem;
        /// <summary>
        /// Passed to custom editors; it chains to the caller's provider and also offers this dialog
        /// as IDialogDesigner.
        /// </summary>
        private IServiceContainer serviceContainer; // нужен для редакторов параметров

		public ПараметрыGarnelioDialog(ПараметрыGarnelioImp[] настройки, ILogSystem logSystem, IServiceProvider serviceProvider)
		{
			this.logSystem = logSystem;
            this.настройки = настройки;
            serviceContainer = new ServiceContainer(serviceProvider);
            serviceContainer.AddService(typeof(IDialogDesigner), this);
			InitializeComponent();
			// With an empty array nothing is subscribed or listed, and the label keeps its
			// designer text.
			if (настройки.Length > 0)
				init();
		}

        /// <summary>
        /// Lays out a 224x160 panel: the title label, the close button, the parameter combo box at
        /// y=56, the read-only description box at y=88 and panel_Editor at y=144. panel_Editor
        /// hosts the run-time editor, and the height calculations below start from its top.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.panel_Editor = new System.Windows.Forms.Panel();
            this.textBox_Description = new System.Windows.Forms.TextBox();
            this.comboBox_Param = new GComboBox();
            this.button_X = new System.Windows.Forms.Button();
            this.label_Text = new System.Windows.Forms.Label();
            this.секундныйТаймер = new System.Windows.Forms.Timer(this.components);
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.panel_Editor);
            this.panel_Подложка.Controls.Add(this.textBox_Description);
            this.panel_Подложка.Controls.Add(this.comboBox_Param);
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(224, 160);
            this.panel_Подложка.TabIndex = 17;
            // 
            // panel_Editor
            // 
            this.panel_Editor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_Editor.Location = new System.Drawing.Point(6, 144);
            this.panel_Editor.Name = "panel_Editor";
            this.panel_Editor.Size = new System.Drawing.Size(208, 8);
            this.panel_Editor.TabIndex = 16;
            // 
            // textBox_Description
            // 
            this.textBox_Description.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Description.Location = new System.Drawing.Point(6, 88);
            this.textBox_Description.Multiline = true;
            this.textBox_Description.Name = "textBox_Description";
            this.textBox_Description.ReadOnly = true;
            this.textBox_Description.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Description.Size = new System.Drawing.Size(208, 48);
            this.textBox_Description.TabIndex = 17;
            this.textBox_Description.Text = "";
            // 
            // comboBox_Param
            // 
            this.comboBox_Param.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Param.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Param.Location = new System.Drawing.Point(6, 56);
            this.comboBox_Param.Name = "comboBox_Param";
            this.comboBox_Param.Size = new System.Drawing.Size(208, 21);
            this.comboBox_Param.TabIndex = 15;
            this.comboBox_Param.SelectedIndexChanged += new System.EventHandler(this.comboBox_Param_SelectedIndexChanged);
            // 
            // button_X
            // 
            this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_X.Location = new System.Drawing.Point(204, 0);
            this.button_X.Name = "button_X";
            this.button_X.Size = new System.Drawing.Size(16, 16);
            this.button_X.TabIndex = 14;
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
            this.label_Text.Size = new System.Drawing.Size(192, 40);
            this.label_Text.TabIndex = 13;
            this.label_Text.Text = "Настройка камер :";
            // 
            // секундныйТаймер
            // 
            this.секундныйТаймер.Interval = 1000;
            this.секундныйТаймер.Tick += new System.EventHandler(this.секундныйТаймер_Tick);
            // 
            // ПараметрыGarnelioDialog
            // 
            this.Controls.Add(this.panel_Подложка);
            this.Name = "ПараметрыGarnelioDialog";
            this.Size = new System.Drawing.Size(224, 160);
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#region Реакции на действия пользователя

		private void button_X_Click(object sender, EventArgs e)
		{
			Закрыть();
		}

		/// <summary>
		/// done runs only when the base close succeeds; a refused close keeps every camera
		/// subscription live.
		/// </summary>
		public override bool Закрыть()
		{
			bool result = base.Закрыть();
			if (result)
				done();
			return result;
		}

        private void Камера_ConnectedStateChanged(IPКамера камера, bool connected, bool connectedError)
        {
            reinit();
        }

        private void Камера_Вкл_Выкл(IВидеовход sender)
        {
            reinit();
        }

        /// <summary>
        /// Camera events can arrive off the UI thread, so the rebuild is re-posted with
        /// BeginInvoke. done must run before init, or every handler would be subscribed twice.
        /// </summary>
        private void reinit()
        {
            if (base.InvokeRequired)
                base.BeginInvoke(new NoArgsHandler(reinit));
            else
            {
                done();
                init();
            }
        }

        /// <summary>
        /// Non-IP cameras are ignored. If the dialog already edits exactly this one camera, the
        /// current parameter's editor is rebuilt (only when a custom editor is active) so its
        /// values are re-queried. Otherwise the dialog switches to the new camera's settings and
        /// reselects the parameter with the same item text.
        /// </summary>
        void IСлушательСменыАктивнойКамеры.сменаКамеры(IВидеовход камера)
        {
            IPКамера _камера = камера as IPКамера;
            if (_камера == null)
                return;
            if (настройки.Length == 1 && _камера == настройки[0].Камера)
            {
                if (activeEditor != null)
                    comboBox_Param_SelectedIndexChanged(comboBox_Param, EventArgs.Empty);
                return;
            }
            
            // Read before init, because init clears the combo box. Items are matched on both sides
            // by their ToString text.
            string selectedItemName = comboBox_Param.SelectedItem == null ?
                string.Empty : comboBox_Param.SelectedItem.ToString();

            done();

            this.настройки = new ПараметрыGarnelioImp[] { _камера.ПараметрыGarnelio };
            init();

            // If no item matches, the selection init made (index 0) stays.
            for (int i = 0; i < comboBox_Param.Items.Count; i++)
                if (comboBox_Param.Items[i].ToString() == selectedItemName)
                {
                    comboBox_Param.SelectedIndex = i;
                    break;
                }
        }
        #endregion

        #region Методы - инициализация

        /// <summary>
        /// Ends the active custom editor and removes the four handlers from each camera in
        /// настройки. It must see the same array init subscribed, which is why сменаКамеры calls it
        /// before replacing настройки.
        /// </summary>
        private void done()
        {
            if (activeEditor != null)
            {
                activeEditor.EndEditing();
                activeEditor = null;
            }
            foreach (ПараметрыGarnelioImp _настройки in настройки)
            {
                _настройки.Камера.Вкл -= Камера_Вкл_Выкл;
                _настройки.Камера.Выкл -= Камера_Вкл_Выкл;
                _настройки.Камера.ConnectedStateChanged -= Камера_ConnectedStateChanged;
                _настройки.GarnelioParamChanged -= _настройки_GarnelioParamChanged;
            }
        }

        /// <summary>
        /// One combo box group. Parameters with the same DisplayName from different cameras merge
        /// into one ПараметрGarnelio, so a single edit reaches all of them.
        /// </summary>
        class КатегорияВСписке : IEnumerable
        {
            string название;
            public string Название { get { return название; } }

            /// <summary>
            /// ПараметрGarnelio entries in the order their display names were first seen.
            /// </summary>
            ArrayList параметры = new ArrayList();

            public КатегорияВСписке(ПараметрыGarnelioPropertyDescriptor pd, ПараметрыGarnelioImp _настройки)
            {
                название = pd.Category;
                параметры.Add(new ПараметрGarnelio(pd, _настройки));
            }

            /// <summary>
            /// Merges by DisplayName. When the name already exists in this category, the camera
            /// becomes another instance of that entry, which keeps the first camera's descriptor.
            /// For example, two cameras that both report the same name give one entry with two
            /// instances, so one edit writes to both.
            /// </summary>
            public void AddParam(ПараметрыGarnelioPropertyDescriptor pd, ПараметрыGarnelioImp _настройки)
            {
                foreach (ПараметрGarnelio параметр in параметры)
                    if (параметр.ToString() == pd.DisplayName)
                    {
                        параметр.AddInstance(_настройки);
                        return;
                    }
                параметры.Add(new ПараметрGarnelio(pd, _настройки));
            }

            /// <summary>
            /// Categories compare and hash by name only.
            /// </summary>
            public override bool Equals(object obj)
            {
                return Название.Equals((obj as КатегорияВСписке).Название);
            }

            public override int GetHashCode()
            {
                return Название.GetHashCode();
            }

            #region IEnumerable Members

            public IEnumerator GetEnumerator()
            {
                return параметры.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Handlers are attached before the connection check. A disconnected camera therefore still
        /// triggers a rebuild when its state changes, but it adds no parameters and no label text.
        /// </summary>
        private void init()
        {
            // Keyed by category name. Hashtable enumeration does not follow insertion order, so
            // the non-general categories are listed in hash order.
            Hashtable hashtable = new Hashtable();

            string cameras = string.Empty;
            foreach (ПараметрыGarnelioImp _настройки in настройки)
            {
                _настройки.Камера.Вкл += Камера_Вкл_Выкл;
                _настройки.Камера.Выкл += Камера_Вкл_Выкл;
                _настройки.Камера.ConnectedStateChanged += Камера_ConnectedStateChanged;
                _настройки.GarnelioParamChanged += _настройки_GarnelioParamChanged;
                
                if (!_настройки.Камера.Connected || _настройки.Камера.ConnectError)
                    continue;
                // Builds "A, B, "; TrimEnd below strips the trailing comma and space to give "A,
                // B".
                cameras += _настройки.Камера.ToString() + ", ";
                // Properties come from the instance's TypeConverter. The foreach casts each
                // property to ПараметрыGarnelioPropertyDescriptor, so the converter must return
                // only that descriptor type.
                TypeConverter tc = TypeDescriptor.GetConverter(_настройки);
                foreach (ПараметрыGarnelioPropertyDescriptor pd in tc.GetProperties(_настройки))
                {
                    if (!pd.Browsable)
                        continue;
                    if (hashtable.Contains(pd.Category))
                        ((КатегорияВСписке)hashtable[pd.Category]).AddParam(pd, _настройки);
                    else
                        hashtable.Add(pd.Category, new КатегорияВСписке(pd, _настройки));
                }
            }

            label_Text.Text = "Настройка камер : " + cameras.TrimEnd(',', ' ');

            // A pending deferred refresh belongs to the previous editor control, so it is dropped.
            отложенноеОбновление = null;

            comboBox_Param.Items.Clear();
            panel_Editor.Controls.Clear();
            textBox_Description.Text = string.Empty;

            // The category named "Общее" is held back here and appended after all the others.
            КатегорияВСписке categoryGeneral = null;// общих настроек
            foreach (КатегорияВСписке параметры in hashtable.Values)
            {
                if (параметры.Название == "Общее")
                    categoryGeneral = параметры;
                else
                {
                    // Header items carry no Tag and are drawn in gray. Selecting one leaves the
                    // editor panel empty, because the selection handler returns on a null Tag.
                    comboBox_Param.Items.Add(new GListBoxItem(параметры.Название, SystemColors.GrayText));
                    foreach (ПараметрGarnelio параметр in параметры)
                    {
                        GListBoxItem item = new GListBoxItem();
                        item.Tag = параметр;
                        item.Text = "  " + параметр.ToString();
                        comboBox_Param.Items.Add(item);
                    }
                }
            }
            if (categoryGeneral != null)
            {
                comboBox_Param.Items.Add(new GListBoxItem(categoryGeneral.Название, SystemColors.GrayText));
                foreach (ПараметрGarnelio параметр in categoryGeneral)
                {
                    GListBoxItem item = new GListBoxItem();
                    item.Tag = параметр;
                    item.Text = "  " + параметр.ToString();
                    comboBox_Param.Items.Add(item);
                }
            }

            // Every group starts with a header, so this selects a header: the handler runs, clears
            // the panel, and builds no editor.
            if (comboBox_Param.Items.Count > 0)
                comboBox_Param.SelectedIndex = 0;
        }

        /// <summary>
        /// One listed parameter together with every camera instance that reports it. Reads combine
        /// the instances into one value, and writes go to each of them.
        /// </summary>
        class ПараметрGarnelio
        {
            ПараметрыGarnelioPropertyDescriptor pd;
            public ПараметрыGarnelioPropertyDescriptor PropertyDescriptor { get { return pd; } }

            ArrayList instances = new ArrayList();
            public void AddInstance(ПараметрыGarnelioImp instance)
            {
                instances.Add(instance);
            }

            public ПараметрGarnelio(ПараметрыGarnelioPropertyDescriptor pd,
                ПараметрыGarnelioImp instance)
            {
                this.pd = pd;
                AddInstance(instance);
            }

            public override string ToString()
            {
                return pd.DisplayName;
            }

            public override bool Equals(object obj)
            {
                return ToString().Equals(obj.ToString());
            }

            public override int GetHashCode()
            {
                return pd.GetHashCode();
            }

            /// <summary>
            /// Returns the value all answering instances share, or defaultValue when they disagree
            /// or none gives a value. An instance whose read throws is skipped and clears
            /// allInstancesHasValue. For example: 5 and 5 give 5; 5 and 7 return defaultValue at
            /// once; a throwing instance followed by 5 gives 5 with the flag false.
            /// </summary>
            public object GetValue(object defaultValue, out bool allInstancesHasValue)
            {
                object result = null;
                allInstancesHasValue = true;
                foreach (object instance in instances)
                {
                    object value = null;
                    try
                    {
                        value = pd.GetValue(instance);
                    }
                    catch
                    {
                        allInstancesHasValue = false;
                        continue;
                    }
                    if (result == null)
                        result = value;
                    else
                        if (!result.Equals(value))
                            return defaultValue;
                }
                if (result == null)
                    return defaultValue;
                return result;
            }

            public void SetValue(object value)
            {
                foreach (object instance in instances)
                    pd.SetValue(instance, value);
            }


            /// <summary>
            /// Calls ClearValues on each instance as a whole, not only for this parameter.
            /// </summary>
            public void ClearValue()
            {
                foreach (ПараметрыGarnelioImp instance in instances)
                    instance.ClearValues();
            }
        }

        /// <summary>
        /// Set while the dialog writes a camera-reported value into the editor control. The
        /// control's change handlers check it so that value is not sent straight back to the
        /// cameras.
        /// </summary>
        bool мыМеняем = false;

        /// <summary>
        /// A single pending notification. Only the most recent one is kept.
        /// </summary>
        class ОтложенноеОбновление
        {
            public DateTime времяПредыдущегоВызова;
            public ПараметрыGarnelioImp sender;
            public GARNELIO_CAM_PARAMETER camParam;
            public ulong value;
        }
        ОтложенноеОбновление отложенноеОбновление = null;

        /// <summary>
        /// Refreshes the current editor control when a relevant parameter changes. It returns early
        /// when there is no control, the sender is disconnected, the parameter is unrelated, or
        /// some instance gave no value. The shown value is re-read through GetValue; int64value is
        /// used only to defer the call.
        /// </summary>
        private void _настройки_GarnelioParamChanged(ПараметрыGarnelioImp sender, GARNELIO_CAM_PARAMETER camParam, ulong int64value)
        {
            if (base.InvokeRequired)
            {
                base.BeginInvoke(
                    new ПараметрыGarnelioImp.GarnelioParamChangedHandler(_настройки_GarnelioParamChanged),
                    new object[] { sender, camParam, int64value });
                return;
            }
            if (panel_Editor.Controls.Count < 1)
                return;
            if (!sender.Камера.Connected || sender.Камера.ConnectError)
                return;
            // Controls[0] is the standard editor. A custom editor control, if present, is added
            // after it.
            Control control = panel_Editor.Controls[0];
            ПараметрGarnelio currentPA = (ПараметрGarnelio)control.Tag;
            if (currentPA == null)
                return;
            if (!параметрНужноОбработать(camParam, currentPA.PropertyDescriptor.GarnelioParamIndex))
                return;
            object defaultValue = getDefaultValue(currentPA.PropertyDescriptor.PropertyType);
            bool allInstancesHasValue;
            object currentPAValue = currentPA.GetValue(defaultValue, out allInstancesHasValue);
            if (!allInstancesHasValue)
                return;
            мыМеняем = true;
            if (control is NumericUpDown)
            {
                // The value is clamped because setting NumericUpDown.Value outside
                // Minimum..Maximum throws. GetValue is called again with min as the fallback. For
                // example, with range 0..100 a camera value of 120 shows as 100.
                int min = (int)((NumericUpDown)control).Minimum;
                int max = (int)((NumericUpDown)control).Maximum;
                ((NumericUpDown)control).Value = Math.Min(max, Math.Max(min, (int)currentPA.GetValue(min, out allInstancesHasValue)));
            }
            else if (control is myTrackBar)
            {
                // While any mouse button is down the user may be dragging, so the bar is not moved
                // under them and the update is deferred.
                if (Control.MouseButtons == MouseButtons.None)
                {
                    int min = ((myTrackBar)control).min;
                    int max = ((myTrackBar)control).max;

                    // With a value list, the bar position is an index into it. For example, with
                    // {1,2,4,8} a camera value of 4 puts the bar at 2. A value not in the list
                    // leaves the bar where it is and reports validValues[0] to the custom editor.
                    int[] validValues = currentPA.PropertyDescriptor.GarnelioPropertyEditor.ValidValues;
                    if (validValues != null)
                    {
                        bool success = false;
                        for (int i = 0; i < validValues.Length; i++)
                            if (validValues[i] == (int)currentPAValue)
                            {
                                ((myTrackBar)control).Value = i;
                                success = true;
                                break;
                            }
                        if (!success && validValues.Length > 0)
                            currentPAValue = validValues[0];
                    }
                    else
                    {
                        currentPAValue = Math.Min(max, Math.Max(min, (int)currentPAValue));
                        ((myTrackBar)control).Value = (int)currentPAValue;
                    }
                }
                else
                {
                    вызватьЧерезСекунду(sender, camParam, int64value);
                }
            }
            else if (control is CheckBox)
                ((CheckBox)control).Checked = (bool)currentPAValue;
            else if (control is ComboBox)
            {
                myEnumConverter myEC = new myEnumConverter(currentPA.PropertyDescriptor.PropertyType);
                ((ComboBox)control).SelectedItem = myEC.ConvertTo(currentPAValue, typeof(string));
            }
            else if (control is GarnelioDetectorBitsControl)
                ((GarnelioDetectorBitsControl)control).ВездеПришёлОтвет = allInstancesHasValue;
            // Controls start disabled until every instance has answered; this enables the control.
            control.Enabled = true;
            мыМеняем = false;
            // The custom editor receives the value that was shown, together with the parameter
            // that changed.
            if (activeEditor != null)
                activeEditor.OnValueCommited(currentPAValue, camParam);
        }

        /// <summary>
        /// Replays the deferred notification once at least a second has passed since it was last
        /// recorded. The request is cleared before the replay, so if a mouse button is still down
        /// the replay simply defers again.
        /// </summary>
        private void секундныйТаймер_Tick(object sender, EventArgs e)
        {
            if (отложенноеОбновление == null) // есть ли отложенный запрос
                return;
            if (DateTime.Now.Subtract(отложенноеОбновление.времяПредыдущегоВызова).TotalSeconds < 1) // запроса достаточно реже секунды быть не может
                return;
            // запомним значения запроса
            ПараметрыGarnelioImp _sender = отложенноеОбновление.sender;
            GARNELIO_CAM_PARAMETER _camParam = отложенноеОбновление.camParam;
            ulong _value = отложенноеОбновление.value;
            // очищием запрос
            отложенноеОбновление = null;
            // позволим наконец уже себе обновить контрол
            _настройки_GarnelioParamChanged(_sender, _camParam, _value);
        }

        /// <summary>
        /// Stores the newest notification. The timestamp is updated only when the sender, parameter
        /// or value differs from the stored one. A repeat of the same notification keeps the
        /// earlier time, so identical repeats do not push the replay back.
        /// </summary>
        private void вызватьЧерезСекунду(ПараметрыGarnelioImp sender, GARNELIO_CAM_PARAMETER camParam, ulong value)
        {
            секундныйТаймер.Enabled = true;

            // Создание объекта-запроса
            if (отложенноеОбновление == null)
                отложенноеОбновление = new ОтложенноеОбновление();

            // Проверим, не тот ли же это запрос пришёл. Если это действительно другой
            // запрос, то просто перезапишем время прихода запроса и все. При следующем
            // тике разберёмся
            if (отложенноеОбновление.sender != sender
                || отложенноеОбновление.camParam != camParam
                || отложенноеОбновление.value != value)
            {
                отложенноеОбновление.sender = sender;
                отложенноеОбновление.camParam = camParam;
                отложенноеОбновление.value = value;
                отложенноеОбновление.времяПредыдущегоВызова = DateTime.Now;
                return;
            }
        }

        /// <summary>
        /// A change counts when it is the edited parameter itself, or when the active custom editor
        /// claims it.
        /// </summary>
        private bool параметрНужноОбработать(GARNELIO_CAM_PARAMETER пришедшийПараметр, GARNELIO_CAM_PARAMETER редактируемыйПараметр)
        {
            if (пришедшийПараметр == редактируемыйПараметр)
                return true;
            if (activeEditor != null)
                return activeEditor.ParameterNeedToProcess(пришедшийПараметр);
            return false;
        }

        /// <summary>
        /// Rebuilds the editor for the selected parameter. It ends the custom editor, drops any
        /// deferral and clears the panel. It then creates a control of the descriptor's ControlType
        /// and loads it with the merged value. Last, it constructs the custom editor if the
        /// descriptor declares one.
        /// </summary>
        private void comboBox_Param_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (activeEditor != null)
            {
                activeEditor.EndEditing();
                activeEditor = null;
            }
            отложенноеОбновление = null;
            panel_Editor.Controls.Clear();
            textBox_Description.Text = string.Empty;
            GListBoxItem gUtem = comboBox_Param.SelectedItem as GListBoxItem;
            if (gUtem == null)
                return;
            ПараметрGarnelio pa = (ПараметрGarnelio)gUtem.Tag;
            if (pa == null)
                return;
            // The values are cleared first, so the value read below is usually the default until
            // the cameras answer through GarnelioParamChanged.
            pa.ClearValue(); // чтобы по новой запросить параметры с камеры
            ПараметрыGarnelioPropertyDescriptor pd = pa.PropertyDescriptor;
            textBox_Description.Text = pd.Description;
            Type controlType = pd.GarnelioPropertyEditor.ControlType;
            // A plain TrackBar is swapped for myTrackBar, whose inner TrackBar carries the value
            // handler.
            if (controlType == typeof(TrackBar))
                controlType = typeof(myTrackBar);
            object defaultValue = getDefaultValue(pd.PropertyType);
            bool allInstancesHasValue;
            object value = pa.GetValue(defaultValue, out allInstancesHasValue);

            if (controlType != null && controlType.IsSubclassOf(typeof(Control)))
            {
                // The control type needs a public parameterless constructor.
                Control control = (Control)controlType.GetConstructor(Type.EmptyTypes).Invoke(null);
                ISupportInitialize isi = control as ISupportInitialize;
                if (isi != null)
                    isi.BeginInit();
                control.Enabled = false;
                // The width is set to the panel width, so the centering branch applies only when
                // the control does not accept that width.
                control.Width = panel_Editor.Width;
                if (control.Width < panel_Editor.Width)
                    control.Location = new Point((panel_Editor.Width - control.Width) / 2, 0);
                // Fits the dialog to the editor: panel top + 8 + control height. For example, top
                // 144 and a 45-pixel control give 197.
                Height = panel_Editor.Top + 8 + control.Height;
                // The Tag links the control to its parameter, both for the change handlers and for
                // _настройки_GarnelioParamChanged.
                control.Tag = pa;
                panel_Editor.Controls.Add(control);

                int min = pd.GarnelioPropertyEditor.Min;
                int max = pd.GarnelioPropertyEditor.Max;
                if (control is NumericUpDown)
                {
                    value = Math.Min(max, Math.Max(min, (int)value));
                    ((NumericUpDown)control).Minimum = min;
                    ((NumericUpDown)control).Maximum = max;
                    ((NumericUpDown)control).Value = (int)value;
                    // The handler is attached after Value is set, so loading the initial value is
                    // not written back to the cameras.
                    control.TextChanged += NumericUpDown_ValueChanged;
                }
                else if (control is myTrackBar)
                {
                    // With a value list, the bar runs over indices 0..n-1 and shows the listed
                    // values; TrackBar_ValueChanged maps an index back to its value.
                    int[] validValues = pd.GarnelioPropertyEditor.ValidValues;
                    if (validValues != null)
                    {
                        ((myTrackBar)control).min = 0;
                        ((myTrackBar)control).max = validValues.Length - 1;
                        ((myTrackBar)control).TrackBar.SetRange(0, validValues.Length - 1);
                        ((myTrackBar)control).setDisplayValues(validValues);
                        bool success = false;
                        for (int i = 0; i < validValues.Length; i++)
                            if (validValues[i] == (int)value)
                            {
                                ((myTrackBar)control).Value = i;
                                success = true;
                                break;
                            }
                        if (!success && validValues.Length > 0)
                            value = validValues[0];
                    }
                    else
                    {
                        ((myTrackBar)control).min = min;
                        ((myTrackBar)control).max = max;
                        ((myTrackBar)control).TrackBar.SetRange(min, max);
                        value = Math.Min(max, Math.Max(min, (int)value));
                        ((myTrackBar)control).Value = (int)value;
                    }
                    // For example, a 0..255 range gets a tick every 5 positions, while 0..10 gets
                    // one at every position.
                    int tickFrequency = 1;
                    if (((myTrackBar)control).max - ((myTrackBar)control).min > 30)
                        tickFrequency = 5;
                    ((myTrackBar)control).TrackBar.TickFrequency = tickFrequency;
                    ((myTrackBar)control).приписка = string.Empty;

                    ((myTrackBar)control).TrackBar.Tag = pa;
                    ((myTrackBar)control).TrackBar.ValueChanged += TrackBar_ValueChanged;
                }
                else if (control is CheckBox)
                {
                    ((CheckBox)control).Text = pd.DisplayName;
                    ((CheckBox)control).Checked = (bool)value;
                    ((CheckBox)control).CheckedChanged += this.CheckBox_CheckedChanged;
                }
                else if (control is ComboBox)
                {
                    // The items are the converter's strings for every enum value, in declaration
                    // order.
                    myEnumConverter myEC = new myEnumConverter(pa.PropertyDescriptor.PropertyType);
                    foreach (object v in Enum.GetValues(pa.PropertyDescriptor.PropertyType))
                        ((ComboBox)control).Items.Add(myEC.ConvertTo(v, typeof(string)));
                    ((ComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
                    ((ComboBox)control).SelectedItem = myEC.ConvertTo(value, typeof(string));
                    ((ComboBox)control).SelectedIndexChanged += this.ComboBox_SelectedIndexChanged;
                }
                else if (control is Button)
                {
                    ((Button)control).Text = pd.DisplayName;
                    ((Button)control).Click += this.Button_Click;
                }
                else if (control is GarnelioDetectorBitsControl)
                    ((GarnelioDetectorBitsControl)control).ВездеПришёлОтвет = allInstancesHasValue;

                // Left disabled unless every instance returned a value. In that case
                // _настройки_GarnelioParamChanged enables it when the answers arrive.
                control.Enabled = allInstancesHasValue;
                if (isi != null)
                    isi.EndInit();
            }

            Type editorType = pd.GarnelioPropertyEditor.CustomEditor;
            if (editorType == null)
                return;
            // The custom editor needs a constructor taking (ПараметрыGarnelioImp[],
            // IServiceProvider). If there is none, or it throws, no custom editor is used.
            try
            {
                ConstructorInfo ci = editorType.GetConstructor(
                    new Type[] { typeof(ПараметрыGarnelioImp[]), typeof(IServiceProvider) });
                // The custom editor receives the whole current настройки array and the service
                // container, through which it can reach this dialog as IDialogDesigner.
                activeEditor = (GarnelioParamCustomEditor)ci.Invoke(new object[] { настройки, serviceContainer });
            }
            catch { }
            if (activeEditor != null)
            {
                // The custom editor may append its own tooltip text below the descriptor's
                // description.
                activeEditor.BeginEditing(value, allInstancesHasValue);
                string description = activeEditor.GetToolTip(value);
                if (description != string.Empty)
                    textBox_Description.Text += Environment.NewLine + description;
            }
        }

        /// <summary>
        /// The fallback used when instances disagree or give no value: 0, 0UL, false, or the first
        /// declared enum value. Any other type gets null.
        /// </summary>
        private object getDefaultValue(Type type)
		{
			if (type == typeof(int))
				return 0;
			if (type == typeof(UInt64))
				return (UInt64)0;
			if (type == typeof(bool))
				return false;
			if (type.IsEnum)
				return Enum.GetValues(type).GetValue(0);
			return null;
		}

		private void NumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (мыМеняем)
				return;
			NumericUpDown numericUpDown = (NumericUpDown)sender;
			ПараметрGarnelio pa = numericUpDown.Tag as ПараметрGarnelio;
			// Casting the decimal to int drops any fraction.
			int value = (int)numericUpDown.Value;
			pa.SetValue(value);
            if (activeEditor != null)
                activeEditor.ValueChanged(value);
		}

        private void TrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (мыМеняем)
                return;
            TrackBar trackBar = (TrackBar)sender;
            ПараметрGarnelio pa = trackBar.Tag as ПараметрGarnelio;
            int value = trackBar.Value;
            // A bar position inside the value list is mapped to the listed value. A position
            // outside it is written unmapped.
            int[] validValues = pa.PropertyDescriptor.GarnelioPropertyEditor.ValidValues;
            if (validValues != null && value >= 0 && value < validValues.Length)
                value = validValues[value];
            pa.SetValue(value);
            if (activeEditor != null)
                activeEditor.ValueChanged(value);
        }

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (мыМеняем)
				return;
			CheckBox checkBox = (CheckBox)sender;
			ПараметрGarnelio pa = checkBox.Tag as ПараметрGarnelio;
			bool value = checkBox.Checked;
            pa.SetValue(value);
            if (activeEditor != null)
                activeEditor.ValueChanged(value);
		}

		/// <summary>
		/// The description is refreshed before the мыМеняем check, so camera-driven changes update
		/// it too; only changes made by the user are written back.
		/// </summary>
		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			ПараметрGarnelio pa = comboBox.Tag as ПараметрGarnelio;
			object value = comboBox.SelectedItem;
			if (value == null)
				return;
			myEnumConverter myEC = new myEnumConverter(pa.PropertyDescriptor.PropertyType);
			object enumValue = myEC.ConvertFrom(value);
			string _desc = getEnumValueDescription(enumValue);
			textBox_Description.Text = pa.PropertyDescriptor.Description + _desc;
            if (activeEditor != null)
            {
                string description = activeEditor.GetToolTip(enumValue);
                if (description != string.Empty)
                    textBox_Description.Text += Environment.NewLine + description;
            }
            if (мыМеняем)
				return;
			pa.SetValue(enumValue);
            if (activeEditor != null)
                activeEditor.ValueChanged(enumValue);
		}

		/// <summary>
		/// Returns the DescriptionAttribute text prefixed by a newline, or an empty string. A value
		/// with no matching field, such as a combined flags value, makes GetField return null; the
		/// resulting exception is caught and an empty string is returned.
		/// </summary>
		public static string getEnumValueDescription(object value)
		{
			try
			{
				object[] obj = value.GetType().GetField(value.ToString())
					.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (obj.Length > 0)
					return Environment.NewLine + ((DescriptionAttribute)obj[0]).Description;
			}
			catch { }
			return string.Empty;
		}

		/// <summary>
		/// Button parameters act as commands: a click writes 0 to every instance.
		/// </summary>
		private void Button_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			ПараметрGarnelio pa = button.Tag as ПараметрGarnelio;
			pa.SetValue(0);
		}

		/// <summary>
		/// Overload for a statically typed Enum: it returns the bare description or null, and lets
		/// exceptions propagate. A caller holding the value as object, as
		/// ComboBox_SelectedIndexChanged does, binds to the other overload.
		/// </summary>
		public static string getEnumValueDescription(Enum value)
		{
			object[] obj = value.GetType().GetField(value.ToString())
				.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (obj.Length == 0)
				return null;
			return ((DescriptionAttribute)obj[0]).Description;
		}
        #endregion
        #endregion

        /// <summary>Используется для хранения кастомных редакторов</summary>
        #region IDialogDesigner Members

        public void AddCustomEditorControl(Control control)
        {
            // Replaces any earlier custom control and stacks the new one 4 pixels below the
            // standard editor, then resizes the dialog. For example, a 45-pixel editor and a
            // 60-pixel control give top 49 and height 144+8+49+60=261.
            RemoveCustomEditorControl();
            customEditorControl = control;
            
            int top = 0;
            if (panel_Editor.Controls.Count > 0)
                top = panel_Editor.Controls[0].Height + 4;
		    control.Width = panel_Editor.Width;
		    if (control.Width < panel_Editor.Width)
			    control.Location = new Point((panel_Editor.Width - control.Width) / 2, top);
            else
                control.Location = new Point(0, top);
            Height = panel_Editor.Top + 8 + top + control.Height;
            panel_Editor.Controls.Add(control);
        }

        /// <summary>
        /// Restores the height to fit only the standard editor, or to panel top plus 8 when there
        /// is none.
        /// </summary>
        public void RemoveCustomEditorControl()
        {
            if (customEditorControl == null)
                return;
            panel_Editor.Controls.Remove(customEditorControl);
            customEditorControl = null;
            int height = panel_Editor.Top + 8;
            if (panel_Editor.Controls.Count > 0)
            {
                Control c = panel_Editor.Controls[0];
                height += c.Height;
            }
            Height = height;
        }

        #endregion
        #region Поля

        /// <summary>
        /// Created for the selected parameter when its descriptor names a CustomEditor type, and
        /// ended and cleared whenever the editor is rebuilt or done runs.
        /// </summary>
        GarnelioParamCustomEditor activeEditor = null;
        /// <summary>
        /// The control added through IDialogDesigner, tracked so a later add or remove can take it
        /// out again.
        /// </summary>
        Control customEditorControl;

        #endregion
    }
}
