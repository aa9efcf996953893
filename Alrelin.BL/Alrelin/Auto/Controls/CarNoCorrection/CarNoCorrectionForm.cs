/*
 * Edits a recognized car number, held as a main part and a region part joined by '|', together
 * with a direction of travel, in a fixed dialog. Assigning CarNo fills both text boxes while a
 * flag holds back validation, and then CheckCarNo runs once. Each later edit runs CheckCarNo
 * again: it asks CarOwnersRequester whether the number exists and, if not, loads similar numbers
 * into a reusable FormCarNoList popup behind the ">>" button. Picking from that popup writes back
 * through CarNo. OK, or Enter in either box, runs buttonOK_Click, which validates the number and
 * then lets the optional FormMayClose callback decide whether the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Alrelin.AppFramework;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BaseControls;
using Alrelin.BL;
using Alrelin.BL.BD.Channels;


namespace Alrelin.Auto.Controls.CarNoCorrection
{
  public class CarNoCorrectionForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button buttonList;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.TextBox textBoxCarNoRegion;
    private System.Windows.Forms.TextBox textBoxCarNo;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Created once per dialog and only hidden between uses: CheckCarNo refills it and
    /// buttonList_Click shows it.
    /// </summary>
    private FormCarNoList _formCarNoList;

    public CarNoCorrectionForm(string carNo, int direction)
      : this(carNo, direction, null, null)
    {
    }
    

    public CarNoCorrectionForm(string carNo, int direction, ListViewItem item, FormMayClose Callback)
    {
      InitializeComponent();
      _formCarNoList = new FormCarNoList();
      _formCarNoList.CarNoChanged += new FormCarNoList.CarNoChangedHandler(_formCarNoList_CarNoChanged);
      // CheckCarNo, which this setter runs, reads only the text boxes, so the field assignments
      // that follow do not affect it.
      CarNo = carNo;
      _oldCarNo = carNo;
      _Callback = Callback;
      _editingItem = item;
      _oldDirection = direction;
      CarDirection = direction;
    }

    /// <summary>
    /// Index 0 maps to -1, index 1 to 1, and anything else, including no selection, to 0. The
    /// setter sends -1 and 1 to indices 0 and 1 and every other value to index 2, so setting 5
    /// reads back as 0.
    /// </summary>
    public int CarDirection
    {
      get 
      { 
        switch (comboBoxDirection.SelectedIndex)
        {
          case 0: return -1;
          case 1: return 1;
          default: return 0;
        }
      }
      set
      { 
        int i = 0;
        switch (value)
        {
          case -1: i = 0; break;
          case 1: i = 1; break;
          default: i = 2; break;
        }
        comboBoxDirection.SelectedIndex = i;
      }
    }

    #region " Windows Form Designer generated code "

    private void InitializeComponent()
    {
      this.panel1 = new System.Windows.Forms.Panel();
      this.buttonList = new System.Windows.Forms.Button();
      this.panel2 = new System.Windows.Forms.Panel();
      this.textBoxCarNoRegion = new System.Windows.Forms.TextBox();
      this.textBoxCarNo = new System.Windows.Forms.TextBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.comboBoxDirection = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.buttonList);
      this.panel1.Controls.Add(this.panel2);
      this.panel1.Controls.Add(this.textBoxCarNoRegion);
      this.panel1.Controls.Add(this.textBoxCarNo);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(234, 44);
      this.panel1.TabIndex = 1;
      // 
      // buttonList
      // 
      this.buttonList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonList.Location = new System.Drawing.Point(130, 0);
      this.buttonList.Name = "buttonList";
      this.buttonList.Size = new System.Drawing.Size(32, 44);
      this.buttonList.TabIndex = 3;
      this.buttonList.Text = ">>";
      this.buttonList.Visible = false;
      this.buttonList.Click += new System.EventHandler(this.buttonList_Click);
      // 
      // panel2
      // 
      this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
      this.panel2.Location = new System.Drawing.Point(162, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(8, 44);
      this.panel2.TabIndex = 2;
      // 
      // textBoxCarNoRegion
      // 
      this.textBoxCarNoRegion.Dock = System.Windows.Forms.DockStyle.Right;
      this.textBoxCarNoRegion.Font = new System.Drawing.Font("Microsoft Sans Serif", 24f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.textBoxCarNoRegion.Location = new System.Drawing.Point(170, 0);
      this.textBoxCarNoRegion.MaxLength = 3;
      this.textBoxCarNoRegion.Name = "textBoxCarNoRegion";
      this.textBoxCarNoRegion.Size = new System.Drawing.Size(64, 44);
      this.textBoxCarNoRegion.TabIndex = 4;
      this.textBoxCarNoRegion.Text = "**";
      this.textBoxCarNoRegion.KeyPress += new KeyPressEventHandler(this.textBoxCarNoRegion_KeyPress);
      this.textBoxCarNoRegion.TextChanged += new EventHandler(this.textBoxCarNoRegion_TextChanged);
      // 
      // textBoxCarNo
      // 
      this.textBoxCarNo.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxCarNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 24f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.textBoxCarNo.Location = new System.Drawing.Point(0, 0);
      this.textBoxCarNo.MaxLength = 8;
      this.textBoxCarNo.Name = "textBoxCarNo";
      this.textBoxCarNo.Size = new System.Drawing.Size(234, 44);
      this.textBoxCarNo.TabIndex = 2;
      this.textBoxCarNo.Text = "******";
      this.textBoxCarNo.KeyPress += new KeyPressEventHandler(this.textBoxCarNo_KeyPress);
      this.textBoxCarNo.TextChanged += new EventHandler(this.textBoxCarNo_TextChanged);
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.Location = new System.Drawing.Point(74, 154);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.TabIndex = 2;
      this.buttonOK.Text = "ОК";
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(154, 154);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.TabIndex = 3;
      this.buttonCancel.Text = "Отмена";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(4, 73);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(136, 16);
      this.label1.TabIndex = 4;
      this.label1.Text = "Направление движения";
      // 
      // comboBoxDirection
      // 
      this.comboBoxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxDirection.Items.AddRange(new object[] {
            "Вверх",
            "Вниз",
            "Не определено"});
      this.comboBoxDirection.Location = new System.Drawing.Point(8, 97);
      this.comboBoxDirection.Name = "comboBoxDirection";
      this.comboBoxDirection.Size = new System.Drawing.Size(121, 21);
      this.comboBoxDirection.TabIndex = 5;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(143, 71);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(80, 64);
      this.label2.TabIndex = 6;
      this.label2.Text = "(корректность важна при построении отчетов по парковке)";
      // 
      // CarNoCorrectionForm
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(234, 183);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.comboBoxDirection);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.panel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CarNoCorrectionForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Редактирование номера";
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void textBoxCarNo_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      // Enter submits only when the main part has at least 5 characters and is not the "неопознан"
      // text, and the region has at least 2 characters. A short region moves focus there instead.
      // The Enter key itself is not marked handled.
      if (e.KeyChar == '\r')
      {
        if (textBoxCarNo.Text == "неопознан" || textBoxCarNo.TextLength < 5)
        {
          BL.WinApi.Beeper.Beep();
        }
        else if (textBoxCarNoRegion.TextLength < 2)
        {
          textBoxCarNoRegion.Focus();
          textBoxCarNoRegion.SelectAll();
          BL.WinApi.Beeper.Beep();
        }
        else
        {
          buttonOK_Click(null, null);
        }

      }
      else if (!TextBoxCarChecker.CheckSymbol(System.Char.ToUpper(e.KeyChar)))
      {
        // Other keys are checked in upper case by TextBoxCarChecker.CheckSymbol, and a rejected
        // key beeps and is swallowed.
        BL.WinApi.Beeper.Beep();
        e.Handled = true;
      }
    }

    private void textBoxCarNo_TextChanged(object sender, EventArgs e)
    {
      // The caret is saved because assigning Text moves it back to the start.
      int pos = textBoxCarNo.SelectionStart;
      // The text is lowercased and passed through DataBaseStrToStr. When the result differs, the
      // box is rewritten, which raises TextChanged again, and CheckCarNo runs only on a pass whose
      // text already equals its converted form.
      string s = DBRequester.DataBaseStrToStr(textBoxCarNo.Text.ToLower());
      if (textBoxCarNo.Text != s)
      {
        textBoxCarNo.Text = s;
        if (pos != -1) textBoxCarNo.SelectionStart = pos;
        textBoxCarNo.Focus();
      }
      else
      {
        CheckCarNo();
      }
    }

    private void textBoxCarNoRegion_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      // Enter mirrors the main box, except that a bad main part sends focus and a full selection
      // back to it, while a region under 2 characters only beeps.
      if (e.KeyChar == '\r')
      {
        if (textBoxCarNo.Text == "неопознан" || textBoxCarNo.TextLength < 5)
        {
          textBoxCarNo.Focus();
          textBoxCarNo.SelectAll();
          BL.WinApi.Beeper.Beep();
          return;
        }
        else if (textBoxCarNoRegion.TextLength < 2)
        {
          BL.WinApi.Beeper.Beep();
        }
        else
        {
          buttonOK_Click(null, null);
        }
      }
      else if (!System.Char.IsDigit(e.KeyChar) && e.KeyChar != 8)
      {
        // A non-digit other than backspace is dropped, except when the whole non-empty region is
        // selected: then the region is cleared and the key is let through.
        if (textBoxCarNoRegion.SelectedText == textBoxCarNoRegion.Text && textBoxCarNoRegion.Text != "")
        {
          textBoxCarNoRegion.Text = "";
        }
        else
        {
          e.Handled = true;
        }
      }
    }

    private void textBoxCarNoRegion_TextChanged(object sender, EventArgs e)
    {
      CheckCarNo();
    }

    private void buttonList_Click(object sender, EventArgs e)
    {
      // panel1 sits at the client origin, so the button's Location serves as client coordinates.
      // The popup is centred horizontally on the button's left edge, placed just below the button,
      // and then converted to screen coordinates.
      _formCarNoList.Location = this.PointToScreen(new Point(buttonList.Location.X - _formCarNoList.Width /2, buttonList.Location.Y + buttonList.Height));
      _formCarNoList.Show();
    }

    void _formCarNoList_CarNoChanged(string carNo)
    {
      CarNo = carNo;
    }

    /// <summary>
    /// Joins the parts as main|region and drops the separator when the region is empty, so "a123bc"
    /// and "77" give "a123bc|77". The setter splits at the first '|'. A value with no '|' clears
    /// the region, and null clears both boxes without running CheckCarNo.
    /// </summary>
    public string CarNo
    {
      get
      {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(textBoxCarNo.Text);
        if (textBoxCarNoRegion.Text != "")
        {
          sb.Append('|');
          sb.Append(textBoxCarNoRegion.Text);
        }
        return sb.ToString();
      }
      set
      {
        // The flag makes CheckCarNo ignore the TextChanged events raised by the assignments below,
        // so the database is queried once, after both parts are in place.
        _onCarNoSet = true;
        if (value == null)
        {
          textBoxCarNo.Text = null;
          textBoxCarNoRegion.Text = null;
          _onCarNoSet = false;
          return;
        }

        int p = value.IndexOf('|');
        if (p != -1)
        {
          textBoxCarNo.Text = value.Substring(0, p);
          textBoxCarNoRegion.Text = value.Substring(p + 1);
        }
        else
        {
          textBoxCarNo.Text = value;
          textBoxCarNoRegion.Text = null;
        }
        _onCarNoSet = false;
        CheckCarNo();
      }
    }

    /// <summary>
    /// A correct number that exists in the database hides "&gt;&gt;". Otherwise, unless the main
    /// part is the "неопознан" text and the number is not correct, similar numbers are fetched into
    /// the popup, and "&gt;&gt;" is shown only if any were found.
    /// </summary>
    private void CheckCarNo()
    {
      if (_onCarNoSet) return;
      bool IsCarUnrecognized = textBoxCarNo.Text == "неопознан";
      bool IsCorrect = CarDescription.IsNumberCorrect(CarNo);
      bool t;
      if (IsCorrect)
      {
        t = CarOwnersRequester.IsCarNoExists(CarNo);
      }
      else
      {
        t = false;
      }

      _formCarNoList.Clear();
      if (t)
      {
        buttonList.Visible = false;
      }
      else if (IsCorrect || !IsCarUnrecognized)
      {
        string[] similarNumbers = CarOwnersRequester.GetSimilarNumbers(CarNo, true);
        _formCarNoList.SetCarNo(similarNumbers);
        buttonList.Visible = !_formCarNoList.IsEmpty;
      }
      else
      {
        buttonList.Visible = false;
      }
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
      string carNo = CarNo;
      bool carDirectionChanged = _oldDirection != CarDirection;
      if (!CarDescription.IsNumberCorrect(carNo))
      {
        bool oldValue = CarDescription.IsNumberCorrect(_oldCarNo);
        // This reduces to oldValue || !carDirectionChanged. An incorrect number is rejected unless
        // the previous number was incorrect too and the direction changed, so a direction change
        // alone can be saved for such a record.
        if (oldValue || (!oldValue && !carDirectionChanged))
        {
          MessageBox.Show(this, "Номер не корректен", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
          return;
        }
      }

      {
        // The same exception applies to numbers that fail DBRequester.CheckStringToAllowedSymbols.
        bool oldValue = DBRequester.CheckStringToAllowedSymbols(_oldCarNo);
        if (!DBRequester.CheckStringToAllowedSymbols(carNo))
        {
          if (oldValue || (!oldValue && !carDirectionChanged))
          {
            MessageBox.Show(this, "Номер содержит неразрешенные символы", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
          }
        }
      }

      // The callback receives the number, the list item given to the constructor and this form,
      // and returning false keeps the dialog open. Setting DialogResult closes a modal form.
      if (_Callback != null)
      {
        if (_Callback(carNo, _editingItem, this))
        {
          DialogResult = DialogResult.OK;
        }
      }
      else
      {
        DialogResult = DialogResult.OK;
      }
    }




    readonly FormMayClose _Callback;
    readonly string _oldCarNo;
    readonly int _oldDirection;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox comboBoxDirection;
    readonly System.Windows.Forms.ListViewItem _editingItem;
    /// <summary>
    /// True only while the CarNo setter is writing the text boxes.
    /// </summary>
    bool _onCarNoSet;

    public delegate bool FormMayClose(string newCarNo, System.Windows.Forms.ListViewItem item, System.Windows.Forms.Form sender);
  }
}
