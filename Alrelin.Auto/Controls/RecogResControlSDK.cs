/*
 * A WinForms user control for one channel: two text boxes hold a car number and its region, a
 * drop-down picks a direction, and a label shows the channel name. A TextBoxCarChecker wraps both
 * text boxes. Its CarNoAccepted event and the OK button both route through OnAccept to raise
 * Accept, after which callers read CarNo and Direction. Setting inFocus or FocusVisible repaints
 * the outer background and the label. Tab handling is overridden so that keyboard focus moves only
 * between the two text boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.Common.Video;
using Alrelin.BL.BaseControls;
using Alrelin.Common.Core;
using System.Data.OleDb;
using Alrelin.BL;
using System.Xml.XPath;


namespace Alrelin.Auto.Controls
{
    public class RecogResControlSDK : RecogResControlBase
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only through ID.
        /// </summary>
        private readonly int _id;
        private string _channelName;
        private bool _inFocus;
        /// <summary>
        /// Built over both text boxes; CarNo returns its value and its CarNoAccepted event feeds
        /// Accept.
        /// </summary>
        private TextBoxCarChecker _textChecker;
        private TextBox textBoxCarNo;
        private TextBox textBoxCarNoRegion;
        private ComboBox comboBoxDir;
        private Button buttonOK;
        private Panel panel1;
        private Label labelName;

        public RecogResControlSDK(int id)
            : base()
        {
            InitializeComponent();
            _id = id;

            // Must come after InitializeComponent, because the text box fields are null until the
            // designer code creates them.
            _textChecker = new TextBoxCarChecker(textBoxCarNo, textBoxCarNoRegion);
            _textChecker.CarNoAccepted += new EventHandler(_textChecker_CarNoAccepted);

            this.Dock = DockStyle.Fill;
            // Index 2 is the third designer item; Direction returns the raw index, so reordering
            // the items changes what callers receive.
            comboBoxDir.SelectedIndex = 2;
        }
        /// <summary>
        /// Defaults to true, so a focused control highlights its label until FocusVisible is
        /// cleared.
        /// </summary>
        bool _focusVisible = true;
        readonly Color _focusBackColor = Color.FromArgb(105, 203, 105);

        public override void AddCarInfo(RecogResultBase result)
        {

        }


        public override void Stop()
        {

        }

        /// <summary>
        /// The getter returns the stored field, not the label text, so it is null until set even
        /// though the label shows its designer text.
        /// </summary>
        public override string ChannelName
        {
            get
            {
                return _channelName;
            }
            set
            {
                _channelName = value;
                labelName.Text = _channelName;
            }
        }


        public int ID
        {
            get { return _id;}
        }

        

        /// <summary>
        /// The panel keeps the control colour in both states, so only the margin around it shows
        /// the state colour. The panel sits at (2,2), 348x30 inside 352x32, leaving 2 px left, top
        /// and right and none below.
        /// </summary>
        void SetFocusColor(bool on)
        {
            if (on)
            {
                this.BackColor = _focusBackColor;
                this.panel1.BackColor = SystemColors.Control;
            }
            else 
            {
                this.BackColor = Color.Gray;
                this.panel1.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// When focused, the label takes the same green as the outer margin; otherwise it matches
        /// the panel's control colour.
        /// </summary>
        void SetLabelColor(bool focus)
        {
            if (focus)
            {
                this.labelName.BackColor = _focusBackColor;
            }
            else
            {
                this.labelName.BackColor = SystemColors.Control;
            }
        }

         /// <summary>
         /// The setter repaints even when the value is unchanged, so assigning it again reapplies
         /// the colours.
         /// </summary>
         public override bool inFocus
        {
            get
            {
                return _inFocus;
            }
            set
            {
                _inFocus = value;
                Repaint();

            }
        }

         /// <summary>
         /// The label is highlighted only when focused and FocusVisible is set; the background
         /// follows focus alone.
         /// </summary>
         void Repaint()
         {
             SetFocusColor(_inFocus);
             if (_inFocus == true && _focusVisible == true)
                 SetLabelColor(true);
             else
                 SetLabelColor(false);
             
         }

         public override bool FocusVisible
         {
             get
             {
                 return _focusVisible;
             }
             set
             {
                 _focusVisible = value;
                 Repaint();
             }
         }

        #region Windows Form Designer generated code

        /// <summary>
        /// The panel is anchored on all four sides, so as Dock Fill resizes the control it keeps
        /// its 2 px left, top and right margins. The label is anchored top, left and right and
        /// stretches with it.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxCarNo = new System.Windows.Forms.TextBox();
            this.textBoxCarNoRegion = new System.Windows.Forms.TextBox();
            this.comboBoxDir = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelName = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxCarNo
            // 
            this.textBoxCarNo.Location = new System.Drawing.Point(8, 3);
            this.textBoxCarNo.Name = "textBoxCarNo";
            this.textBoxCarNo.Size = new System.Drawing.Size(64, 20);
            this.textBoxCarNo.TabIndex = 0;
            this.textBoxCarNo.Text = "aa777a";
            // 
            // textBoxCarNoRegion
            // 
            this.textBoxCarNoRegion.Location = new System.Drawing.Point(80, 3);
            this.textBoxCarNoRegion.Name = "textBoxCarNoRegion";
            this.textBoxCarNoRegion.Size = new System.Drawing.Size(32, 20);
            this.textBoxCarNoRegion.TabIndex = 1;
            this.textBoxCarNoRegion.Text = "199";
            // 
            // comboBoxDir
            // 
            this.comboBoxDir.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDir.Items.AddRange(new object[] {
            "Вверх",
            "Не известно",
            "Вниз"});
            this.comboBoxDir.Location = new System.Drawing.Point(120, 3);
            this.comboBoxDir.Name = "comboBoxDir";
            this.comboBoxDir.Size = new System.Drawing.Size(72, 21);
            this.comboBoxDir.TabIndex = 2;
            this.comboBoxDir.TabStop = false;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(197, 2);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 3;
            this.buttonOK.TabStop = false;
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.Controls.Add(this.labelName);
            this.panel1.Controls.Add(this.buttonOK);
            this.panel1.Controls.Add(this.comboBoxDir);
            this.panel1.Controls.Add(this.textBoxCarNoRegion);
            this.panel1.Controls.Add(this.textBoxCarNo);
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(348, 30);
            this.panel1.TabIndex = 4;
            // 
            // labelName
            // 
            this.labelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelName.Location = new System.Drawing.Point(280, 5);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(64, 16);
            this.labelName.TabIndex = 4;
            this.labelName.Text = "Название";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // RecogResControlSDK
            // 
            this.Controls.Add(this.panel1);
            this.Name = "RecogResControlSDK";
            this.Size = new System.Drawing.Size(352, 32);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void buttonOK_Click(object sender, EventArgs e)
        {
            OnAccept();
        }

        private void OnAccept()
        {
            // Both the OK button and a confirmed entry in the checker end here; with no
            // subscribers nothing is raised.
            if (Accept != null)
            {
                Accept(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The checker's acceptance is forwarded to OnAccept, so subscribers to Accept see this
        /// control as the sender, not the checker.
        /// </summary>
        private void _textChecker_CarNoAccepted(object sender, EventArgs e)
        {
            OnAccept();
        }

        public event EventHandler Accept;

        protected override bool ProcessDialogKey(Keys keyData)
        {
            int intKey = Convert.ToInt32(keyData);

            // 9 is Keys.Tab and 65545 is Tab plus the Shift modifier (65536), so Tab and Shift+Tab
            // both toggle between the two text boxes. Returning true consumes the key, so focus
            // never reaches the combo box or button; other Tab combinations go to the base
            // handler.
            if (intKey == 9 || intKey == 65545)
            {
                // If neither text box has focus, for example after a click on the combo box, Tab
                // moves to textBoxCarNo.
                if (this.textBoxCarNo.Focused)
                {
                    this.textBoxCarNoRegion.Focus();
                    this.textBoxCarNoRegion.SelectAll();
                }
                else
                {
                    this.textBoxCarNo.Focus();
                    this.textBoxCarNo.SelectAll();
                }

                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }

        /// <summary>
        /// Read from the checker, not straight from the text box.
        /// </summary>
        public string CarNo
        { 
            get
            {
                return _textChecker.CarNo;
            }
        }

        /// <summary>
        /// Gives the designer item index: 0 for "Вверх", 1 for "Не известно" and 2 for "Вниз",
        /// which the constructor selects as the default.
        /// </summary>
        public int Direction
        {
            get
            {
                return this.comboBoxDir.SelectedIndex;
            }
        }
    }
}
