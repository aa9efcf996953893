using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Поле в виде выпадающего списка, который вместо списка раскрывает любой элемент управления
	/// (Хрень). Свёрнутое поле показывает текст (обычно - что выбрано в Хрени).
	/// Если Хрень не задана, она создаётся при раскрытии через создатьХрень и удаляется при закрытии
	/// через удалитьХрень.
	/// </summary>
	public class ComboBoxСЛюбойХренью : UserControl
	{
		private readonly TextBox textBox;
		private readonly Button button;
		private Control хрень;
		private ToolStripDropDown popup;
		private bool хреньСоздана;

		/// <summary>Просит создать Хрень перед раскрытием (обработчик задаёт свойство Хрень).</summary>
		public event EventHandler создатьХрень;
		/// <summary>Хрень, созданная через создатьХрень, больше не нужна (поле закрылось).</summary>
		public event EventHandler удалитьХрень;
		/// <summary>Поле закрылось: значение в Хрени могло измениться.</summary>
		public event EventHandler ValueChanged;

		public ComboBoxСЛюбойХренью()
		{
			textBox = new TextBox { Dock = DockStyle.Fill, BackColor = SystemColors.Window };
			button = new Button { Dock = DockStyle.Right, Width = 17, Text = "▼", FlatStyle = FlatStyle.System, TabStop = false };
			textBox.Click += (s, e) => { if (textBox.ReadOnly) Раскрыть(); };
			button.Click += (s, e) => Раскрыть();
			Controls.Add(textBox);
			Controls.Add(button);
			Size = new Size(120, 20);
		}

		/// <summary>Элемент управления, показываемый в раскрытом поле.</summary>
		public Control Хрень
		{
			get { return хрень; }
			set { хрень = value; }
		}

		public bool ReadOnly
		{
			get { return textBox.ReadOnly; }
			set
			{
				textBox.ReadOnly = value;
				textBox.BackColor = BackColor;
			}
		}

		public override string Text
		{
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			textBox.BackColor = BackColor;
		}

		/// <summary>Раскрывает поле: Хрень шириной с поле показывается под ним.</summary>
		public void Раскрыть()
		{
			if (popup != null)
				return;
			if (хрень == null && создатьХрень != null)
			{
				создатьХрень(this, EventArgs.Empty);
				хреньСоздана = хрень != null;
			}
			if (хрень == null)
				return;
			хрень.Width = Width;
			var host = new ToolStripControlHost(хрень) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = хрень.Size };
			popup = new ToolStripDropDown { Padding = Padding.Empty };
			popup.Items.Add(host);
			popup.Closed += popup_Closed;
			popup.Show(this, new Point(0, Height));
			хрень.Focus();
		}

		private void popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			var p = popup;
			popup = null;
			p.Closed -= popup_Closed;
			p.Items.Clear();
			// The host leaves the control parented to the drop-down: take it back before disposing it.
			if (хрень != null && хрень.Parent == p)
				хрень.Parent = null;
			p.Dispose();
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
			if (хреньСоздана)
			{
				if (удалитьХрень != null)
					удалитьХрень(this, EventArgs.Empty);
				хрень = null;
				хреньСоздана = false;
			}
		}
	}
}
