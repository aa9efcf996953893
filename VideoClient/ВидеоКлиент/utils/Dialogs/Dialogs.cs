using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Time entry control
	/// </summary>
	public class ВремяDialog : System.Windows.Forms.UserControl
	{
		private TimeUpDown часы;
		private TimeUpDown минуты;
		private TimeUpDown секунды;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Returns/sets the value showing in the часы element
		/// </summary>
		public int Часы
		{
			// Valid range comes from Maximum in InitializeComponent: 23 for hours, 59 for minutes
			// and seconds. Setters pass values straight to the controls, and getters truncate the
			// decimal to int.
			get { return (int) часы.Value; }
			set { часы.Value = (decimal) value; }
		}

		/// <summary>
		/// Returns/sets the value showing in the минуты element
		/// </summary>
		public int Минуты
		{
			get { return (int) минуты.Value; }
			set	{	минуты.Value = (decimal) value; }
		}

		/// <summary>
		/// Returns/sets the value showing in the секунды element
		/// </summary>
		public int Секунды
		{
			get	{ return (int) секунды.Value; }
			set	{ секунды.Value = (decimal) value;	}
		}

		public ВремяDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if( components != null )
					components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary> 
		/// This method is required for Windows Forms designer support. 
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.часы = new TimeUpDown();
			this.минуты = new TimeUpDown();
			this.секунды = new TimeUpDown();
			((System.ComponentModel.ISupportInitialize)(this.часы)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.минуты)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.секунды)).BeginInit();
			this.SuspendLayout();
			// 
			// часы
			// 
			this.часы.Location = new System.Drawing.Point(8, 8);
			this.часы.Maximum = new decimal(new int[] {
														 23,
														 0,
														 0,
														 0});
			this.часы.Name = "часы";
			this.часы.Size = new System.Drawing.Size(48, 20);
			this.часы.TabIndex = 0;
			// 
			// минуты
			// 
			this.минуты.Location = new System.Drawing.Point(64, 8);
			this.минуты.Maximum = new decimal(new int[] {
														  59,
														  0,
														  0,
														  0});
			this.минуты.Name = "минуты";
			this.минуты.Size = new System.Drawing.Size(48, 20);
			this.минуты.TabIndex = 1;
			// 
			// секунды
			// 
			this.секунды.Location = new System.Drawing.Point(120, 8);
			this.секунды.Maximum = new decimal(new int[] {
														  59,
														  0,
														  0,
														  0});
			this.секунды.Name = "секунды";
			this.секунды.Size = new System.Drawing.Size(48, 20);
			this.секунды.TabIndex = 2;
			// 
			// ВремяDialog
			// 
			this.Controls.Add(this.секунды);
			this.Controls.Add(this.минуты);
			this.Controls.Add(this.часы);
			this.Name = "ВремяDialog";
			this.Size = new System.Drawing.Size(176, 40);
			((System.ComponentModel.ISupportInitialize)(this.часы)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.минуты)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.секунды)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
