using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The account (name and password) of one or several IP cameras. The name shown is the
	/// cameras' common one; on OK the name goes to every camera and the password too when one was
	/// typed (an empty field keeps each camera's password). Subclasses say which account of the
	/// camera it is.
	/// </summary>
	public abstract class УчётнаяЗаписьДиалогBase : ДиалогBase
	{
		protected readonly IPКамера[] камеры;
		protected readonly ILogSystem logSystem;
		protected readonly IДиалогManager диалогManager;
		protected readonly Label label_Text;
		protected readonly TextBox textBox_Имя;
		protected readonly TextBox textBox_Пароль;

		protected УчётнаяЗаписьДиалогBase(IPКамера[] камеры, ILogSystem logSystem, IДиалогManager диалогManager)
		{
			this.камеры = камеры;
			this.logSystem = logSystem;
			this.диалогManager = диалогManager;
			Size = new Size(220, 150);
			label_Text = new Label { Location = new Point(4, 2), Size = new Size(190, 28), Text = "Учётная запись", Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			var закрыть = new Button { Location = new Point(198, 1), Size = new Size(18, 18), Text = "X", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			Controls.Add(new Label { Text = "Имя", Location = new Point(4, 38), Size = new Size(60, 20) });
			textBox_Имя = new TextBox { Location = new Point(66, 36), Size = new Size(150, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			Controls.Add(new Label { Text = "Пароль", Location = new Point(4, 64), Size = new Size(60, 20) });
			textBox_Пароль = new TextBox { Location = new Point(66, 62), Size = new Size(150, 20), UseSystemPasswordChar = true, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			var ok = new Button { Text = "OK", Location = new Point(60, 100), Size = new Size(75, 25) };
			var отмена = new Button { Text = "Отмена", Location = new Point(141, 100), Size = new Size(75, 25) };
			закрыть.Click += (s, e) => Закрыть();
			отмена.Click += (s, e) => Закрыть();
			ok.Click += (s, e) =>
			{
				применить();
				dialogResult = DialogResult.OK;
				Закрыть();
			};
			Controls.AddRange(new Control[] { label_Text, закрыть, textBox_Имя, textBox_Пароль, ok, отмена });
			var имена = камеры.Select(к => учётнаяЗапись(к).Имя).Distinct().ToList();
			textBox_Имя.Text = имена.Count == 1 ? имена[0] : string.Empty;
		}

		/// <summary>The camera's account this dialog edits.</summary>
		protected abstract УчётнаяЗаписьBase учётнаяЗапись(IPКамера камера);

		private void применить()
		{
			foreach (var камера in камеры)
			{
				var запись = учётнаяЗапись(камера);
				запись.Имя = textBox_Имя.Text;
				if (textBox_Пароль.Text.Length > 0 && textBox_Имя.Text.Length > 0)
					запись.Пароль = textBox_Пароль.Text;
			}
		}
	}
}
