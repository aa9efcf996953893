/*
 * Borderless, topmost popup listing candidate car numbers. SetCarNo fills it and sizes it to the
 * items. Choosing an item raises CarNoChanged with that string and closes the popup. Closing and
 * losing focus only hide it, so one instance is reused. _onClear keeps the popup's own clearing of
 * the list from counting as a choice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls
{
  public class FormCarNoList : Form
  {
    public FormCarNoList()
      : base()
    {
      InitializeComponent();
      _onClear = false;
    }

    public void SetCarNo(string[] similarNumbers)
    {
      _onClear = true;
      listBox.Items.Clear();
      _onClear = false;

      if (similarNumbers != null && similarNumbers.Length != 0) listBox.Items.AddRange(similarNumbers);
      // Height is 29 pixels per item plus 30, so three numbers give 117.
      Height = listBox.Items.Count * listBox.ItemHeight + 30;
    }

    public int CountNumber
    {
      get { return listBox.Items.Count; }
    }

    public bool IsEmpty
    {
      get { return listBox.Items.Count == 0; }
    }

    #region " Windows Form Designer generated code "

    private void InitializeComponent()
    {
      this.panel1 = new System.Windows.Forms.Panel();
      this.listBox = new System.Windows.Forms.ListBox();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Anchor = (((((System.Windows.Forms.AnchorStyles.Top
                  | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.Controls.Add(this.listBox);
      this.panel1.Location = new System.Drawing.Point(8, 8);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(164, 116);
      this.panel1.TabIndex = 1;
      // 
      // listBox
      // 
      this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.listBox.ItemHeight = 29;
      this.listBox.Location = new System.Drawing.Point(0, 0);
      this.listBox.Name = "listBox";
      this.listBox.Size = new System.Drawing.Size(164, 91);
      this.listBox.TabIndex = 2;
      this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
      // 
      // panel2
      // 
      this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel2.Controls.Add(this.panel1);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(184, 136);
      this.panel2.TabIndex = 2;
      // 
      // FormCarNoList
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(184, 136);
      this.Controls.Add(this.panel2);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormCarNoList";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "FormCarNoList";
      this.TopMost = true;
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_onClear) return;
      if (CarNoChanged != null) CarNoChanged((string)listBox.SelectedItem);
      Close();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      if (e.Cancel) return;
      e.Cancel = true;
      Hide();
    }

    protected override void OnDeactivate(EventArgs e)
    {
      base.OnDeactivate(e);
      Close();
    }

    protected override void OnActivated(EventArgs e)
    {
      // Clearing the selection on each activation lets the same number be picked again, and the
      // flag stops that clearing from raising CarNoChanged.
      _onClear = true;
      listBox.ClearSelected();
      _onClear = false;
      base.OnActivated(e);
    }

    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.ListBox listBox;
    private System.Windows.Forms.Panel panel2;

    public delegate void CarNoChangedHandler(string carNo);

    public event CarNoChangedHandler CarNoChanged;

    public void Clear()
    {
      listBox.Items.Clear();
    }

    private bool _onClear;

  }
}
