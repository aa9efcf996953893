/*
 * Edits a list cell's string value, either chosen from a drop-down list or typed as a new value.
 * The combo box starts with a placeholder entry at index 0. Selecting the placeholder enables the
 * text box, and UserText then returns the typed text instead of the combo text. After
 * construction, SetComboStrings builds the list and either selects the old value or puts it into
 * the text box. The key handlers and ProcessDialogKey turn Enter, Escape, Tab and Shift+Tab into
 * focus changes or ToSide moves, and Escape restores the old value first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ListViewEx;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
	public class BaseComboBoxString_EditorControl : ListViewExControl
	{
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.ComboBox comboBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Placeholder text, picked by the female flag; the key handlers select index 0 expecting
		/// to find it there.
		/// </summary>
		private string _newStrEntry;
		/// <summary>
		/// Value before editing; it sets the first selection and is restored on Escape.
		/// </summary>
		private string _oldText;

		public string UserText
		{
			get
			{
				// The placeholder means the value was typed rather than picked, so the text box
				// holds it.
				if( comboBox.Text == _newStrEntry )
				{
					return textBox.Text;
				}
				else
				{
					return comboBox.Text;
				}
			}
		}


		public BaseComboBoxString_EditorControl( string oldText, bool female )
		{
			InitializeComponent();

			textBox.MaxLength = 26;
			comboBox.MaxLength = 26;


			_newStrEntry = female?"[новая]":"[новый]";
			comboBox.Items.Add( _newStrEntry );

			this._oldText = oldText;
		}

		public void SetComboStrings( string[] strings, string[] tempStr )
		{
			comboBox.Items.Clear();
			// добавили запись '[новый]'
			comboBox.Items.Add( _newStrEntry );
			// Добавили разрешённые 
			if( strings != null )
			{
				comboBox.Items.AddRange( strings );
			}

			// Preselects the last allowed string before any temporary strings are appended. With
			// strings {"A","B"} the list is [placeholder, A, B], Count is 3 and index 2 (B) is
			// chosen. With no strings, the placeholder at index 0 is chosen.
			comboBox.SelectedIndex = comboBox.Items.Count - 1;

			if( tempStr != null && tempStr.Length > 0 )
			{
				comboBox.Items.AddRange( tempStr );
			}

			var index = comboBox.FindStringExact( _oldText );
			// это старое значение
			if( index != -1 )
			{
				comboBox.SelectedIndex = index;
			}
			else
			{
				// старое значения нет в списке
				// значит '[новый]'
				index = comboBox.FindStringExact( _newStrEntry );
				// Selecting the placeholder raises SelectedIndexChanged, which enables the text
				// box before the old text is put into it.
				comboBox.SelectedIndex = index;
				textBox.Text = _oldText;

				// Если новый элемент, то выделяем весь контент textBox
				textBox.Focus();
				textBox.SelectAll();

			}
		}

		/// <summary>
		/// This method should be called if this control realize only detail representation, not editing
		/// </summary>
		public void SetNotEditingMode()
		{
			// Display-only mode: the list is locked and the old value is shown as free text.
			comboBox.Enabled = false;
			var index = comboBox.FindStringExact( _newStrEntry );
			comboBox.SelectedIndex = index;
			textBox.Text = _oldText;

			// Если новый элемент, то выделяем весь контент textBox
			textBox.Focus();
			textBox.SelectAll();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBox = new System.Windows.Forms.ComboBox();
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// comboBox
			// 
			this.comboBox.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right );
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.Location = new System.Drawing.Point( 8, 8 );
			this.comboBox.Name = "comboBox";
			this.comboBox.Size = new System.Drawing.Size( 200, 21 );
			this.comboBox.TabIndex = 0;
			this.comboBox.KeyDown += new System.Windows.Forms.KeyEventHandler( this.comboBox_KeyDown );
			this.comboBox.SelectedIndexChanged += new System.EventHandler( this.comboBox_SelectedIndexChanged );
			// 
			// textBox
			// 
			this.textBox.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right );
			this.textBox.Enabled = false;
			this.textBox.Location = new System.Drawing.Point( 8, 40 );
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size( 200, 20 );
			this.textBox.TabIndex = 1;
			this.textBox.Text = "";
			this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler( this.textBox_KeyDown );
			// 
			// BaseComboBoxString_EditorControl
			// 
			this.BackColor = System.Drawing.Color.Azure;
			this.Controls.Add( this.textBox );
			this.Controls.Add( this.comboBox );
			this.Name = "BaseComboBoxString_EditorControl";
			this.Size = new System.Drawing.Size( 216, 72 );
			this.ResumeLayout( false );
		}
		#endregion

		private void comboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// Only the placeholder makes free text editable; ProcessDialogKey checks the resulting
			// Enabled state to decide where Tab goes.
			if( comboBox.Text == _newStrEntry )
			{
				textBox.Enabled = true;
				// выделяем весь контент textBox
				textBox.Focus();
				textBox.SelectAll();
			}
			else
			{
				textBox.Enabled = false;
			}
		}

		private void comboBox_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			var tmpKey = e.KeyData;
			switch( tmpKey )
			{
				case Keys.Escape:
					// Escape re-selects the old value if it is listed; otherwise it falls back to
					// the placeholder with the old text. Editing then ends.
					int index = comboBox.FindStringExact( this._oldText );
					if( index != -1 )
					{
						comboBox.SelectedIndex = index;
					}
					else
					{
						comboBox.SelectedIndex = 0; // '[новый]'
						textBox.Text = this._oldText;
					}
					this.ToSide( Direction.Stop );
					break;
				case Keys.Return:
					this.ToSide( Direction.Down );
					break;
				case Keys.Back:
				case Keys.Delete:
					// Backspace or Delete switches to free-text entry.
					comboBox.SelectedIndex = 0; // '[новый]'
					break;
			}
		}

		private void textBox_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			var tmpKey = e.KeyData;
			switch( tmpKey )
			{
				case Keys.Return:
					this.ToSide( Direction.Down );
					break;
				case Keys.Escape:
					int index = comboBox.FindStringExact( this._oldText );
					if( index != -1 )
					{
						comboBox.SelectedIndex = index;
					}
					else
					{
						comboBox.SelectedIndex = 0;
						textBox.Text = this._oldText;
					}
					this.ToSide( Direction.Stop );
					break;
			}
		}

		protected override bool ProcessDialogKey( Keys keyData )
		{
			// The full key data is compared, so Tab with Ctrl or Alt falls to the default case.
			// Returning true consumes the key.
			switch( Convert.ToInt32( keyData ) )
			{
				case(int)Keys.Tab:
					if( comboBox.Focused && textBox.Enabled )
					{
						textBox.Focus();
						textBox.SelectAll();
					}
					else
					{
						this.ToSide( Direction.Right );
					}
					return true;
				case(int)(Keys.Shift | Keys.Tab):
					if( textBox.Focused )
					{
						comboBox.Focus();
					}
					else
					{
						this.ToSide( Direction.Left );
					}
					return true;
				default:
					return false;
			}
		}
	}
}
