/*
 * Wraps a track bar with a label under it that shows the current value as text. Both setting Value
 * and scrolling clamp to the min and max fields before updating the label, so SetRange should set
 * them, since it writes both fields and the inner bar's range. The label text comes from
 * GetDisplayValue if it has a handler. Otherwise it is the displayValues entry at that index, or
 * else the number itself, with приписка appended in those last two cases.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
	public class myTrackBar : UserControl
	{
		public delegate
		string GetDisplayValueHandler( int value );
		public event GetDisplayValueHandler GetDisplayValue;

		public TrackBar TrackBar { get { return trackBar; } }
		private Array displayValues;

		public int Value
		{
			get
			{
				return trackBar.Value;
			}
			set
			{
				// For example, with min 0 and max 10, setting 15 stores 10 and the label shows the
				// text for 10.
				value = Math.Min( Math.Max( value, min ), max );
				Text = buildDisplayValue( value );
				trackBar.Value = value;
			}
		}
		public new string Text
		{
			get
			{
				return label.Text;
			}
			set
			{
				label.Text = value;
			}
		}
		public string приписка = string.Empty;

		public event EventHandler ValueChanged
		{
			add { trackBar.ValueChanged += value; }
			remove { trackBar.ValueChanged -= value; }
		}

		public myTrackBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			trackBar.Scroll += trackBar_Scroll;
		}

		public void
		setDisplayValues( Array displayValues )
		{
			this.displayValues = displayValues;
		}

		CoolTrackBar trackBar;

		public int min = 0;
		public int max = 0;
		private void trackBar_Scroll( object sender, EventArgs e )
		{
			if( trackBar.Value < min )
			{
				trackBar.Value = min;
			}
			if( trackBar.Value > max )
			{
				trackBar.Value = max;
			}
			Text = buildDisplayValue( trackBar.Value );
		}


		private string
		buildDisplayValue( int value )
		{
			if( GetDisplayValue != null ) return GetDisplayValue( value );
			// The value is used directly as the array index, and a value outside the array's
			// bounds falls through to the plain number.
			if( displayValues != null && value >= displayValues.GetLowerBound( 0 ) && value <= displayValues.GetUpperBound( 0 ) ) return displayValues.GetValue( value ) + приписка;
			return value + приписка;
		}

		public void
		SetRange( int min, int max )
		{
			this.min = min;
			this.max = max;
			this.trackBar.SetRange( min, max );
		}

		#region Component Designer generated code
		private System.Windows.Forms.Label label;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.trackBar = new CoolTrackBar();
			this.label = new System.Windows.Forms.Label();
			( (System.ComponentModel.ISupportInitialize)( this.trackBar ) ).BeginInit();
			this.SuspendLayout();
			// 
			// trackBar
			// 
			this.trackBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trackBar.Location = new System.Drawing.Point( 0, 0 );
			this.trackBar.Name = "trackBar";
			this.trackBar.Size = new System.Drawing.Size( 150, 48 );
			this.trackBar.TabIndex = 0;
			// 
			// label
			// 
			this.label.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) );
			this.label.Location = new System.Drawing.Point( 8, 32 );
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size( 136, 16 );
			this.label.TabIndex = 1;
			this.label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// myTrackBar
			// 
			this.Controls.Add( this.label );
			this.Controls.Add( this.trackBar );
			this.Name = "myTrackBar";
			this.Size = new System.Drawing.Size( 150, 48 );
			( (System.ComponentModel.ISupportInitialize)( this.trackBar ) ).EndInit();
			this.ResumeLayout( false );
		}
		#endregion
	}
}
