/*
 * Shows a server's time zones for editing and writes them back to that server when OK is pressed.
 * Init binds the dialog to a server: it subscribes to the server's disconnect event, shows the
 * server name and loads its zones into the editor control. Done removes that subscription, and
 * Закрыть always calls Done first, so a closed dialog keeps no handler on the server.
 */
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	public class ВременнаяЗонаDialog : CommonControls.Dialogs.ДиалогBase, IСлушательСменыАктивногоСервера
	{
		#region Данные
		
		Сервер сервер;

		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Label label_Text;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button_X;
		private ВременнаяЗонаControl временнаяЗонаControl;

		private System.Windows.Forms.Panel panel_Подложка;
		
		
		
		#endregion
		
		public string Text
		{
			set { label_Text.Text = value; }
		}
		
		void Done()
		{
			if(сервер==null) return;
			сервер.СерверОтключён-= сервер_СерверОтключён;
			сервер = null;
		}
		
		void Init(Сервер сервер)
		{
			// Detaching from the previous server first keeps the dialog subscribed to at most one
			// server's disconnect event.
			if(this.сервер!=null) Done();
			
			this.сервер = сервер;
			сервер.СерверОтключён+= сервер_СерверОтключён;
			
			// For a server whose ToString gives Srv1, the label reads "Srv1" with the quotes.
			Text = '"' + сервер.ToString() + '"';
			
			временнаяЗонаControl.Зоны = сервер.Временные_зоны;
		}
		
		public override bool Закрыть()
		{
			Done();
			return base.Закрыть();
		}
		
		public ВременнаяЗонаDialog(Сервер сервер)
		{
			InitializeComponent();
			Init(сервер);
		}
		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.button_X = new System.Windows.Forms.Button();
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.временнаяЗонаControl = new ВременнаяЗонаControl();
			this.panel_Подложка.SuspendLayout();
			this.SuspendLayout();
			// 
			// OK
			// 
			this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.OK.Location = new System.Drawing.Point(108, 344);
			this.OK.Name = "OK";
			this.OK.TabIndex = 0;
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Cancel.Location = new System.Drawing.Point(188, 344);
			this.Cancel.Name = "Cancel";
			this.Cancel.TabIndex = 1;
			this.Cancel.Text = "Отмена";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// label_Text
			// 
			this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))));
			this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_Text.Location = new System.Drawing.Point(104, 8);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(148, 28);
			this.label_Text.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(56, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 12;
			this.label1.Text = "Сервер:";
			// 
			// button_X
			// 
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(252, 0);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(16, 16);
			this.button_X.TabIndex = 13;
			this.button_X.Text = "X";
			this.button_X.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))));
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Controls.Add(this.label1);
			this.panel_Подложка.Controls.Add(this.Cancel);
			this.panel_Подложка.Controls.Add(this.OK);
			this.panel_Подложка.Controls.Add(this.button_X);
			this.panel_Подложка.Controls.Add(this.временнаяЗонаControl);
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(272, 376);
			this.panel_Подложка.TabIndex = 14;
			// 
			// временнаяЗонаControl
			// 
			this.временнаяЗонаControl.BackColor = System.Drawing.SystemColors.Control;
			this.временнаяЗонаControl.Location = new System.Drawing.Point(0, 24);
			this.временнаяЗонаControl.Name = "временнаяЗонаControl";
			this.временнаяЗонаControl.Size = new System.Drawing.Size(272, 344);
			this.временнаяЗонаControl.TabIndex = 0;
			// 
			// ВременнаяЗонаDialog
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ВременнаяЗонаDialog";
			this.Size = new System.Drawing.Size(272, 376);
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OK_Click(object sender, System.EventArgs e)
		{
			// The edited zones go back to the current server before the result is set and the
			// dialog closes.
			сервер.установитьВременныеЗоны( временнаяЗонаControl.Зоны );

			dialogResult = System.Windows.Forms.DialogResult.OK;
			Закрыть();
		}
	
		private void Cancel_Click(object sender, System.EventArgs e)
		{
			Закрыть();
		}

		#region IСлушательСменыАктивногоСервера Members

		public void сменаСервера(Imp.Сервер сервер)
		{
			// A server that is not ready or not configurable is ignored, so the dialog stays on
			// the old one; the same server is not reloaded, so unsaved edits survive.
			if( (! сервер.Готов) || (! сервер.МожемНастраивать) )
				return;
			
			if( сервер != this.сервер )
				Init(сервер);
		}
		
		#endregion

		void сервер_СерверОтключён(Imp.IСерверПлеера sender)
		{
			// The disconnect event can arrive off the UI thread, so the handler reposts itself
			// with BeginInvoke before it closes the dialog.
			if(InvokeRequired) {
				BeginInvoke(new IСерверПлеераHandler(сервер_СерверОтключён), sender );
				return;
			}
			
			Закрыть();
		}
	}
}
