using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;

namespace Alrelin.Common.Controls
{
	/// <summary>
	/// Shown by FormDominationBase.BeforeStart while it polls the Hasp key again after a failed check.
	/// </summary>
	public class HaspCheckForm : Form
	{
		private Label labelMessage;

		public HaspCheckForm()
		{
			this.labelMessage = new Label();
			this.labelMessage.Dock = DockStyle.Fill;
			this.labelMessage.TextAlign = ContentAlignment.MiddleCenter;
			this.labelMessage.Text = "Проверка ключа защиты Hasp...";
			this.ClientSize = new Size(320, 80);
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = App.Name;
		}
	}
}
