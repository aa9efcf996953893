using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Поле в виде выпадающего списка, который вместо списка раскрывает любой элемент управления
	/// (Хрень). Свёрнутое поле показывает текст (обычно - что выбрано в Хрени).
	/// Если Хрень не задана, она создаётся при раскрытии через создатьХрень и удаляется при закрытии
	/// через удалитьХрень. Поле, которое само показано выпадающим (редактор свойства отдаёт его в
	/// окно выпадающего списка), сразу показывает Хрень под текстом.
	/// </summary>
	public class ComboBoxСЛюбойХренью : UserControl
	{
		private readonly TextBox textBox;
		private readonly Button button;
		private Control хрень;
		private ToolStripDropDown popup;
		private bool хреньСоздана;
		private bool развёрнуто;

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

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// The drop-down window of a property editor is a form of its own: there the field is
			// the drop-down itself and shows its control at once.
			if (Parent is Form && !развёрнуто)
				развернутьНаМесте();
			else if (Parent == null && развёрнуто)
				свернутьНаМесте();
		}

		private void развернутьНаМесте()
		{
			if (хрень == null && создатьХрень != null)
			{
				создатьХрень(this, EventArgs.Empty);
				хреньСоздана = хрень != null;
			}
			if (хрень == null)
				return;
			развёрнуто = true;
			button.Visible = false;
			textBox.Dock = DockStyle.Top;
			хрень.Location = new Point(0, textBox.Height);
			хрень.Width = Width;
			хрень.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			хрень.Resize += хрень_Resize;
			Controls.Add(хрень);
			хрень_Resize(хрень, EventArgs.Empty);
		}

		private void хрень_Resize(object sender, EventArgs e)
		{
			Height = textBox.Height + хрень.Height;
		}

		private void свернутьНаМесте()
		{
			развёрнуто = false;
			if (хрень != null)
			{
				хрень.Resize -= хрень_Resize;
				Controls.Remove(хрень);
			}
			textBox.Dock = DockStyle.Fill;
			button.Visible = true;
			закрыто();
		}

		/// <summary>Раскрывает поле: Хрень шириной с поле показывается под ним.</summary>
		public void Раскрыть()
		{
			if (popup != null || развёрнуто)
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
			закрыто();
		}

		/// <summary>The control was shown and is put away: the value may have changed.</summary>
		private void закрыто()
		{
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
