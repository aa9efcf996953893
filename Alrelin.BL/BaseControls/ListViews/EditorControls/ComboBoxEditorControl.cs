using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ListViewEx;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
	public class ComboBoxEditorControl : ListViewExControl, IComboBoxEditorControl
	{
		private System.Windows.Forms.ComboBox comboBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string _oldTxt;

		/// <summary>
		/// Constructor of ComboBoxEditorControl
		/// </summary>
		/// <param name="strings">Comboboxed strings</param>
		/// <param name="tempStrings">Strings appended after the main strings</param>
		/// <param name="oldString">The old value of editing cell</param>
		/// <param name="editEnable">True if cell is in edit mode</param>
		public ComboBoxEditorControl( string[] strings, string[] tempStrings, string oldString, bool editEnable )
		{
			InitializeComponent();

			this._oldTxt = oldString;

			// DropDown allows free typing, read back through ComboBoxText. DropDownList limits the
			// cell to list items.
			comboBox.DropDownStyle = editEnable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			SetComboBoxText( strings, oldString );
		    // The temp strings go after the main strings. A later SetComboBoxText call clears
		    // them.
		    AddStrings( tempStrings );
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
			this.SuspendLayout();
			// 
			// comboBox
			// 
			this.comboBox.BackColor = System.Drawing.SystemColors.Window;
			this.comboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.Location = new System.Drawing.Point(0, 0);
			this.comboBox.Name = "comboBox";
			this.comboBox.Size = new System.Drawing.Size(120, 21);
			this.comboBox.TabIndex = 0;
			this.comboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
			// 
			// ComboBoxEditorControl
			// 
			this.Controls.Add(this.comboBox);
			this.Name = "ComboBoxEditorControl";
			this.Size = new System.Drawing.Size(120, 21);
			this.ResumeLayout(false);
		}
		#endregion

		public string ComboBoxText
		{
			get
			{
				return comboBox.Text;
			}
		}





		#region Set data

		private delegate void SetComboBoxTextCallback( string[] txt, string oldTxt );
		/// <summary>
		/// strings must not be null. Calls from other threads are marshalled to the control's
		/// thread before the items are replaced.
		/// </summary>
		public void SetComboBoxText( string[] strings, string oldString )
		{
			if( strings == null )
			{
				throw new ArgumentNullException("strings");
			}

			// Если вызов первый из settext, то переходим в thread контрола
			if( comboBox.InvokeRequired )
			{
				// Создавем делегат для перехода в контрол
				SetComboBoxTextCallback d = new SetComboBoxTextCallback( SetComboBoxText );
				// Переходим в контрол
				comboBox.Invoke( d, new object[] { strings, oldString } );
			}
			else
			{
				comboBox.Items.Clear();

				// Добавляем в combobox эти строки
				comboBox.Items.AddRange( strings );

				// Тут сразу выбираем найденный текст
				comboBox.Text = oldString;
			}
		}
		#endregion

		private void AddStrings( string[] tempStrings )
		{
			// Теперь добавляем строчки для тех, кто ожидает
            if (tempStrings != null && tempStrings.Length > 0)
            {
                comboBox.Items.AddRange(tempStrings);
            }
		}

		private void comboBox_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			var tmpKey = e.KeyData;
			switch( tmpKey )
			{
				case Keys.Return:
					this.ToSide( Direction.Down );
					break;
				case Keys.Escape:
					// When the old text is not in the list, the index is -1 and the selection is
					// cleared; an editable combo then gets its old free text back.
					var findIndex = comboBox.FindStringExact( this._oldTxt );
					comboBox.SelectedIndex = findIndex;
					if( findIndex < 0 && comboBox.DropDownStyle == ComboBoxStyle.DropDown )
						comboBox.Text = this._oldTxt;
					this.ToSide( Direction.Stop );
					break;
			}
		}
	}
}
