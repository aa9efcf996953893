/*
 * Builds a folder-choosing form from a caption label, a path box and three buttons. The browse
 * button opens a FolderBrowserDialog that starts at the typed path and shows the same caption. OK
 * closes with DialogResult.OK only once Directory.Exists accepts the path, and Cancel closes
 * without setting dialogResult. A derived dialog reads Путь in its own Закрыть.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Choosing a folder inside the main form: the folder's path, typed or picked; OK only for a
	/// folder that exists.
	/// </summary>
	public class ВыборКаталогаДиалог : CommonControls.Dialogs.ДиалогBase
	{
		private readonly ILogSystem logSystem;
		private readonly Label заголовок;
		private readonly TextBox путь;

		public ВыборКаталогаДиалог(ILogSystem logSystem)
		{
			this.logSystem = logSystem;
			Size = new Size(200, 110);
			заголовок = new Label { Dock = DockStyle.Top, Height = 32 };
			путь = new TextBox { Location = new Point(4, 36), Size = new Size(160, 20), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
			var обзор = new Button { Text = "...", Location = new Point(168, 34), Size = new Size(28, 23), Anchor = AnchorStyles.Right | AnchorStyles.Top };
			обзор.Click += (s, e) =>
			{
				// The typed text seeds the browser, and its choice replaces the text only when the
				// browser returns OK.
				using (var browser = new FolderBrowserDialog { SelectedPath = путь.Text, Description = Text })
					if (browser.ShowDialog(this) == DialogResult.OK)
						путь.Text = browser.SelectedPath;
			};
			var ok = new Button { Text = "OK", Location = new Point(40, 70), Size = new Size(75, 25) };
			ok.Click += (s, e) =>
			{
				// An empty or missing path fails this check; it is logged as a user error and the
				// dialog stays open.
				if (!Directory.Exists(путь.Text))
				{
					logSystem.log_добавитьСобытие(new Событие("Указанная папка не существует.", ТипСобытияEnum.ОшибкаПользователя));
					return;
				}
				dialogResult = DialogResult.OK;
				Закрыть();
			};
			var отмена = new Button { Text = "Отмена", Location = new Point(121, 70), Size = new Size(75, 25) };
			// Cancel never sets dialogResult, so it closes without giving OK.
			отмена.Click += (s, e) => Закрыть();
			Controls.AddRange(new Control[] { путь, обзор, ok, отмена, заголовок });
		}

		/// <summary>The caption over the path.</summary>
		public override string Text
		{
			// Text is redirected to the label, so the browser's Description, which is taken from
			// Text, shows the same caption.
			get => заголовок.Text;
			set => заголовок.Text = value;
		}

		public string Путь
		{
			get => путь.Text;
			set => путь.Text = value;
		}
	}
}
