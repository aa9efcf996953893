/*
 * Read-only cell editor for a file path in an extended list view. The text box shows the current
 * path. The "..." button opens a file dialog, and the file picked there replaces the path. The "x"
 * button, Backspace or Delete clear the path. Tab and the navigation keys become ToSide calls, and
 * Escape first puts back the path given to the constructor. The owner reads the result through
 * FileName.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ListViewEx;
using Alrelin.BL.BaseControls.SelectFilesDialogs;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
    public class FileBrowseEditorControl : ListViewExControl
    {
        public enum FileType { Image,Wav};
      
        private System.Windows.Forms.Button buttonBrowse;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.TextBox textBox;
        /// <summary>
        /// Built once in the constructor from the file type and starting path, then reused on every
        /// browse click.
        /// </summary>
        MyOpenFileDialogForm _fileDialog;
        private Button buttonDel;
        /// <summary>
        /// Starting path, put back on Escape.
        /// </summary>
        private string _oldFile;
        
        public FileBrowseEditorControl(FileType ft, string oldFile)
        {
            
            InitializeComponent();
            _oldFile = oldFile;
            textBox.Text=oldFile;
            _fileDialog = new MyOpenFileDialogForm(ft, oldFile);
            
            
        }

       

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking works from the last-added control back. So buttonBrowse takes the far-right 20
        /// px, buttonDel the 20 px left of it, and the text box fills the rest: 176 - 20 - 20 =
        /// 136.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = System.Drawing.Color.Azure;
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.Size = new System.Drawing.Size(136, 20);
            this.textBox.TabIndex = 0;
            this.textBox.Text = "";
            this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.buttonBrowse.Location = new System.Drawing.Point(156, 0);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(20, 20);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonDel
            // 
            this.buttonDel.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonDel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.buttonDel.Location = new System.Drawing.Point(136, 0);
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.Size = new System.Drawing.Size(20, 20);
            this.buttonDel.TabIndex = 2;
            this.buttonDel.Text = "x";
            this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
            // 
            // FileBrowseEditorControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.buttonBrowse);
            this.Name = "FileBrowseEditorControl";
            this.Size = new System.Drawing.Size(176, 20);
            this.ResumeLayout(false);

        }

        private void buttonBrowse_Click(object sender, System.EventArgs e)
        {
             // A cancelled dialog leaves the shown path as it was.
             if (DialogResult.OK == _fileDialog.ShowDialog())
             {
                textBox.Text = _fileDialog.FileName;
             }
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Shift is the flag 65536 in Keys, so plain Tab arrives as 9 and Shift+Tab as 9 +
            // 65536 = 65545.
            switch(Convert.ToInt32(keyData))
            { 
                case 9: // Tab
                    if (textBox.Focused)
                        buttonBrowse.Focus();
                    else
                        ToSide(Direction.DownRight);
                    return true;
                case 9+(int)Keys.Shift: // Shift+Tab
                    if (buttonBrowse.Focused)
                        textBox.Focus();
                    else
                        ToSide(Direction.LeftUp);
                    return true;
                default:
                    return false;
            }

        }

        private void textBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // KeyData carries modifiers, so Shift+Enter or Ctrl+Left match no case here.
            switch (e.KeyData)
            {
                case Keys.Return://Enter
                    ToSide(Direction.Down);
                    break;
                case Keys.Escape:
                    textBox.Text=_oldFile;
                    ToSide(Direction.Exact);
                    break;
                case Keys.Up:
                    // Arrow keys leave the cell only when the caret already sits at that end of
                    // the text.
                    if (textBox.SelectionStart == 0)
                        ToSide(Direction.Up);
                    break;
                case Keys.Down:
                    if (textBox.SelectionStart == textBox.TextLength)
                        ToSide(Direction.Down);
                    break;
                case Keys.Left:
                    if (textBox.SelectionStart == 0)
                        ToSide(Direction.LeftUp);
                    break;
                case Keys.Right:
                    if (textBox.SelectionStart == textBox.TextLength)
                        ToSide(Direction.DownRight);
                    break;

                case Keys.Back:
                case Keys.Delete:
                    // Clears the whole path rather than one character; FileName then returns an
                    // empty string.
                    textBox.Text=null;
                
                break;

            }
        
        }

        private void buttonDel_Click(object sender, EventArgs e)
        {
            textBox.Text = null;
        }
        public string FileName
        {
            get { return textBox.Text; }
        }
    }
}
