/*
 * Drop-down editor for a sound file path: a text box with a browse button docked on its right,
 * whose click opens a file dialog filtered to WAV files. The editor service and the text box are
 * kept in fields so the click handler, which runs while the drop-down is open, can reach them, and
 * each EditValue call replaces both. The text box contents become the new value.
 */
using ВидеоКлиент.Imp;
using System;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using vi;

namespace ВидеоКлиент.utils.Editors
{
	public class ВыборWavФайлаEditor : UITypeEditor
	{
		private IWindowsFormsEditorService edSvc = null;
		private TextBox textBox = null;

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}


		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider , object value)
		{
			var log = (ILogSystem) provider.GetService( typeof( ILogSystem));
			
			edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService));
    		if( edSvc == null) return value;

			var browseButton = new Button();
			
			browseButton.BackColor = SystemColors.Control ;
			browseButton.Tag = edSvc;
			browseButton.Dock = DockStyle.Right ;
			browseButton.Text = "…";
			browseButton.SizeChanged += new EventHandler(browseButton_SizeChanged);
			browseButton.Click += new EventHandler( browseButton_Click);
			
			textBox = new TextBox();
			textBox.Controls.Add( browseButton);
			
			if( value != null)
				textBox.Text = value.ToString();
			
			edSvc.DropDownControl( textBox);
			return textBox.Text;
		}

		/// <summary>
		/// Setting the width to the height keeps the button square whatever height docking gives
		/// it.
		/// </summary>
		private void browseButton_SizeChanged( object sender, EventArgs e)
		{
			(sender as Button).Width = (sender as Button).Height;
		}

		private void browseButton_Click( object sender, EventArgs e)
		{
			var dlg = new OpenFileDialog();
			dlg.Title = "Выбирете файл со звуком, который будет воспроизводится при возникновении события.";
			dlg.DefaultExt = "wav";
			dlg.Filter = "Аудиозаписи (*.wav)|*.wav|Все файлы|*.*";
			// Seeding the dialog with the current text opens it at the path already typed.
			dlg.FileName = textBox.Text;

			// On cancel the text box keeps its previous text.
			if( dlg.ShowDialog( edSvc as IWin32Window) == DialogResult.OK)
				textBox.Text = dlg.FileName;
		}
	}
}
