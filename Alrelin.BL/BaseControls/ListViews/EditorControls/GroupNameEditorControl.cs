/*
 * Inline text editor for a group name in an extended list view. It starts with the given value and
 * lets the user type up to 40 characters, and the owner reads the text through ValueString. Enter,
 * Escape and arrow keys at either end of the text hand control back through ToSide. Escape first
 * restores the starting value.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ListViewEx;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
    public class GroupNameEditorControl : ListViewExControl
    {
        protected System.Windows.Forms.TextBox textBoxName;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Starting value, put back on Escape.
        /// </summary>
        string _oldValue;

        public string ValueString
        {
            get { return textBoxName.Text; }
        }

        public GroupNameEditorControl(string value)
        {
            InitializeComponent();
            BackColor = Alrelin.AppFramework.BaseControls.DefaultColor.Value;
            _oldValue = value;
            textBoxName.Text = value;
            // MaxLength limits only what the user types, so a longer starting value set just above
            // stays in full.
            textBoxName.MaxLength = 40;
            
            
               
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

        private void InitializeComponent()
        {
            textBoxName = new System.Windows.Forms.TextBox();
            SuspendLayout();
            // 
            // textBoxName
            // 
            textBoxName.BackColor = System.Drawing.Color.Azure;
            textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            textBoxName.ForeColor = System.Drawing.SystemColors.WindowText;
            textBoxName.Location = new System.Drawing.Point(0, 0);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new System.Drawing.Size(184, 20);
            textBoxName.TabIndex = 0;
            textBoxName.Text = "";
            textBoxName.KeyDown += new System.Windows.Forms.KeyEventHandler(textBoxName_KeyDown);
            // 
            // GroupNameEditorControl
            // 
            Controls.Add(textBoxName);
            Name = "GroupNameEditorControl";
            Size = new System.Drawing.Size(184, 16);
            ResumeLayout(false);

        }

        private void textBoxName_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyCode drops modifiers, so Shift+Enter or Ctrl+Up act the same as the bare key.
            switch (e.KeyCode)
            {
                case Keys.Return://Enter
                    ToSide(Direction.Down);
                    break;
                case Keys.Escape:
                    textBoxName.Text=_oldValue;
                    ToSide(Direction.Exact);
                    break;
                case Keys.Up:
                    // Up and Left leave only with the caret at position 0; Down and Right only
                    // when it is at TextLength.
                    if (textBoxName.SelectionStart == 0)
                        ToSide(Direction.Up);
                    break;
                case Keys.Down:
                    if (textBoxName.SelectionStart == textBoxName.TextLength)
                        ToSide(Direction.Down);
                    break;
                case Keys.Left:
                    if (textBoxName.SelectionStart == 0)
                        ToSide(Direction.LeftUp);
                    break;
                case Keys.Right:
                    if (textBoxName.SelectionStart == textBoxName.TextLength)
                        ToSide(Direction.DownRight);
                    break;            
            }
        }
    }
}
