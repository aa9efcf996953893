using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент
{
	/// <summary>The "about" window: the program's title, its version and maker.</summary>
	public class About : Form
	{
		public readonly Label label_Название;
		public readonly Label label_Версия;
		public readonly Label label_Производитель;

		public About()
		{
			Text = "О программе";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(300, 130);
			label_Название = new Label { Text = StringConsts.DominationTitle, Location = new Point(12, 12), Size = new Size(276, 24), Font = new Font(Font.FontFamily, 12F, FontStyle.Bold) };
			label_Версия = new Label { Text = VersionInfo.Instance.ToString(), Location = new Point(12, 44), Size = new Size(276, 20) };
			label_Производитель = new Label { Text = StringConsts.TorlarexTitle, Location = new Point(12, 68), Size = new Size(276, 20) };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(213, 96), Size = new Size(75, 25) };
			AcceptButton = ok;
			CancelButton = ok;
			Controls.AddRange(new Control[] { label_Название, label_Версия, label_Производитель, ok });
		}
	}
}
