using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Show a month calendar control as a floating window. Use for selecting a single date.
	/// </summary>
	public class ВыборДняДиалог : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MonthCalendar monthCalendar;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Defaults to true. Clicks on dates missing from BoldedDates are then ignored, so with no
		/// bolded dates the dialog closes only on deactivation or Escape.
		/// </summary>
		private bool ограничитьВводТолькоЖирнымиДатами = true;

		public bool ОграничитьВводТолькоЖирнымиДатами
		{
			get { return ограничитьВводТолькоЖирнымиДатами; }
			set { ограничитьВводТолькоЖирнымиДатами = value; }
		}

		/// <summary>
		/// Returns the end of the selected range.
		/// </summary>
		public DateTime Date2
		{
			get {return this.monthCalendar.SelectionEnd;}
		}

		/// <summary>
		/// Event fired when this form is hidden after deactivation or selection.
		/// </summary>
		public event EventHandler Закрылись;

		/// <summary>
		/// Returns/sets the selected date.
		/// </summary>
		public DateTime Date
		{
			get {return this.monthCalendar.SelectionStart;}
			set
			{
				// Start and end are set to the same day, so Date2 equals Date.
				this.monthCalendar.SelectionStart = value;
				this.monthCalendar.SelectionEnd = value;
			}
		}

		/// <summary>
		/// Returns/sets the bolded dates.
		/// </summary>
		public DateTime[] BoldedDates
		{
			get {return this.monthCalendar.BoldedDates;}
			set {this.monthCalendar.BoldedDates = value;}
		}
		
		public ВыборДняДиалог()
		{
			InitializeComponent();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl ();

			// The form width follows the calendar's created width, not the designer's 192-pixel
			// client width.
			this.Width = this.monthCalendar.Width;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary> 
		/// This method is required for Windows Forms designer support. 
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.monthCalendar = new System.Windows.Forms.MonthCalendar();
			this.SuspendLayout();
			// 
			// monthCalendar
			// 
			this.monthCalendar.Location = new System.Drawing.Point(0, 0);
			this.monthCalendar.Name = "monthCalendar";
			this.monthCalendar.ShowToday = false;
			this.monthCalendar.TabIndex = 0;
			this.monthCalendar.DateSelected += new DateRangeEventHandler( monthCalendar_DateSelected );
			// 
			// ВыборДняДиалог
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(192, 155);
			this.ControlBox = false;
			this.Controls.Add(this.monthCalendar);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Name = "ВыборДняДиалог";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.KeyDown+=new KeyEventHandler( ВыборДняДиалог_KeyDown );
			this.Deactivate += new EventHandler( ВыборДняДиалог_Deactivate );
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clicked day is compared with each bolded date by exact DateTime equality, so bolded
		/// dates with a time part never match. A date listed twice closes twice.
		/// </summary>
		private void monthCalendar_DateSelected( object sender, DateRangeEventArgs e )
		{
			if( !ограничитьВводТолькоЖирнымиДатами )
			{
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				ВыборДняДиалог_Deactivate( this, EventArgs.Empty );
			}
			else
			foreach( DateTime d in this.monthCalendar.BoldedDates )
				if ( e.Start == d )
				{
					this.DialogResult = System.Windows.Forms.DialogResult.OK;
					ВыборДняДиалог_Deactivate( this, EventArgs.Empty );
				}
		}

		private void ВыборДняДиалог_Deactivate( object sender, EventArgs e )
		{
			// Hides rather than closes, so the instance can be shown again.
			this.Hide();
			
			if( Закрылись != null )
				Закрылись( this, EventArgs.Empty );
		}

		private void ВыборДняДиалог_KeyDown( object sender, KeyEventArgs e )
		{
			if( e.KeyData == Keys.Escape )
				this.Hide();
		}
	}
}
