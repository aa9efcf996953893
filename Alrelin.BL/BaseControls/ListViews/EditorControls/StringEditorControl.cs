/*
 * A single-line text editor for a list-view cell, filling the control with a text box. The
 * constructor shows the given value and keeps it as the original. Arrow, Enter and Escape keys are
 * turned into a Direction for the inherited ToSide. Escape first puts the original text back.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework.BaseControls;
using ListViewEx;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
    public class StringEditorControl : ListViewExControl
    {
        protected System.Windows.Forms.TextBox textBoxName;

        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.Container components = null;        

        #region EditProperty 

        private int _maxLenght;
        public int MaxLenght
        {
            get { return _maxLenght; }
            // Negative values are ignored, so the previous limit stays; accepted values are copied
            // to both the field and the text box.
            set { if (value >= 0) { _maxLenght = value; textBoxName.MaxLength = value; } }
        }

        /// <summary>
        /// Set only in the constructor and read by Escape to undo edits made in the text box.
        /// </summary>
        private string _oldValue;
        public string ValueString { get { return textBoxName.Text; } }

        #endregion

        #region ЖЦ конструктора

        public StringEditorControl(string value)
        {
            // Требуется для поддержки конструктора форм Windows
            InitializeComponent();
            this.BackColor = DefaultColor.Value;
            _oldValue = value;
            textBoxName.Text = value;

        }
        #endregion

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// TextBoxName
			// 
			this.textBoxName.BackColor = System.Drawing.Color.Azure;
			this.textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.textBoxName.Location = new System.Drawing.Point(0, 0);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(184, 20);
			this.textBoxName.TabIndex = 0;
			this.textBoxName.Text = "";
			this.textBoxName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StringEditorControl_KeyDown);
			this.Controls.Add(this.textBoxName);
			this.Name = "StringEditorControl";
			this.Size = new System.Drawing.Size(184, 16);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StringEditorControl_KeyDown);
			this.ResumeLayout(false);

        }
        #endregion            
       
        #region Обработка событий контрола

        /// <summary>
        /// Wired to both the text box and the control itself, so key presses reach it whichever one
        /// has focus.
        /// </summary>
        private void StringEditorControl_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier keys, so for example Shift+Up matches no case and does
            // nothing here.
            switch(e.KeyData)
            {
                case Keys.Up: ToSide(Direction.Up); break;

                case Keys.Down: ToSide(Direction.Down); break;

                case Keys.Left:
                    // Leaves the cell only when the caret is already at the start; otherwise Left
                    // just moves the caret inside the text.
                    if (textBoxName.SelectionStart == 0)
                        ToSide(Direction.Left);
                    break;

                case Keys.Right: 
                    // For text "abc" the caret must be at position 3, equal to TextLength, before
                    // Right leaves the cell.
                    if (textBoxName.SelectionStart == textBoxName.TextLength)
                        ToSide(Direction.Right);
                    break;

                // The text is restored before ToSide runs, so ValueString then returns the
                // original value.
                case Keys.Escape: textBoxName.Text = _oldValue; ToSide(Direction.Decline); break;

                // Enter moves the same way as the Down arrow.
                case Keys.Enter: ToSide(Direction.Down); break;
            }
        }
        #endregion
    }
}
