/*
 * Asks for the name under which to save a profile, offering the names returned by
 * ВходDialog.списокПрофилейВКаталоге, except the one equal to the local-user resource string,
 * followed by a browse entry. OK with an empty name, or one containing '.', '?' or '*', logs an
 * event and keeps the dialog open; otherwise it sets the result to OK and closes. Choosing the
 * browse entry opens a standard save-file dialog with no overwrite prompt. Confirming it records
 * the chosen file and sets the user-folder flag before closing with OK.
 */
using System;
using System.Windows.Forms;
using CommonControls.Dialogs;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
	public class
	ПрофильSaveAsDialog : ДиалогBase
	{
		private System.Windows.Forms.ComboBox имя;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonОтмена;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label_Text;
		private System.Windows.Forms.Button button_X;

		public bool СохранятьВПользовательскуюПапку { get; private set; }
		public string ФайлВыбранныйПользователемДляСохранения { get; private set; }

		private vi.ILogSystem logSystem;

		public string Имя { get { return имя.Text; } }

		public
		ПрофильSaveAsDialog( ILogSystem logSystem )
		{
			this.logSystem = logSystem;
			InitializeComponent();
			// Under Mono a press that finds the list empty shows none, even though its DropDown event
			// then fills it: the list is filled once at the start too.
			имя_DropDown( имя, EventArgs.Empty );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ПрофильSaveAsDialog ) );
			this.имя = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonОтмена = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button_X = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// имя
			// 
			resources.ApplyResources( this.имя, "имя" );
			this.имя.Name = "имя";
			this.имя.DropDown += new System.EventHandler( this.имя_DropDown );
			this.имя.SelectedIndexChanged += new System.EventHandler( this.имя_SelectedIndexChanged );
			// 
			// buttonOK
			// 
			resources.ApplyResources( this.buttonOK, "buttonOK" );
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler( this.buttonOK_Click );
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			// 
			// buttonОтмена
			// 
			resources.ApplyResources( this.buttonОтмена, "buttonОтмена" );
			this.buttonОтмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonОтмена.Name = "buttonОтмена";
			this.buttonОтмена.Click += new System.EventHandler( this.buttonОтмена_Click );
			// 
			// panel1
			// 
			resources.ApplyResources( this.panel1, "panel1" );
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add( this.button_X );
			this.panel1.Controls.Add( this.label_Text );
			this.panel1.Controls.Add( this.buttonОтмена );
			this.panel1.Controls.Add( this.имя );
			this.panel1.Controls.Add( this.buttonOK );
			this.panel1.Controls.Add( this.label2 );
			this.panel1.Name = "panel1";
			// 
			// button_X
			// 
			resources.ApplyResources( this.button_X, "button_X" );
			this.button_X.Name = "button_X";
			this.button_X.Click += new System.EventHandler( this.buttonОтмена_Click );
			// 
			// label_Text
			// 
			resources.ApplyResources( this.label_Text, "label_Text" );
			this.label_Text.Name = "label_Text";
			// 
			// ПрофильSaveAsDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.Controls.Add( this.panel1 );
			this.Name = "ПрофильSaveAsDialog";
			this.panel1.ResumeLayout( false );
			this.ResumeLayout( false );
		}
		#endregion

		private void
		buttonOK_Click( object sender, EventArgs e )
		{
			if( Имя == "" )
			{
				var sMessage = "Не задано имя";
				logSystem.log_добавитьСобытие( new Событие( sMessage, ТипСобытияEnum.Преждевременное_прерывание ) );
				return;
			}
			if( Имя.IndexOfAny( new[] { '.', '?', '*' } ) >= 0 )
			{
				var sMessage = "Имя содержит запрещённые символы";
				logSystem.log_добавитьСобытие( new Событие( sMessage, ТипСобытияEnum.Преждевременное_прерывание ) );
				return;
			}
			dialogResult = DialogResult.OK;
			Закрыть();
		}

		private void
		имя_DropDown( object sender, EventArgs e )
		{
			var cb = (ComboBox)sender;
			// The list is rebuilt from scratch on every drop-down, so profiles added or removed
			// since the last opening appear, and the browse entry always stays last.
			cb.Items.Clear();

			foreach( var 	оПрофиль		in ВходDialog.списокПрофилейВКаталоге() )
			{
				if( оПрофиль != главнаяФорма.res_GetString( StringConsts.ЛОКАЛЬНЫЙ_ПОЛЬЗОВАТЕЛЬ ) )
				{
					cb.Items.Add( оПрофиль );
				}
			}
			cb.Items.Add( "<Обзор...>" );
		}

		private void
		buttonОтмена_Click( object sender, EventArgs e )
		{
			Закрыть();
		}

		private void
		имя_SelectedIndexChanged( object sender, EventArgs e )
		{
			var cb = (ComboBox)sender;
			if( (string)cb.SelectedItem == "<Обзор...>" )
			{
				var sfd = new System.Windows.Forms.SaveFileDialog
				{
					Title = "Сохранить профиль",
					Filter = "Профиль пользователя (.xml)|*.xml",
					FilterIndex = 1,
					OverwritePrompt = false
				};
				// On cancel the selection goes back to index 0, which is the first profile, or the
				// browse entry itself when no profiles are listed.
				if( sfd.ShowDialog() == DialogResult.OK )
				{
					var fname = sfd.FileName;
					СохранятьВПользовательскуюПапку = true;
					ФайлВыбранныйПользователемДляСохранения = fname;
					dialogResult = DialogResult.OK;
					this.Закрыть();
				}
				else
					cb.SelectedIndex = 0;

			}
		}
	}
}
