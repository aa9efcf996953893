using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ВидеоКлиент
{
	/// <summary>
	/// Окно мастера: показывает по одному кадру (заголовок, описание, картинка) и кнопки кадра.
	/// Кнопка кадра - пара (текст, действие); действие получает мастер и само переходит к другому
	/// кадру (SetFrame) или закрывает его.
	/// </summary>
	public class WizardForm : Form
	{
		/// <summary>Один шаг мастера. Кнопка, которой не задано значение, не показывается.</summary>
		public class Frame
		{
			public string Title { get; set; }
			public string Description { get; set; }
			public Image Image { get; set; }
			public Tuple<string, Func<WizardForm, Task>> ButtonNext { get; set; }
			public Tuple<string, Func<WizardForm, Task>> ButtonComplete { get; set; }
			public Tuple<string, Func<WizardForm, Task>> ButtonCancel { get; set; }
		}

		private readonly Label labelTitle;
		private readonly Label labelDescription;
		private readonly PictureBox pictureBox;
		private readonly Button buttonNext;
		private readonly Button buttonComplete;
		private readonly Button buttonCancel;
		private Frame frame;
		private bool waiting;

		public WizardForm()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(520, 340);
			pictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(160, 280), SizeMode = PictureBoxSizeMode.Zoom };
			labelTitle = new Label { Location = new Point(184, 12), Size = new Size(324, 28), Font = new Font(Font.FontFamily, 11F, FontStyle.Bold) };
			labelDescription = new Label { Location = new Point(184, 48), Size = new Size(324, 244) };
			buttonNext = new Button { Location = new Point(184, 303), Size = new Size(104, 25) };
			buttonComplete = new Button { Location = new Point(294, 303), Size = new Size(104, 25) };
			buttonCancel = new Button { Location = new Point(404, 303), Size = new Size(104, 25) };
			buttonNext.Click += (s, e) => нажата(frame.ButtonNext);
			buttonComplete.Click += (s, e) => нажата(frame.ButtonComplete);
			buttonCancel.Click += (s, e) => нажата(frame.ButtonCancel);
			Controls.AddRange(new Control[] { pictureBox, labelTitle, labelDescription, buttonNext, buttonComplete, buttonCancel });
		}

		/// <summary>Заголовок окна мастера.</summary>
		public string FormTitle
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>Текст кнопки «Далее» текущего кадра (например, для обратного отсчёта).</summary>
		public string ButtonNextText
		{
			get { return buttonNext.Text; }
			set { buttonNext.Text = value; }
		}

		/// <summary>Показывает кадр: его тексты, картинку и только заданные в нём кнопки.</summary>
		public void SetFrame(Frame frame)
		{
			this.frame = frame;
			labelTitle.Text = frame.Title;
			labelDescription.Text = frame.Description;
			pictureBox.Image = frame.Image;
			показатьКнопку(buttonNext, frame.ButtonNext);
			показатьКнопку(buttonComplete, frame.ButtonComplete);
			показатьКнопку(buttonCancel, frame.ButtonCancel);
		}

		/// <summary>Начало долгой операции: кнопки и закрытие окна недоступны до StopWait.</summary>
		public void StartWait()
		{
			waiting = true;
			UseWaitCursor = true;
			buttonNext.Enabled = buttonComplete.Enabled = buttonCancel.Enabled = false;
		}

		public void StopWait()
		{
			waiting = false;
			UseWaitCursor = false;
			buttonNext.Enabled = buttonComplete.Enabled = buttonCancel.Enabled = true;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (waiting && e.CloseReason == CloseReason.UserClosing)
				e.Cancel = true;
			base.OnFormClosing(e);
		}

		private static void показатьКнопку(Button button, Tuple<string, Func<WizardForm, Task>> кнопка)
		{
			button.Visible = кнопка != null;
			if (кнопка != null)
				button.Text = кнопка.Item1;
		}

		private async void нажата(Tuple<string, Func<WizardForm, Task>> кнопка)
		{
			if (кнопка != null)
				await кнопка.Item2(this);
		}
	}
}
