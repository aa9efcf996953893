/*
 * Shows a modal dialog for editing a RequestFilter and hands the result back through the Filter
 * and Result properties. The constructor takes the starting filter and builds the date pickers. It
 * lists only the channels the user's rights permit and copies the filter's values into the
 * controls. While the dialog is open, the event handlers keep the controls consistent: they limit
 * what can be typed into the two masks, load the owner, group, mark and model lists on demand, and
 * lock or unlock controls for each search type and parking report. buttonOK_Click writes the
 * controls back into _filter, checks the result and closes the dialog only when it is valid. The
 * shared flag _myChanged stops checkbox events from running while the constructor or the handler
 * itself changes checkboxes in code.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.AppFramework;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL.WinApi;
using System.Collections;
using Alrelin.BL.BD.Channels;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.AppFramework.BaseControls;
using Mirivio.Extentions.Configuration;

namespace Alrelin.BL.BaseControls
{
    /// <summary>
    /// Форма для задания фильтра.
    /// </summary>
    public class RequestFilterForm : Form
    {
        #region : form members :
        private Label label4;
        private Panel panelDT0;
        private TextBox textBoxMask;
        private Label label3;
        private Panel panelDTk;
        private TextBox textBoxMaskRegion;
        private Label label1;
        private Button buttonOK;
        private Button buttonCancel;
        private GroupBox groupBox1;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private RadioButton radioButton3;
        private GroupBox groupBox2;
        private RadioButton radioButton4;
        private RadioButton radioButton5;
        private ToolTip toolTip1;
        private RadioButton radioButton6;
        private Label label5;
        private Label label6;
        private Button buttonSymbol1;
        private Button buttonSymbol2;
        private Button buttonSymbol3;
        private ComboBox comboBoxName;
        private ComboBox comboBoxDiv;
        private CheckBox checkBoxName;
        private CheckBox checkBoxDiv;
        /// <summary>
        /// The start (T0) and end (Tk) date controls are not created in InitializeComponent. The
        /// constructor creates them after TopMost is known and docks them into panelDT0 and
        /// panelDTk, so those two panels act only as placeholders in the layout.
        /// </summary>
        private DateTimeControl T0;
        private DateTimeControl Tk;
        private GroupBox groupBox3;
        private ComboBox comboBoxModel;
        private CheckBox checkBoxMark;
        private CheckBox checkBoxModel;
        private ComboBox comboBoxMark;
        /// <summary>
        /// Holds only the channel names the current user may search, in the order of the permitted
        /// indexes. buttonOK_Click turns the checked names into the filter's coded channel string.
        /// </summary>
        private CheckedListBox checkedListBox;
        private Label label7;
        private Label label2;
        private Label label8;
        private Label label9;
        private Label label10;
        #endregion : #region : form members :

        #region : members :

        private IContainer components;
        /// <summary>
        /// The filter being built. It is a new object from the constructor onward, so the filter
        /// passed in is only read and never changed. buttonOK_Click fills it, and
        /// buttonCancel_Click replaces it with a new empty filter.
        /// </summary>
        private RequestFilter _filter;
        /// <summary>
        /// Read by the caller through Result after the dialog closes. Only buttonOK_Click sets it
        /// to OK.
        /// </summary>
        private DialogResult _result;
        private CheckBox checkBoxParking;
        /// <summary>
        /// When false (remote client), each owner, group, mark and model list starts with an "any"
        /// placeholder that is selected by default. When true, there is no placeholder.
        /// </summary>
        private bool _serverRights;
        /// <summary>
        /// Current configuration, read once in the constructor to choose between the full channel
        /// list and the application key's list.
        /// </summary>
        private IServerConfig _config;

        #endregion : #region : members :

        #region : properties :

        /// <summary>
        /// Получить результирующий фильтр.
        /// </summary>
        public RequestFilter Filter { get { return _filter; } }

        /// <summary>
        /// Получить режим закрытия формы.
        /// </summary>
        public DialogResult Result { get { return _result; } }

        #endregion : #region : properties :

        /// <summary>
        /// Index 0 is the placeholder for the owner list. Index 1 is used for the group, mark and
        /// model lists. buttonOK_Click compares combo text against these strings, so they must
        /// match exactly.
        /// </summary>
        private readonly String[] emptyStr = new String[] { "[любой]", "[любая]" };
        private CheckBox checkBoxOutOfParking;

        #region : class RequestFilterForm :

        /// <summary>
        /// Конструктор класса RequestFilterForm
        /// </summary>
        /// <param name="filter">Фильтр - изначально заданные параметры.</param>
        public RequestFilterForm(RequestFilter filter, bool topMost)
        {
            //Инициализация компонентов формы
            InitializeComponent();

            // Stays Cancel unless OK passes its checks, so closing the window by any other means
            // reports Cancel.
            _result = DialogResult.Cancel;

            // Taken before the channel lists are built, because IsMaxiVersion and ApplicationKey
            // decide which channels are offered.
            _config = ConfigManager.Instance.Current;
            // Only a remote client is restricted. It uses the remote-archive channel rights and
            // gets the "any" placeholders in the combo boxes.
            _serverRights = Alrelin.AppFramework.App.ApplicationType != ApplicationType.RemoteClient;

            // A fresh filter, so Filter never returns the caller's object, even when the dialog is
            // cancelled.
            _filter = new RequestFilter();

            // TopMost is set first because both date controls receive it in their constructor.
            this.TopMost = topMost;
            this.T0 = new DateTimeControl(this.TopMost, true);
            this.Tk = new DateTimeControl(this.TopMost, false);
            this.T0.Dock = DockStyle.Fill;
            this.Tk.Dock = DockStyle.Fill;
            this.panelDT0.Controls.Add(T0);
            this.panelDTk.Controls.Add(Tk);

            // Default start is midnight today. It is overwritten below when the incoming filter is
            // Correct.
            T0.SetTime(DateTime.Now.Date);
            // This is the last second of today. For example, today 00:00 plus one day minus 1 s
            // gives 23:59:59, so the default range covers the whole current day.
            Tk.SetTime(DateTime.Now.Date.AddDays(1) - new TimeSpan(0, 0, 1));

            // The order of this array defines the channel indexes. The rights methods, the
            // BitArray and the list box all use positions in it.
            Alrelin.AppFramework.ChannelDescription[]
                channels;

            // The full version and remote clients see every channel. Otherwise only the channels
            // of this application's key are listed.
            if (_config.IsMaxiVersion || Alrelin.AppFramework.App.ApplicationType == ApplicationType.RemoteClient)
            { channels = Alrelin.BL.BD.Requests.ChannelsRequester.GetAllChannels(); }
            else { channels = Alrelin.BL.BD.Requests.ChannelsRequester.GetChannels(_config.ApplicationKey); }

			// The rights are asked for the channels' count, and they return the positions within
			// channels that are enabled.
			Alrelin.BL.BD.Users.UserRights rights = Alrelin.BL.BD.AuthUserHelper.Instance.UserRights;
			int[] channelIds;

			if (_serverRights)
			{ channelIds = rights.GetEnabledRequestChannelIndexes(channels.Length); }
			else { channelIds = rights.GetEnabledRemoteArchiveChannelIndexes(channels.Length); }

            // Cleared before filling, so the list holds only the names added here.
            checkedListBox.Items.Clear();
            // channelIds are indexes into channels. The list box holds only the permitted channel
            // names, in that order.
            if (channelIds != null)
                foreach (int i in channelIds)
                { checkedListBox.Items.Add(channels[i].channelName); }

            BitArray bitArr = null;
            if (channelIds != null && channelIds.Length != 0)
            {
                // One bit per channel in the full list, set only for the channels this user may
                // search. When no channel is allowed, bitArr stays null.
                bitArr = new BitArray(channels.Length, false);
                // Each permitted index i sets bit i. For example, with 4 channels and ids {0, 2}
                // the bits are true, false, true, false.
                foreach (int i in channelIds)
                    bitArr[i] = true;
            }

            // The returned times are shown in bold in both date pickers.
            DateTime[]
                arr = DriveEventsRequester.GetEventsTimes(bitArr);
            // Both pickers get the same array, so the start and end calendars mark the same times.
            this.T0.SetBoldedTimes(arr);
            this.Tk.SetBoldedTimes(arr);

            // The tooltip text is built with Environment.NewLine so each wildcard rule shows on
            // its own line.
            String toolTipText = String.Format(
                "Маска собственно номерного знака (без региона).{0}" +
                "'?' - любой одиночный символ.{0}" +
                "'*' - любое количество любых символов.",
                Environment.NewLine);

            toolTip1.SetToolTip(textBoxMask, toolTipText);

            // A filter that is not Correct is ignored, and all permitted channels are checked by
            // default.
            if (filter.Correct)
            {
                // The saved range replaces the default whole-day range set above.
                this.T0.SetTime(filter.time_0);
                this.Tk.SetTime(filter.time_k);

                String
                    carnoMask = filter.CarnoMask,
                    regionMask = filter.CarnoRegionMask;

                // Setting Text here raises textBoxMask_TextChanged, which turns the saved mask to
                // upper case. The KeyPress length limit does not apply to text set in code.
                this.textBoxMask.Text = carnoMask;
                this.textBoxMaskRegion.Text = regionMask;

                // Direction 0 is up and 1 is down. Any other value means any direction, the same
                // mapping buttonOK_Click writes back.
                switch (filter.direction)
                {
                    case 0:
                        this.radioButton1.Checked = true;
                        break;

                    case 1:
                        this.radioButton2.Checked = true;
                        break;

                    default:
                        this.radioButton3.Checked = true;
                        break;
                }

                // The coded channel string is split back into names with ChannelParser, the
                // reverse of GetCodedString in buttonOK_Click.
                if (filter.channel != null)
                {
                    String[]
                        chNames = ChannelParser.GetChannelNames(filter.channel);
                    for (int i = 0; i < chNames.Length; i++)
                    {
                        // Channel names missing from the permitted list are skipped without an
                        // error.
                        int index = this.checkedListBox.FindStringExact(chNames[i]);

                        if (index != -1)
                        { this.checkedListBox.SetItemChecked(index, true); }
                    }
                }

                // Blocks checkBox_CheckedChanged while the saved filter is put back, so the lists
                // filled here are not filled again by the event.
                _myChanged = true;

                // A null owner means the owner condition was not used. The checkbox stays
                // unchecked and the combo stays empty and disabled.
                if (filter.ownerName != null)
                {
                    // Without server rights the list starts with a placeholder meaning "any". An
                    // owner not found in the list then falls back to index 0, which is that
                    // placeholder. With server rights there is no placeholder, and Math.Max(-1,
                    // index) leaves the combo with no selection.
                    if (!_serverRights)
                    { this.comboBoxName.Items.Add(emptyStr[0]); }

                    String[]
                        owners = CarOwnersRequester.RegOwners();

                    if (owners != null)
                    { this.comboBoxName.Items.AddRange(owners); }

                    // FindStringExact returns -1 when the saved owner is no longer in the loaded
                    // list.
                    int index = this.comboBoxName.FindStringExact(filter.ownerName);

                    // Setting Checked raises checkBox_CheckedChanged, which returns at once
                    // because _myChanged is true, so the list loaded above is not loaded again.
                    this.checkBoxName.Checked = true;
                    if (_serverRights)
                        this.comboBoxName.SelectedIndex = Math.Max(-1, index);
                    else this.comboBoxName.SelectedIndex = Math.Max(0, index);
                    this.comboBoxName.Enabled = true;
                }

                // Same pattern as the owner block, for the group list, with the "any" placeholder
                // taken from emptyStr[1].
                if (filter.division != null)
                {
                    if (!_serverRights)
                    { this.comboBoxDiv.Items.Add(emptyStr[1]); }

                    String[]
                        details = GroupsRequestor.GetGroupsNameEx();

                    if (details != null)
                    { this.comboBoxDiv.Items.AddRange(details); }

                    int index;
                    // The stored key "default_policy" is shown as "[политика по умолчанию]".
                    // buttonOK_Click maps it back the other way.
                    if (filter.division == "default_policy")
                    { index = this.comboBoxDiv.FindStringExact("[политика по умолчанию]"); }
                    else { index = this.comboBoxDiv.FindStringExact(filter.division); }

                    // As with the owner, the event is blocked by _myChanged. Worked case without
                    // server rights: a saved group not found gives index -1, and Math.Max(0, -1) =
                    // 0 selects the placeholder.
                    this.checkBoxDiv.Checked = true;
                    if (_serverRights)
                        this.comboBoxDiv.SelectedIndex = Math.Max(-1, index);
                    else this.comboBoxDiv.SelectedIndex = Math.Max(0, index);
                    this.comboBoxDiv.Enabled = true;
                }

                // The mark block must run before the model block, because the models are requested
                // for the mark selected here.
                if (filter.mark != null)
                {
                    if (!_serverRights)
                    { this.comboBoxMark.Items.Add(emptyStr[1]); }

                    String[]
                        marks = CarOwnersRequester.RegMarks();

                    if (marks != null)
                    { this.comboBoxMark.Items.AddRange(marks); }

                    // Setting SelectedIndex below raises comboBoxMark_SelectedIndexChanged. That
                    // handler returns early because comboBoxModel is still disabled at this point,
                    // so it does not pre-fill the model list.
                    int index = this.comboBoxMark.FindStringExact(filter.mark);

                    this.checkBoxMark.Checked = true;
                    if (_serverRights)
                        this.comboBoxMark.SelectedIndex = Math.Max(-1, index);
                    else this.comboBoxMark.SelectedIndex = Math.Max(0, index);
                    this.comboBoxMark.Enabled = true;

                    // The model checkbox is enabled only after a saved mark is restored, matching
                    // what checkBox_CheckedChanged does when the mark box is checked.
                    this.checkBoxModel.Enabled = true;
                }

                if (filter.model != null)
                {
                    if (!_serverRights)
                    { this.comboBoxModel.Items.Add(emptyStr[1]); }

                    // The mark block above has already selected the mark, so comboBoxMark.Text is
                    // the mark the models are requested for. This block must stay after the mark
                    // block.
                    String[]
                        models = CarOwnersRequester.RegModels(this.comboBoxMark.Text);

                    if (models != null)
                    { this.comboBoxModel.Items.AddRange(models); }

                    // Looked up in the list for the restored mark. A model that belongs to another
                    // mark is not found and falls back as described for the owner.
                    int index = this.comboBoxModel.FindStringExact(filter.model);

                    this.checkBoxModel.Checked = true;
                    if (_serverRights)
                        this.comboBoxModel.SelectedIndex = Math.Max(-1, index);
                    else this.comboBoxModel.SelectedIndex = Math.Max(0, index);
                    this.comboBoxModel.Enabled = true;
                }

                // Must stay after the owner, group, mark and model blocks. While it is true,
                // checkBox_CheckedChanged returns at once, so setting those checkboxes in code
                // does not reload the combo boxes a second time and duplicate their items.
                _myChanged = false;
            }
            else
            {
                // Without a usable starting filter, every permitted channel is checked, and the
                // owner, group, mark and model controls keep their designer defaults.
                for (int i = 0; i < this.checkedListBox.Items.Count; i++)
                { this.checkedListBox.SetItemChecked(i, true); }
            }

            // The two parking types also restore mask mode and their matching checkbox.
            switch (filter.filterType)
            {
                // This switch runs whether or not the filter is Correct. Checking radioButton4 or
                // radioButton6 raises its handler, which clears the parking reports and locks the
                // mask controls.
                case RequestFilter.FilterType.UnknCar:
                    radioButton4.Checked = true;
                    break;

                case RequestFilter.FilterType.Uncorrect:
                    radioButton6.Checked = true;
                    break;

                case RequestFilter.FilterType.Parking:
                    radioButton5.Checked = true;
                    checkBoxParking.Checked = true;
                    break;

                case RequestFilter.FilterType.RequestedCarsOutParking:
                    radioButton5.Checked = true;
                    checkBoxOutOfParking.Checked = true;
                    break;

                default:
                    radioButton5.Checked = true;
                    break;
            }

            // Called by hand so that the time panels match checkBoxParking after a Parking filter
            // has been restored. Setting Checked inside the switch above may not raise the event
            // if the value does not change.
            checkBoxParking_CheckedChanged(null, null);
        }

        #endregion : #region : class RequestFilterForm :

        #region : class RequestFilterForm :

        /// <summary>
        /// Инициализация компонентов формы.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.label4 = new System.Windows.Forms.Label();
            this.panelDT0 = new System.Windows.Forms.Panel();
            this.textBoxMask = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panelDTk = new System.Windows.Forms.Panel();
            this.textBoxMaskRegion = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxOutOfParking = new System.Windows.Forms.CheckBox();
            this.checkBoxParking = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxName = new System.Windows.Forms.ComboBox();
            this.comboBoxDiv = new System.Windows.Forms.ComboBox();
            this.checkBoxName = new System.Windows.Forms.CheckBox();
            this.checkBoxDiv = new System.Windows.Forms.CheckBox();
            this.comboBoxModel = new System.Windows.Forms.ComboBox();
            this.checkBoxMark = new System.Windows.Forms.CheckBox();
            this.checkBoxModel = new System.Windows.Forms.CheckBox();
            this.comboBoxMark = new System.Windows.Forms.ComboBox();
            this.buttonSymbol3 = new System.Windows.Forms.Button();
            this.buttonSymbol2 = new System.Windows.Forms.Button();
            this.buttonSymbol1 = new System.Windows.Forms.Button();
            this.radioButton6 = new System.Windows.Forms.RadioButton();
            this.radioButton5 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.checkedListBox = new System.Windows.Forms.CheckedListBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(209, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 16);
            this.label4.TabIndex = 50;
            this.label4.Text = "конечное время";
            // 
            // panelDT0
            // 
            this.panelDT0.Location = new System.Drawing.Point(16, 23);
            this.panelDT0.Name = "panelDT0";
            this.panelDT0.Size = new System.Drawing.Size(179, 48);
            this.panelDT0.TabIndex = 48;
            // 
            // textBoxMask
            // 
            this.textBoxMask.Location = new System.Drawing.Point(80, 64);
            this.textBoxMask.Name = "textBoxMask";
            this.textBoxMask.Size = new System.Drawing.Size(80, 20);
            this.textBoxMask.TabIndex = 43;
            this.textBoxMask.Text = "?*";
            this.textBoxMask.TextChanged += new System.EventHandler(this.textBoxMask_TextChanged);
            this.textBoxMask.Enter += new System.EventHandler(this.textBoxMask_Enter);
            this.textBoxMask.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxMask_KeyPress);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(96, 16);
            this.label3.TabIndex = 47;
            this.label3.Text = "начальное время";
            // 
            // panelDTk
            // 
            this.panelDTk.Location = new System.Drawing.Point(212, 23);
            this.panelDTk.Name = "panelDTk";
            this.panelDTk.Size = new System.Drawing.Size(178, 48);
            this.panelDTk.TabIndex = 49;
            // 
            // textBoxMaskRegion
            // 
            this.textBoxMaskRegion.Location = new System.Drawing.Point(168, 64);
            this.textBoxMaskRegion.Name = "textBoxMaskRegion";
            this.textBoxMaskRegion.Size = new System.Drawing.Size(32, 20);
            this.textBoxMaskRegion.TabIndex = 51;
            this.textBoxMaskRegion.Text = "*";
            this.toolTip1.SetToolTip(this.textBoxMaskRegion, "маска региона");
            this.textBoxMaskRegion.Enter += new System.EventHandler(this.textBoxMask_Enter);
            this.textBoxMaskRegion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxMaskRegion_KeyPress);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(40, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 44;
            this.label1.Text = "маска";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(131, 607);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 52;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(212, 607);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 53;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton3);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Location = new System.Drawing.Point(40, 120);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(328, 48);
            this.groupBox1.TabIndex = 54;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "направление";
            // 
            // radioButton3
            // 
            this.radioButton3.Checked = true;
            this.radioButton3.Location = new System.Drawing.Point(24, 16);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(56, 24);
            this.radioButton3.TabIndex = 2;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "любое";
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new System.Drawing.Point(240, 16);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(64, 24);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "вниз";
            // 
            // radioButton1
            // 
            this.radioButton1.Location = new System.Drawing.Point(128, 16);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(64, 24);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.Text = "вверх";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxOutOfParking);
            this.groupBox2.Controls.Add(this.checkBoxParking);
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Controls.Add(this.buttonSymbol3);
            this.groupBox2.Controls.Add(this.buttonSymbol2);
            this.groupBox2.Controls.Add(this.buttonSymbol1);
            this.groupBox2.Controls.Add(this.radioButton6);
            this.groupBox2.Controls.Add(this.radioButton5);
            this.groupBox2.Controls.Add(this.radioButton4);
            this.groupBox2.Controls.Add(this.textBoxMaskRegion);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.textBoxMask);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Location = new System.Drawing.Point(19, 249);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(376, 352);
            this.groupBox2.TabIndex = 56;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "тип поиска";
            // 
            // checkBoxOutOfParking
            // 
            this.checkBoxOutOfParking.Location = new System.Drawing.Point(170, 40);
            this.checkBoxOutOfParking.Name = "checkBoxOutOfParking";
            this.checkBoxOutOfParking.Size = new System.Drawing.Size(200, 16);
            this.checkBoxOutOfParking.TabIndex = 72;
            this.checkBoxOutOfParking.Text = "отчет \"проехавшие по парковке\"";
            this.checkBoxOutOfParking.CheckedChanged += new System.EventHandler(this.checkBoxOutOfParking_CheckedChanged);
            // 
            // checkBoxParking
            // 
            this.checkBoxParking.Location = new System.Drawing.Point(40, 40);
            this.checkBoxParking.Name = "checkBoxParking";
            this.checkBoxParking.Size = new System.Drawing.Size(128, 16);
            this.checkBoxParking.TabIndex = 71;
            this.checkBoxParking.Text = "только на парковке";
            this.checkBoxParking.CheckedChanged += new System.EventHandler(this.checkBoxParking_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.comboBoxName);
            this.groupBox3.Controls.Add(this.comboBoxDiv);
            this.groupBox3.Controls.Add(this.checkBoxName);
            this.groupBox3.Controls.Add(this.checkBoxDiv);
            this.groupBox3.Controls.Add(this.comboBoxModel);
            this.groupBox3.Controls.Add(this.checkBoxMark);
            this.groupBox3.Controls.Add(this.checkBoxModel);
            this.groupBox3.Controls.Add(this.comboBoxMark);
            this.groupBox3.Location = new System.Drawing.Point(40, 176);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(328, 104);
            this.groupBox3.TabIndex = 69;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Дополнительный поиск";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(192, 56);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 16);
            this.label10.TabIndex = 72;
            this.label10.Text = "модель";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(32, 56);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 16);
            this.label9.TabIndex = 71;
            this.label9.Text = "марка";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(192, 16);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 16);
            this.label8.TabIndex = 70;
            this.label8.Text = "группа";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(32, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 69;
            this.label2.Text = "владелец";
            // 
            // comboBoxName
            // 
            this.comboBoxName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxName.Enabled = false;
            this.comboBoxName.Location = new System.Drawing.Point(32, 32);
            this.comboBoxName.Name = "comboBoxName";
            this.comboBoxName.Size = new System.Drawing.Size(121, 21);
            this.comboBoxName.TabIndex = 62;
            // 
            // comboBoxDiv
            // 
            this.comboBoxDiv.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDiv.Enabled = false;
            this.comboBoxDiv.Location = new System.Drawing.Point(192, 32);
            this.comboBoxDiv.Name = "comboBoxDiv";
            this.comboBoxDiv.Size = new System.Drawing.Size(121, 21);
            this.comboBoxDiv.TabIndex = 63;
            // 
            // checkBoxName
            // 
            this.checkBoxName.Location = new System.Drawing.Point(8, 32);
            this.checkBoxName.Name = "checkBoxName";
            this.checkBoxName.Size = new System.Drawing.Size(16, 24);
            this.checkBoxName.TabIndex = 61;
            this.checkBoxName.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxDiv
            // 
            this.checkBoxDiv.Location = new System.Drawing.Point(168, 32);
            this.checkBoxDiv.Name = "checkBoxDiv";
            this.checkBoxDiv.Size = new System.Drawing.Size(16, 24);
            this.checkBoxDiv.TabIndex = 66;
            this.checkBoxDiv.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // comboBoxModel
            // 
            this.comboBoxModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxModel.Enabled = false;
            this.comboBoxModel.Location = new System.Drawing.Point(192, 72);
            this.comboBoxModel.Name = "comboBoxModel";
            this.comboBoxModel.Size = new System.Drawing.Size(121, 21);
            this.comboBoxModel.TabIndex = 64;
            // 
            // checkBoxMark
            // 
            this.checkBoxMark.Location = new System.Drawing.Point(8, 72);
            this.checkBoxMark.Name = "checkBoxMark";
            this.checkBoxMark.Size = new System.Drawing.Size(16, 24);
            this.checkBoxMark.TabIndex = 68;
            this.checkBoxMark.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxModel
            // 
            this.checkBoxModel.Enabled = false;
            this.checkBoxModel.Location = new System.Drawing.Point(168, 72);
            this.checkBoxModel.Name = "checkBoxModel";
            this.checkBoxModel.Size = new System.Drawing.Size(16, 24);
            this.checkBoxModel.TabIndex = 67;
            this.checkBoxModel.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // comboBoxMark
            // 
            this.comboBoxMark.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMark.Enabled = false;
            this.comboBoxMark.Location = new System.Drawing.Point(32, 72);
            this.comboBoxMark.Name = "comboBoxMark";
            this.comboBoxMark.Size = new System.Drawing.Size(121, 21);
            this.comboBoxMark.TabIndex = 65;
            this.comboBoxMark.SelectedIndexChanged += new System.EventHandler(this.comboBoxMark_SelectedIndexChanged);
            // 
            // buttonSymbol3
            // 
            this.buttonSymbol3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonSymbol3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonSymbol3.Location = new System.Drawing.Point(128, 88);
            this.buttonSymbol3.Name = "buttonSymbol3";
            this.buttonSymbol3.Size = new System.Drawing.Size(48, 24);
            this.buttonSymbol3.TabIndex = 61;
            this.buttonSymbol3.Text = "<*>";
            this.toolTip1.SetToolTip(this.buttonSymbol3, "Указанная маска должна содержаться внутри номера");
            this.buttonSymbol3.Click += new System.EventHandler(this.buttonSymbol1_Click);
            // 
            // buttonSymbol2
            // 
            this.buttonSymbol2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonSymbol2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonSymbol2.Location = new System.Drawing.Point(104, 88);
            this.buttonSymbol2.Name = "buttonSymbol2";
            this.buttonSymbol2.Size = new System.Drawing.Size(24, 24);
            this.buttonSymbol2.TabIndex = 60;
            this.buttonSymbol2.Text = "*";
            this.toolTip1.SetToolTip(this.buttonSymbol2, "Любое количество любых символов");
            this.buttonSymbol2.Click += new System.EventHandler(this.buttonSymbol1_Click);
            // 
            // buttonSymbol1
            // 
            this.buttonSymbol1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonSymbol1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonSymbol1.Location = new System.Drawing.Point(80, 88);
            this.buttonSymbol1.Name = "buttonSymbol1";
            this.buttonSymbol1.Size = new System.Drawing.Size(24, 24);
            this.buttonSymbol1.TabIndex = 59;
            this.buttonSymbol1.Text = "?";
            this.toolTip1.SetToolTip(this.buttonSymbol1, "Любой одиночный символ");
            this.buttonSymbol1.Click += new System.EventHandler(this.buttonSymbol1_Click);
            // 
            // radioButton6
            // 
            this.radioButton6.Location = new System.Drawing.Point(16, 288);
            this.radioButton6.Name = "radioButton6";
            this.radioButton6.Size = new System.Drawing.Size(208, 24);
            this.radioButton6.TabIndex = 58;
            this.radioButton6.Text = "некорректно опознанные";
            this.toolTip1.SetToolTip(this.radioButton6, "Поиск автомобилей, у которых не распознан хотя бы один символ номерного знака");
            this.radioButton6.CheckedChanged += new System.EventHandler(this.radioButton6_CheckedChanged);
            // 
            // radioButton5
            // 
            this.radioButton5.Checked = true;
            this.radioButton5.Location = new System.Drawing.Point(16, 16);
            this.radioButton5.Name = "radioButton5";
            this.radioButton5.Size = new System.Drawing.Size(104, 24);
            this.radioButton5.TabIndex = 57;
            this.radioButton5.TabStop = true;
            this.radioButton5.Text = "поиск по маске";
            this.toolTip1.SetToolTip(this.radioButton5, "Поиск автомобилей, номер которого совпадает с маской");
            this.radioButton5.CheckedChanged += new System.EventHandler(this.radioButton5_CheckedChanged);
            // 
            // radioButton4
            // 
            this.radioButton4.Location = new System.Drawing.Point(16, 320);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new System.Drawing.Size(208, 24);
            this.radioButton4.TabIndex = 56;
            this.radioButton4.Text = "неопознаные автомобили";
            this.radioButton4.CheckedChanged += new System.EventHandler(this.radioButton4_CheckedChanged);
            // 
            // checkedListBox
            // 
            this.checkedListBox.CheckOnClick = true;
            this.checkedListBox.Location = new System.Drawing.Point(16, 88);
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.Size = new System.Drawing.Size(216, 154);
            this.checkedListBox.TabIndex = 59;
            this.toolTip1.SetToolTip(this.checkedListBox, "Выберите каналы, по которым будет осуществляться поиск.");
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(238, 96);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(152, 32);
            this.label5.TabIndex = 57;
            this.label5.Text = "? - любой одиночный символ";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(238, 128);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(152, 32);
            this.label6.TabIndex = 58;
            this.label6.Text = "* - любое количество любых символов";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(16, 72);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(120, 16);
            this.label7.TabIndex = 60;
            this.label7.Text = "Поиск по каналам:";
            // 
            // RequestFilterForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(411, 642);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.checkedListBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.panelDT0);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panelDTk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RequestFilterForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Фильтр";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion : class RequestFilterForm :

        #region : function buttonOK_Click :

        /// <summary>
        /// Клик по кнопке OK.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            #region : if marks :

            // The masks are copied as typed. Whether they are acceptable is decided later by the
            // filter's Correct property.
            this._filter.CarnoMask = this.textBoxMask.Text;
            this._filter.CarnoRegionMask = this.textBoxMaskRegion.Text;

            // Built from CheckedItems, so only ticked names go in, in list order. Nothing ticked
            // gives an empty list.
            ArrayList channel = new ArrayList();
            for (int i = 0; i < this.checkedListBox.CheckedItems.Count; i++)
            { channel.Add(this.checkedListBox.CheckedItems[i]); }
            // The coded string is what the emptiness check below tests, and it is what the
            // constructor decodes on the next opening.
            this._filter.channel = ChannelParser.GetCodedString(channel);

            // radioButton1 maps to 0, radioButton2 to 1, and "any" to -1. The constructor reads 0
            // and 1 back and treats any other value as "any".
            if (this.radioButton1.Checked)
            { this._filter.direction = 0; }
            else if (this.radioButton2.Checked)
            { this._filter.direction = 1; }
            else { this._filter.direction = -1; }

            // The times are read even when the parking report has disabled the time panels.
            this._filter.time_0 = this.T0.GetTime();
            this._filter.time_k = this.Tk.GetTime();

            // Rejected before Result is set to OK, so the form stays open and the fields are
            // unchanged.
            if (this._filter.time_0 > this._filter.time_k)
            {
                // The check uses the times as read. Equal start and end times pass.
                MessageBox.Show("Время задано некорректно", App.Name,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // _result is still Cancel here, and the form stays open for another try.
                return;
            }

            if (this.radioButton1.Checked)
            { this._filter.direction = 0; }
            else if (this.radioButton2.Checked)
            { this._filter.direction = 1; }
            else { this._filter.direction = -1; }

            // Result is set to OK only after the channel and Correct checks below have passed.

            if (this.radioButton5.Checked)
            {
                // The parking report checkboxes take priority over owner, group and mark. The
                // model box alone does not turn the search into CarByOwner.
                if (this.checkBoxParking.Checked)
                { _filter.filterType = RequestFilter.FilterType.Parking; }
                else if (this.checkBoxOutOfParking.Checked)
                { _filter.filterType = RequestFilter.FilterType.RequestedCarsOutParking; }
                else if (this.checkBoxName.Checked || this.checkBoxDiv.Checked ||
                    this.checkBoxMark.Checked)
                { this._filter.filterType = RequestFilter.FilterType.CarByOwner; }
                else { this._filter.filterType = RequestFilter.FilterType.CarByMask; }
            }
            else if (this.radioButton6.Checked)
            { this._filter.filterType = RequestFilter.FilterType.Uncorrect; }
            else { this._filter.filterType = RequestFilter.FilterType.UnknCar; }

            // An empty coded string means no channel is checked in the list.
            if (String.IsNullOrEmpty(_filter.channel))
            {
                // Shown when no channel is ticked, or when the ticked channels encode to an empty
                // string.
                MessageBox.Show("Необходимо задать хотя бы один канал для поиска.", App.Name,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // As with the time check, the dialog stays open and _result stays Cancel.
                return;
            }

            // Each of the four conditions is written only when its checkbox is ticked. A null
            // value tells the constructor on the next opening to leave that checkbox off.
            if (this.checkBoxName.Checked)
            {
                // The placeholder text is never stored in the filter; "__any__" is stored in its
                // place. An unchecked box gives null, meaning no condition on the owner.
                this._filter.ownerName = this.comboBoxName.Text != emptyStr[0] ? this.comboBoxName.Text
                    : "__any__";
            }
            else { this._filter.ownerName = null; }

            if (this.checkBoxDiv.Checked)
            {
                // The placeholder becomes "__any__" and the default-policy item becomes
                // "default_policy". Any other text is stored as shown, which is the reverse of
                // what the constructor does.
                this._filter.division = this.comboBoxDiv.Text == emptyStr[1] ? "__any__" :
                    this.comboBoxDiv.Text == "[политика по умолчанию]" ? "default_policy" :
                    this.comboBoxDiv.Text;
            }
            else { this._filter.division = null; }

            if (this.checkBoxMark.Checked)
            {
                // The mark combo's text is compared with the same placeholder as the group and
                // model lists, emptyStr[1].
                this._filter.mark = this.comboBoxMark.Text != emptyStr[1] ? this.comboBoxMark.Text
                    : "__any__";
            }
            else { this._filter.mark = null; }

            if (this.checkBoxModel.Checked)
            {
                // Worked case without server rights: model box ticked with "[любая]" selected
                // gives model = "__any__", while a real model name is stored as shown.
                this._filter.model = this.comboBoxModel.Text != emptyStr[1] ? this.comboBoxModel.Text
                    : "__any__";
            }
            else { this._filter.model = null; }

            #endregion : #if marks :


            // The filter's Correct property decides whether the dialog closes. If not, the mask is
            // reset to "*" and selected so the operator can type over it.
            if (this._filter.Correct)
            {
                // This is the only place Result becomes OK, so a caller that sees OK knows all the
                // checks above passed.
                this._result = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("Необходимо указать маску поиска номеров автомобилей.",
                    "Некорректная маска", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.textBoxMask.Focus();
                // Setting Text raises textBoxMask_TextChanged. "*" is already upper case, so that
                // handler changes nothing.
                this.textBoxMask.Text = "*";
                this.textBoxMask.SelectAll();
                return;
            }
        }

        #endregion : #region : function buttonOK_Click :

        #region : function buttonCancel_Click :

        /// <summary>
        /// Клик по кнопке Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel hands the caller an empty filter, not the partly edited one.
            this._filter = new RequestFilter();

            this.Close();
        }

        #endregion : #region : function buttonCancel_Click :


        #region : function SetVisibleMaskChange :

        /// <summary>
        /// Turns the mask, direction, extra-condition and parking controls on or off together. The
        /// radio-button handlers call it so that the mask search unlocks these controls and the
        /// other two search types lock them.
        /// </summary>
        private void SetVisibleMaskChange(bool enabled)
        {
            this.label1.Enabled = enabled;

            this.textBoxMask.Enabled = enabled;
            this.textBoxMaskRegion.Enabled = enabled;

            this.groupBox1.Enabled = enabled;
            this.groupBox3.Enabled = enabled;

            this.buttonSymbol1.Enabled = enabled;
            this.buttonSymbol2.Enabled = enabled;
            this.buttonSymbol3.Enabled = enabled;

            this.checkBoxParking.Enabled = enabled;
            this.checkBoxOutOfParking.Enabled = enabled;
        }

        #endregion : #region : function SetVisibleMaskChange :

        #region : function radioButton5_CheckedChanged :

        /// <summary>
        /// Only the newly checked button acts. The CheckedChanged that fires when the button loses
        /// its check is ignored.
        /// </summary>
        private void radioButton5_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButton5.Checked)
            { SetVisibleMaskChange(true); }
        }

        #endregion : #region : function radioButton5_CheckedChanged :

        #region : function radioButton4_CheckedChanged :

        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            // The unrecognised search uses no mask, so the parking reports are cleared and all
            // mask controls are locked.
            if (this.radioButton4.Checked)
            {
                // Unchecking checkBoxParking raises its handler, which re-enables the time panels
                // that these search types use.
                this.checkBoxParking.Checked = false;
                this.checkBoxOutOfParking.Checked = false;
                SetVisibleMaskChange(false);
            }
        }

        #endregion : #region : function radioButton4_CheckedChanged :

        #region : function radioButton6_CheckedChanged :

        private void radioButton6_CheckedChanged(object sender, EventArgs e)
        {
            // Same as for unrecognised plates: the parking reports do not apply here and the mask
            // controls are locked.
            if (this.radioButton6.Checked)
            {
                this.checkBoxParking.Checked = false;
                this.checkBoxOutOfParking.Checked = false;
                SetVisibleMaskChange(false);
            }
        }

        #endregion : #region : function radioButton6_CheckedChanged :


        #region : function CheckSymbol :

        /// <summary>
        /// Проверить символ на корректность.
        /// </summary>
        /// <param name="symbol">Символ.</param>
        /// <returns>True, если символ или спец. символ.</returns>
        public static bool CheckSymbol(char symbol)
        {
            // Used by textBoxMask_KeyPress on the upper-cased key, so a lower-case letter is
            // judged as its capital.
            switch (symbol)
            {
                // Code 8 is Backspace. It is let through so deleting always works.
                case (char)8:
                    return true;

                // The two wildcards are accepted before the database check, so they never depend
                // on the allowed-symbol set.
                case '?':
                    return true;

                case '*':
                    return true;
            }

            // Any other character is accepted only if DBRequester reports it as allowed.
            if (DBRequester.CheckSymbolToAllowed(symbol))
            { return true; }

            return false;
        }

        #endregion : #region : function CheckSymbol :

        #region : function CheckFigure :

        /// <summary>
        /// Проверить символ на принадлежность к цифрам.
        /// </summary>
        /// <param name="symbol">Символ.</param>
        /// <returns>True если символ является цифрой.</returns>
        public static bool CheckFigure(char symbol)
        {
            // The range '/' to ':' (both excluded) is exactly the digits '0' to '9'. Code 8 is
            // Backspace, so it stays editable.
            if ((symbol > '/' && symbol < ':') || (symbol == (char)8) ||
                symbol == '?' || symbol == '*') { return true; }

            // Worked cases: '5' (between '/' and ':') passes, while 'A' and '-' fail and make the
            // caller insert '?' instead.
            return false;
        }

        #endregion : #region : function CheckFigure :


        #region : function textBoxMask_KeyPress :

        /// <summary>
        /// Обработка нажатия клавиши
        /// </summary>
        private void textBoxMask_KeyPress(object sender, KeyPressEventArgs e)
        {
            // At the limit of _maxLPSize (10) characters, keys other than Backspace are refused.
            // The one exception is when the whole text is selected: the text is cleared and the
            // key replaces it.
            if (this.textBoxMask.TextLength >= RequestFilterForm._maxLPSize && e.KeyChar != (char)8)
            {
                // With a partial selection or no selection, the key is swallowed. Backspace is
                // excluded above, so deleting still works at the limit.
                if (this.textBoxMask.SelectedText != this.textBoxMask.Text)
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    // The key is not marked handled, so after the clear the typed character goes
                    // into the empty box as usual, if it passes the check below.
                    this.textBoxMask.Text = "";
                }
            }

            // The caret position is taken before any change, so the '?' inserted below lands where
            // the refused key would have gone.
            int index = this.textBoxMask.SelectionStart;

            // An invalid character is not simply dropped. A '?' is put at the caret in its place,
            // so the mask keeps one position for that character.
            if (!CheckSymbol(Char.ToUpper(e.KeyChar)))
            {
                // Handled stops the refused character from reaching the box. The '?' is put in by
                // setting Text instead.
                Beeper.Beep();
                e.Handled = true;
                // A selection is not replaced here; the '?' is inserted at the start of the
                // selection. Example: text "AB", caret 1, refused key gives "A?B" with the caret
                // at 2.
                this.textBoxMask.Text = this.textBoxMask.Text.Insert(index, "?");
                // Setting Text moves the caret, so it is put right after the new '?'.
                this.textBoxMask.SelectionStart = index + 1;
                this.textBoxMask.Focus();
            }
        }

        #endregion : #region : function textBoxMask_KeyPress :

        #region : function textBoxMaskRegion_KeyPress :

        /// <summary>
        /// Обработка нажатия клавиши
        /// </summary>
        private void textBoxMaskRegion_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The literal 4 is the region length limit, the same value as _maxRegionSize. The
            // full-selection exception works as in the plate mask handler.
            if (this.textBoxMaskRegion.TextLength >= 4 && e.KeyChar != (char)8)
            {
                if (this.textBoxMaskRegion.SelectedText != this.textBoxMaskRegion.Text)
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    this.textBoxMaskRegion.Text = "";
                }
            }

            // Unlike the plate mask, a refused region key appends the '?' at the end of the text,
            // not at the caret.
            if (!CheckFigure(e.KeyChar))
            {
                // Example: region "77", caret anywhere, refused key gives "77?" with the caret at
                // the end (3).
                Beeper.Beep();
                e.Handled = true;
                this.textBoxMaskRegion.Text += "?";
                this.textBoxMaskRegion.SelectionStart = this.textBoxMaskRegion.Text.Length;
                this.textBoxMaskRegion.Focus();
            }
        }

        #endregion : #region : function textBoxMaskRegion_KeyPress :

        #region : function buttonSymbol1_Click :

        /// <summary>
        /// Событие нажатия на одну из спец. клавиш текстового поля.
        /// </summary>
        private void buttonSymbol1_Click(object sender, EventArgs e)
        {
            // One handler serves all three symbol buttons. The button's Text chooses what is
            // inserted.
            Button btn = sender as Button;

            if (btn == null) return;

            TextBox tb;

            // Clicking a button takes focus away from the text box. The box that was entered last,
            // recorded in textBoxMask_Enter, is the one the button edits.
            if (this._textBoxMaskRegionInFocus)
            {
                // At the length limit the click does nothing. Unlike typing, a full selection does
                // not clear the box.
                if (this.textBoxMaskRegion.Text.Length >= 4) return;

                tb = this.textBoxMaskRegion;
            }
            else
            {
                // The plate mask uses _maxLPSize, the same limit as textBoxMask_KeyPress.
                if (this.textBoxMask.Text.Length >= _maxLPSize) return;

                tb = this.textBoxMask;
            }

            // SelectionStart is still valid while the box lacks focus, so the insertion point is
            // where the caret was left.
            int index = tb.SelectionStart;
            String temp = tb.Text;
            String text;

            // Any text other than "?" or "*" takes the default branch, which is the "<*>" wrap.
            switch (btn.Text)
            {
                case "?":
                    text = temp.Insert(index, "?");
                    break;

                case "*":
                    text = temp.Insert(index, "*");
                    break;

                // The "<*>" button wraps the mask in '*' on both sides, for example "A12" becomes
                // "*A12*". A one-character mask "A" first becomes "*A" and then "*A*". An empty
                // mask stays empty.
                default:
                    if (temp.Length > 0 && temp[0] != '*')
                    { temp = temp.Insert(0, "*"); }
                    if (temp.Length > 1 && temp[temp.Length - 1] != '*')
                    { temp = temp.Insert(temp.Length, "*"); }
                    text = temp;
                    break;
            }

            // For the plate mask, this raises textBoxMask_TextChanged, which upper-cases the text
            // and moves the caret again.
            tb.Text = text;
            // The caret moves one place after the old caret position.
            tb.SelectionStart = index + 1;
            // Focus returns to the edited box so typing can continue there.
            tb.Focus();
        }

        #endregion : #region : function buttonSymbol1_Click :

        #region : function textBoxMask_Enter :

        /// <summary>
        /// Set by the Enter event of both mask boxes. It starts false, so the symbol buttons edit
        /// the plate mask until the region box has been entered.
        /// </summary>
        private bool _textBoxMaskRegionInFocus = false;
        private const int _maxRegionSize = 4;
        /// <summary>
        /// Maximum plate mask length, shared by textBoxMask_KeyPress and buttonSymbol1_Click.
        /// </summary>
        private const int _maxLPSize = 10;

        /// <summary>
        /// Wired to the Enter event of both textBoxMask and textBoxMaskRegion. Any sender other
        /// than the region box counts as the plate mask.
        /// </summary>
        private void textBoxMask_Enter(object sender, EventArgs e)
        {
            if (this.textBoxMaskRegion == sender)
                this._textBoxMaskRegionInFocus = true;
            else this._textBoxMaskRegionInFocus = false;
        }

        #endregion : #region : function textBoxMask_Enter :

        #region : function textBoxMask_TextChanged :

        private void textBoxMask_TextChanged(object sender, EventArgs e)
        {
            int index = this.textBoxMask.SelectionStart;
            // ToUpper uses the current culture, so letters in the UI alphabet are upper-cased as
            // well.
            String text = this.textBoxMask.Text.ToUpper();

            // Setting Text raises TextChanged again. The comparison makes the second call do
            // nothing, and the caret is put back because setting Text moves it.
            if (this.textBoxMask.Text != text)
            {
                this.textBoxMask.Text = text;
                this.textBoxMask.SelectionStart = index;
                this.textBoxMask.Focus();
            }
        }

        #endregion : #region : function textBoxMask_TextChanged :

        #region : function checkBox_CheckedChanged :

        /// <summary>
        /// Shared between the constructor and checkBox_CheckedChanged. While it is true, the
        /// handler returns at once.
        /// </summary>
        private bool _myChanged = false;

        /// <summary>
        /// Клик по чекбоксам с уточнениями запроса.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // The handler may be raised off the UI thread, so it re-enters itself through Invoke
            // before it touches any control.
            if (this.InvokeRequired)
            {
                EventHandler newE = new EventHandler(this.checkBox_CheckedChanged);
                this.Invoke(newE, new object[] { sender, e });
                return;
            }

            // This guard stops recursion when the handler changes other checkboxes, and it also
            // stops handling while the constructor restores the filter.
            if (this._myChanged) { return; }
            // Set before any control is changed, so the nested CheckedChanged raised by
            // checkBoxModel.Checked = false below returns early.
            this._myChanged = true;

            try
            {
                CheckBox cb = sender as CheckBox;
                if (cb == null)
                {
                    // The finally block would also reset the flag, so this reset only repeats it.
                    _myChanged = false;
                    return;
                }

                bool check = cb.Checked;

                // Each branch fills or clears one combo box. The list is cleared on uncheck, so
                // checking again reloads it without duplicate items.
                if ((cb == this.checkBoxName))
                {
                    if (check)
                    {
                        // The owner list is fetched on every check, so it reflects the data at
                        // that moment.
                        String[] names = CarOwnersRequester.RegOwners();

                        if (!_serverRights)
                        { this.comboBoxName.Items.Add(emptyStr[0]); }

                        if (names != null)
                        { this.comboBoxName.Items.AddRange(names); }

                        // Without server rights the placeholder "any" is selected. With server
                        // rights the last loaded item is selected.
                        if (!_serverRights)
                            this.comboBoxName.SelectedIndex = 0;
                        else
                            this.comboBoxName.SelectedIndex = this.comboBoxName.Items.Count - 1;
                        // Example with server rights: owners {"A", "B"} give items A, B and select
                        // index 1 ("B"). If nothing loads, Count - 1 = -1 leaves no selection.
                        this.comboBoxName.Enabled = true;
                    }
                    else
                    {
                        this.comboBoxName.Items.Clear();
                        this.comboBoxName.Enabled = false;
                    }
                }
                else if ((cb == this.checkBoxDiv))
                {
                    if (check)
                    {
                        if (!_serverRights)
                        { this.comboBoxDiv.Items.Add(emptyStr[1]); }

                        // Same pattern as owners. Note the placeholder is added before the groups
                        // here, which keeps it at index 0.
                        String[] details = GroupsRequestor.GetGroupsNameEx();

                        if (details != null)
                        { this.comboBoxDiv.Items.AddRange(details); }

                        if (!_serverRights)
                            this.comboBoxDiv.SelectedIndex = 0;
                        else
                            this.comboBoxDiv.SelectedIndex = this.comboBoxDiv.Items.Count - 1;
                        this.comboBoxDiv.Enabled = true;
                    }
                    else
                    {
                        this.comboBoxDiv.Items.Clear();
                        this.comboBoxDiv.Enabled = false;
                    }
                }
                else if ((cb == this.checkBoxModel))
                {
                    if (check)
                    {
                        if (!_serverRights)
                        { this.comboBoxModel.Items.Add(emptyStr[1]); }

                        // Models are requested for whatever the mark combo shows, which may be the
                        // "any" placeholder text.
                        String[] models = CarOwnersRequester.RegModels(this.comboBoxMark.Text);

                        if (models != null)
                        { this.comboBoxModel.Items.AddRange(models); }

                        if (!_serverRights)
                            this.comboBoxModel.SelectedIndex = 0;
                        else
                            this.comboBoxModel.SelectedIndex = this.comboBoxModel.Items.Count - 1;
                        this.comboBoxModel.Enabled = true;
                    }
                    else
                    {
                        this.comboBoxModel.Items.Clear();
                        this.comboBoxModel.Enabled = false;
                    }
                }
                else if ((cb == this.checkBoxMark))
                {
                    if (check)
                    {
                        if (!_serverRights)
                        { this.comboBoxMark.Items.Add(emptyStr[1]); }

                        String[] marks = CarOwnersRequester.RegMarks();

                        if (marks != null)
                        { this.comboBoxMark.Items.AddRange(marks); }

                        if (!_serverRights)
                            this.comboBoxMark.SelectedIndex = 0;
                        else
                            this.comboBoxMark.SelectedIndex = this.comboBoxMark.Items.Count - 1;
                        // Setting SelectedIndex above raises comboBoxMark_SelectedIndexChanged.
                        // The model combo is still disabled then, so no model list is loaded yet.
                        this.comboBoxMark.Enabled = true;

                        // A model can only be chosen once a mark is enabled, so unlocking the
                        // model box is tied to checking the mark box.
                        this.checkBoxModel.Enabled = true;
                    }
                    else
                    {
                        // Unchecking the model box here does not clear the model combo: _myChanged
                        // is already true, so the nested event returns early. The model combo is
                        // cleared explicitly below for that reason.
                        checkBoxModel.Checked = false;
                        // Disabling the model checkbox keeps a model from being chosen until a
                        // mark is checked again.
                        checkBoxModel.Enabled = false;

                        this.comboBoxMark.Items.Clear();
                        this.comboBoxMark.Enabled = false;

                        this.comboBoxModel.Items.Clear();
                        this.comboBoxModel.Enabled = false;
                    }
                }
            }
            finally
            {
                // Runs on every path, including exceptions from the requesters, so a failure does
                // not leave the checkboxes permanently blocked.
                _myChanged = false;
            }
        }

        #endregion : #region : function checkBox_CheckedChanged :

        #region : function comboBoxMark_SelectedIndexChanged :

        /// <summary>
        /// Also raised while the mark list is being filled. The Enabled check keeps it idle until
        /// the model filter is on.
        /// </summary>
        private void comboBoxMark_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The model list is reloaded only while the model filter is active, so every change of
            // mark picks up that mark's models.
            if (!this.comboBoxModel.Enabled) return;

            // Cleared first, so the new mark's models replace the old ones rather than adding to
            // them.
            this.comboBoxModel.Items.Clear();

            if (!_serverRights)
            { this.comboBoxModel.Items.Add(emptyStr[1]); }

            String[] models = CarOwnersRequester.RegModels(this.comboBoxMark.Text);

            if (models != null)
            { this.comboBoxModel.Items.AddRange(models); }

            // The same default selection rule as in checkBox_CheckedChanged: the placeholder
            // without server rights, otherwise the last model.
            if (!_serverRights)
                this.comboBoxModel.SelectedIndex = 0;
            else
                this.comboBoxModel.SelectedIndex = this.comboBoxModel.Items.Count - 1;
        }

        #endregion : #region : function comboBoxMark_SelectedIndexChanged :

        /// <summary>
        /// Reads only checkBoxParking, so the constructor can call it with null arguments.
        /// </summary>
        private void checkBoxParking_CheckedChanged(object sender, EventArgs e)
        {
            // The parking report ignores the time range, so the time panels are disabled. It
            // excludes the other report.
            if (this.checkBoxParking.Checked)
            {
                this.panelDT0.Enabled = false;
                this.panelDTk.Enabled = false;
                // Unchecking the other report raises its handler, which turns the direction group
                // and the channel list back on.
                checkBoxOutOfParking.Checked = false;
            }
            else
            {
                this.panelDT0.Enabled = true;
                this.panelDTk.Enabled = true;
            }
        }


        /// <summary>
        /// Together with checkBoxParking_CheckedChanged this makes the two reports mutually
        /// exclusive. Checking either one unchecks the other.
        /// </summary>
        private void checkBoxOutOfParking_CheckedChanged(object sender, EventArgs e)
        {
            // This report forces mask search and turns off direction and channel selection.
            // Unchecking it enables those again.
            if (this.checkBoxOutOfParking.Checked)
            {
                // Unchecking the parking report raises its handler, which re-enables the time
                // panels.
                this.checkBoxParking.Checked = false;
                this.groupBox1.Enabled = false;
                this.radioButton5.Checked = true;
                // With the channel list disabled, the channels ticked before are kept and still go
                // into the filter in buttonOK_Click.
                this.checkedListBox.Enabled = false;
            }
            else
            {
                this.groupBox1.Enabled = true;
                this.checkedListBox.Enabled = true;
            }
        }
    }
}
