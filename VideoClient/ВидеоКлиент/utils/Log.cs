using System;
using System.Drawing;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// The client's events window at the bottom of the main form: the newest events on top (time,
	/// kind, source, text). An error or alarm shows the window unless it is to stay hidden. In the
	/// simple mode only the time and the text are shown.
	/// </summary>
	public class Log : UserControl
	{
		/// <summary>What the window knows of an event as it is added.</summary>
		public class КонтекстДобавленияСобытия
		{
			public КонтекстДобавленияСобытия(bool показано)
			{
				Показано = показано;
			}

			/// <summary>The event went into the list (it was not filtered out).</summary>
			public bool Показано { get; }
		}

		public delegate void ClientLogHandler(Событие событие, КонтекстДобавленияСобытия контекст);

		/// <summary>An event of the client was added.</summary>
		public event ClientLogHandler OnClientLog;

		public delegate void ServerLogHandler(ВидеоКлиент.Imp.СобытиеЖурнала событие, КонтекстДобавленияСобытия контекст);

		/// <summary>A record of a server's journal was added.</summary>
		public event ServerLogHandler OnServerLog;

		/// <summary>The most events the list keeps; the oldest go first.</summary>
		public const int МаксимумСобытий = 1000;

		private readonly ListView список;
		private readonly ColumnHeader колонкаТипа;
		private readonly ColumnHeader колонкаИсточника;
		private bool simpleMode;

		/// <summary>The log's own keep-ratio button (its height follows the form's).</summary>
		public readonly CheckBox button_KeepRatio;

		public Log()
		{
			список = new ListView
			{
				Dock = DockStyle.Fill,
				View = View.Details,
				FullRowSelect = true,
				HeaderStyle = ColumnHeaderStyle.Nonclickable,
			};
			список.Columns.Add("Время", 130);
			колонкаТипа = список.Columns.Add("Тип", 110);
			колонкаИсточника = список.Columns.Add("Источник", 140);
			список.Columns.Add("Событие", 600);
			button_KeepRatio = new CheckBox
			{
				Appearance = Appearance.Button,
				Dock = DockStyle.Right,
				Width = 40,
				Text = "1:1",
				Font = new Font("Courier New", 8F),
			};
			список.DoubleClick += (sender, e) =>
			{
				if (ViewManager == null || список.SelectedItems.Count == 0)
					return;
				var маркер = (список.SelectedItems[0].Tag as Событие)?.МаркерИсточника;
				if (маркер != null && маркер.Тип == ТипИсточникаEnum.video)
					ViewManager.добавитьКамеруВВиртуальныйВид(маркер.Host, маркер.Номер, null);
			};
			Controls.Add(список);
			Controls.Add(button_KeepRatio);
		}

		/// <summary>One icon an event kind (index = the kind's number): red for errors and alarms, blue for the rest.</summary>
		public static readonly ImageList internalImageList = создатьЗначкиТипов();

		private static ImageList создатьЗначкиТипов()
		{
			var list = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
			int max = 0;
			foreach (int v in Enum.GetValues(typeof(ТипСобытияEnum)))
				max = Math.Max(max, v);
			for (int i = 0; i <= max; i++)
			{
				var bmp = new Bitmap(16, 16);
				using (var g = Graphics.FromImage(bmp))
				using (var brush = new SolidBrush(важное((ТипСобытияEnum)i) ? Color.Red : Color.SteelBlue))
					g.FillEllipse(brush, 2, 2, 12, 12);
				list.Images.Add(bmp);
			}
			return list;
		}

		/// <summary>The window stays hidden even when an error or alarm comes.</summary>
		public bool ОставатьсяНевидимым { get; set; }

		/// <summary>Only the time and the text of the events are shown.</summary>
		public bool SimpleMode
		{
			get => simpleMode;
			set
			{
				simpleMode = value;
				колонкаТипа.Width = value ? 0 : 110;
				колонкаИсточника.Width = value ? 0 : 140;
			}
		}

		/// <summary>Events below this kind are not listed (unless DebugVisible).</summary>
		public ТипСобытияEnum ПорогЗначимостиСобытий { get; set; } = ТипСобытияEnum.СобытиеВСистеме;

		/// <summary>Events below the threshold are listed too (greyed).</summary>
		public bool DebugVisible { get; set; }

		/// <summary>Each event's text ends with a short hash of it, so repeats can be told at a glance.</summary>
		public bool AppendHash { get; set; }

		/// <summary>Opens a camera of an event (double click) in a virtual view.</summary>
		public IViewManager ViewManager { get; set; }

		/// <summary>Adds the client's event (on the window's thread).</summary>
		public void добавитьСобытие(Событие событие)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				BeginInvoke(new Action<Событие>(добавитьСобытие), событие);
				return;
			}
			var значимое = событие.ТипСобытия >= ПорогЗначимостиСобытий || событие.ТипСобытия == ТипСобытияEnum.НетСобытия;
			var показать = значимое || DebugVisible;
			// Before the window has its handle (TimeSync's waits hidden in the tray) InvokeRequired is false on every thread, and
			// the network threads' events came beside the start's own: one at a time, so that no two threads fill the list at once.
			if (показать)
			lock (список)
			{
				var источник = событие.МаркерИсточника == null ? string.Empty : событие.МаркерИсточника.Host + " " + событие.МаркерИсточника.Номер;
				var текст = AppendHash ? событие.Описание + " #" + (событие.Описание ?? string.Empty).GetHashCode().ToString("X8") : событие.Описание;
				var item = new ListViewItem(new[] { событие.Дата.ToString("dd.MM.yyyy HH:mm:ss"), событие.ТипСобытия.ToString(), источник, текст }) { Tag = событие };
				if (важное(событие.ТипСобытия))
					item.ForeColor = Color.Red;
				else if (!значимое)
					item.ForeColor = SystemColors.GrayText;
				список.Items.Insert(0, item);
				while (список.Items.Count > МаксимумСобытий)
					список.Items.RemoveAt(список.Items.Count - 1);
				if (важное(событие.ТипСобытия) && !ОставатьсяНевидимым)
					Visible = true;
			}
			var записьЖурнала = событие as ВидеоКлиент.Imp.СобытиеЖурнала;
			if (записьЖурнала != null)
				OnServerLog?.Invoke(записьЖурнала, new КонтекстДобавленияСобытия(показать));
			else
				OnClientLog?.Invoke(событие, new КонтекстДобавленияСобытия(показать));
		}

		/// <summary>The row of the list under the mouse (a double click's row), else the selected one.</summary>
		public static ListViewItem найтиListViewItem(ListView list)
		{
			var p = list.PointToClient(Control.MousePosition);
			var item = list.GetItemAt(p.X, p.Y);
			if (item == null && list.SelectedItems.Count > 0)
				item = list.SelectedItems[0];
			return item;
		}

		public void Очистить()
		{
			список.Items.Clear();
		}

		private static bool важное(ТипСобытияEnum тип)
		{
			switch (тип)
			{
				case ТипСобытияEnum.ОшибкаВСистеме:
				case ТипСобытияEnum.ФатальнаяОшибка:
				case ТипСобытияEnum.ТревогаВСистеме:
				case ТипСобытияEnum.ТревогаНаКамере:
					return true;
				default:
					return false;
			}
		}
	}
}
