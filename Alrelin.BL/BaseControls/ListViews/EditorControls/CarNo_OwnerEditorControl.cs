/*
 * Edits a vehicle number that is stored as one string: the number part and the region code joined
 * by '|'. The constructor splits the old value across two text boxes, and CarNo joins them back
 * together. Key-press filters and a text normalizer limit what can be typed. The key handlers and
 * ProcessDialogKey move focus between the boxes or call ToSide. The ToSide override validates the
 * number before any move except Stop, and it restores the old value whenever editing stops.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ListViewEx;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL.WinApi;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
	public class CarNo_OwnerEditorControl : ListViewExControl
	{
		private TextBox textBoxCarNo;
		private System.Windows.Forms.TextBox textBoxRegion;
		/// <summary>
		/// Original value in number|region form; Stop restores both boxes from it.
		/// </summary>
		private string _oldCarNo;


		public CarNo_OwnerEditorControl( string oldCarno )
		{
			InitializeComponent();

			textBoxCarNo.MaxLength = 10;
			textBoxRegion.MaxLength = 3;

			if( oldCarno == null )
			{
				oldCarno = "";
			}
			this._oldCarNo = oldCarno;
			// Example: 'A123BC|77' gives the number 'A123BC' and the region '77'. A value without
			// '|' leaves the region empty.
			string[] carNoReg = oldCarno.Split( '|' );
			textBoxCarNo.Text = carNoReg[ 0 ].ToUpper();
			if( carNoReg.Length > 1 )
			{
				textBoxRegion.Text = carNoReg[ 1 ];
			}
		}

		private void InitializeComponent()
		{
			this.textBoxCarNo = new System.Windows.Forms.TextBox();
			this.textBoxRegion = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBoxCarNo
			// 
			this.textBoxCarNo.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right );
			this.textBoxCarNo.BackColor = System.Drawing.Color.Azure;
			this.textBoxCarNo.Location = new System.Drawing.Point( 0, 0 );
			this.textBoxCarNo.Name = "textBoxCarNo";
			this.textBoxCarNo.Size = new System.Drawing.Size( 64, 20 );
			this.textBoxCarNo.TabIndex = 0;
			this.textBoxCarNo.Text = "";
			this.textBoxCarNo.KeyDown += new System.Windows.Forms.KeyEventHandler( this.textBoxCarNo_KeyDown );
			this.textBoxCarNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.textBoxCarNo_KeyPress );
			this.textBoxCarNo.TextChanged += new System.EventHandler( this.textBoxCarNo_TextChanged );
			// 
			// textBoxRegion
			// 
			this.textBoxRegion.Anchor = ( ( System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
			this.textBoxRegion.BackColor = System.Drawing.Color.Azure;
			this.textBoxRegion.Location = new System.Drawing.Point( 67, 0 );
			this.textBoxRegion.Name = "textBoxRegion";
			this.textBoxRegion.Size = new System.Drawing.Size( 36, 20 );
			this.textBoxRegion.TabIndex = 1;
			this.textBoxRegion.Text = "";
			this.textBoxRegion.KeyDown += new System.Windows.Forms.KeyEventHandler( this.textBoxRegion_KeyDown );
			this.textBoxRegion.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.textBoxRegion_KeyPress );
			// 
			// CarNo_OwnerEditorControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add( this.textBoxRegion );
			this.Controls.Add( this.textBoxCarNo );
			this.Name = "CarNo_OwnerEditorControl";
			this.Size = new System.Drawing.Size( 104, 20 );
			this.ResumeLayout( false );
		}


		public string CarNo
		{
			get
			{
				// The '|' is added only when the region is non-empty. Number 'A123BC' with region
				// '77' yields 'A123BC|77'; with an empty region it yields 'A123BC'.
				StringBuilder sb = new StringBuilder();
				if( textBoxCarNo.Text != String.Empty )
				{
					sb.Append( textBoxCarNo.Text );
				}
				if( textBoxRegion.Text != String.Empty )
				{
					sb.Append( '|' );
					sb.Append( textBoxRegion.Text );
				}
				return sb.ToString();
			}
		}

		#region Car

		private void textBoxCarNo_KeyPress( object sender, System.Windows.Forms.KeyPressEventArgs e )
		{
			// Checks the upper-case form of the key, matching the upper-casing in TextChanged. A
			// rejected key beeps and is dropped.
			if( !TextBoxCarChecker.CheckSymbol( char.ToUpper( e.KeyChar ) ) )
			{
				Beeper.Beep();
				e.Handled = true;
			}
		}

		private void textBoxRegion_KeyPress( object sender, System.Windows.Forms.KeyPressEventArgs e )
		{
			// Digits pass, along with Backspace (8), Enter (13) and Escape (27).
			if( !( char.IsDigit( e.KeyChar ) || e.KeyChar == 8 || e.KeyChar == 13 || e.KeyChar == 27 ) )
			{
				// Another key clears the field when its whole non-empty text is selected, and the
				// key is not marked handled. Otherwise the key is swallowed.
				if( textBoxRegion.SelectedText == textBoxRegion.Text && textBoxRegion.Text != String.Empty )
				{
					textBoxRegion.Text = String.Empty;
				}
				else
				{
					e.Handled = true;
				}
			}
		}

		private void textBoxCarNo_TextChanged( object sender, EventArgs e )
		{
			// Re-enters on the control's thread when raised from another thread.
			if( textBoxCarNo.InvokeRequired )
			{
				EventHandler d = new EventHandler( textBoxCarNo_TextChanged );
				this.Invoke( d, new object[] { sender, e } );
			}
			else
			{
				// The caret position is saved because assigning Text moves the caret; it is put
				// back after the rewrite.
				int start = textBoxCarNo.SelectionStart;
				string carNo = DBRequester.DataBaseStrToStr( textBoxCarNo.Text.ToUpper() );

				if( textBoxCarNo.Text != carNo )
				{
					textBoxCarNo.Text = carNo;
					if( start != -1 )
					{
						textBoxCarNo.SelectionStart = start;
					}
					textBoxCarNo.Focus();
				}
			}
		}

		protected override bool ProcessDialogKey( Keys keyData )
		{
			switch( Convert.ToInt32( keyData ) )
			{
				case(int)Keys.Tab:
					// Tab moves from the number to the region, and from the region out of the cell
					// to the right.
					if( textBoxCarNo.Focused )
					{
						textBoxRegion.Focus();
						textBoxRegion.SelectAll();
					}
					else
					{
						this.ToSide( Direction.Right );
					}
					return true;
				case(int)(Keys.Shift | Keys.Tab):
					if( textBoxRegion.Focused )
					{
						textBoxCarNo.Focus();
						textBoxCarNo.SelectAll();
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

		private void textBoxCarNo_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			switch( e.KeyData )
			{
				case Keys.Right:
					if( textBoxCarNo.SelectionStart == textBoxCarNo.TextLength )
					{
						textBoxRegion.Focus();
						textBoxRegion.SelectAll();
					}
					break;
				case Keys.Left:
					if( textBoxCarNo.SelectionStart == 0 )
					{
						this.ToSide( Direction.Left );
					}
					break;
				case Keys.Up:
					this.ToSide( Direction.Up );
					break;
				case Keys.Down:
					this.ToSide( Direction.Down );
					break;
				case Keys.Escape:
					this.ToSide( Direction.Stop );
					break;
				case Keys.Enter:
					// Enter accepts only a number of at least 5 characters and a region of at
					// least 2. Example: a 6-character number with a 1-digit region moves focus to
					// the region box and beeps.
					if( textBoxCarNo.TextLength < 5 || textBoxRegion.TextLength < 2 )
					{
						// Код не введён
						if( textBoxCarNo.TextLength >= 5 )
						{
							textBoxRegion.Focus();
							textBoxRegion.SelectAll();
						}
						Beeper.Beep();
					}
					else
					{
						this.ToSide( Direction.Down );
					}
					break;
				default:
					break;
			}
		}


		protected override void ToSide( Direction direction )
		{
			// Every move except Stop first checks the joined CarNo for completeness and then for
			// duplicates; a failure produces a question.
			if( direction != Direction.Stop )
			{
				string msg = null;
				if( !CarDescription.IsNumberFull( CarNo ) )
				{
					msg = @"Номер не корректен, редактировать?";
				}
				else if( DBCorrector.IsCarNoDupl( CarNo ) )
				{
					msg = @"Такой номер уже существует, редактировать?";
				}
				if( msg != null )
				{
					// Yes keeps the editor open by returning without moving. No turns the move
					// into Stop, which discards the edit.
					if( MessageBox.Show( msg, @"Domination АВТО Сервер", MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning ) == DialogResult.Yes )
					{
						return;
					}
					direction = Direction.Stop;
				}
			}
			if( direction == Direction.Stop )
			{
				// The region box is cleared first, so an old value without '|' leaves it empty.
				var carNoReg = _oldCarNo.Split( '|' );
				textBoxCarNo.Text = carNoReg[ 0 ].ToUpper();
				textBoxRegion.Text = String.Empty;
				if( carNoReg.Length > 1 )
				{
					textBoxRegion.Text = carNoReg[ 1 ];
				}
			}
			base.ToSide( direction );

		}

		private void textBoxRegion_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			switch( e.KeyData )
			{
				case Keys.Right:
					if( textBoxRegion.SelectionStart == textBoxRegion.TextLength )
					{
						this.ToSide( Direction.Right );
					}
					break;
				case Keys.Left:
					if( textBoxRegion.SelectionStart == 0 )
					{
						textBoxCarNo.Focus();
						textBoxCarNo.SelectAll();
					}
					break;
				case Keys.Up:
					this.ToSide( Direction.Up );
					break;
				case Keys.Down:
					this.ToSide( Direction.Down );
					break;
				case Keys.Escape:
					this.ToSide( Direction.Stop );
					break;
				case Keys.Enter:
					// Mirrors the number box: with a valid region but a short number, focus goes
					// back to the number box.
					if( textBoxCarNo.TextLength < 5 || textBoxRegion.TextLength < 2 )
					{
						// Номер или код региона не введён
						if( textBoxRegion.TextLength >= 2 )
						{
							textBoxCarNo.Focus();
							textBoxCarNo.SelectAll();
						}
						Beeper.Beep();
					}
					else
					{
						this.ToSide( Direction.Down );
					}
					break;
				default:
					break;
			}
		}
		#endregion

	}
}
