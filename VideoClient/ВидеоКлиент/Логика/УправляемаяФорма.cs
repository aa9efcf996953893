using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// The program's top-level window: it holds the client form (главнаяФорма) and hands the
	/// client's logic the window operations through IУправляемаяФорма.
	/// </summary>
	public class УправляемаяФорма : Form, IУправляемаяФорма
	{
		public delegate void MovingSizingHandler(Rectangle bounds);
		public delegate void IsIconicChangedHandler(bool isIconic);

		public event MovingSizingHandler MovingSizing;
		public event IsIconicChangedHandler IsIconicChanged;
		public event Action<bool> TopMostChanged;

		private bool isIconic;
		private bool queryEndSession;

		public УправляемаяФорма()
		{
			Text = StringConsts.DominationTitleOriginal;
			Size = new Size(1024, 768);
			StartPosition = FormStartPosition.CenterScreen;
			KeyPreview = true;
			// The session's end closes the window for good (the client does not go to the tray).
			Microsoft.Win32.SystemEvents.SessionEnding += (sender, e) => queryEndSession = true;
		}

		private TProject проект;

		/// <summary>
		/// The project the client works in; the program sets it after start. The window takes its
		/// place, size and maximized state from the user's settings and gives them back on closing.
		/// </summary>
		public TProject Проект
		{
			get => проект;
			set
			{
				проект = value;
				var установки = проект?.GetПользовательскиеУстановки();
				if (установки == null)
					return;
				if (!установки.РазмерОкна.IsEmpty)
				{
					StartPosition = FormStartPosition.Manual;
					Bounds = new Rectangle(установки.ПоложениеОкна, установки.РазмерОкна);
				}
				if (установки.Maximized)
					WindowState = FormWindowState.Maximized;
			}
		}

		/// <summary>
		/// Where the window reports the faults of its own operations.
		/// </summary>
		public ILogSystem LogSystem { get; set; }

		public bool QueryEndSession => queryEndSession;

		public new bool TopMost
		{
			get => base.TopMost;
			set
			{
				if (base.TopMost == value)
					return;
				base.TopMost = value;
				TopMostChanged?.Invoke(value);
			}
		}

		public void Restore() => WindowState = FormWindowState.Normal;

		public void Minimaze() => WindowState = FormWindowState.Minimized;

		public void Maximaze() => WindowState = FormWindowState.Maximized;

		public void resize(Rectangle bounds)
		{
			if (WindowState != FormWindowState.Normal)
				WindowState = FormWindowState.Normal;
			Bounds = bounds;
		}

		/// <summary>
		/// The window's place goes into the user's settings before the client (Closing) saves its
		/// project.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			var установки = проект?.GetПользовательскиеУстановки();
			if (установки != null)
			{
				установки.Maximized = WindowState == FormWindowState.Maximized;
				var обычные = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
				установки.ПоложениеОкна = обычные.Location;
				установки.РазмерОкна = обычные.Size;
				проект.SetПользовательскиеУстановки(установки);
			}
			base.OnClosing(e);
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			MovingSizing?.Invoke(Bounds);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			var iconic = WindowState == FormWindowState.Minimized;
			if (iconic != isIconic)
			{
				isIconic = iconic;
				IsIconicChanged?.Invoke(iconic);
			}
			MovingSizing?.Invoke(Bounds);
		}
	}
}
