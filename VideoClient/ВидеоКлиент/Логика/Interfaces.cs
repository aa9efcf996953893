/*
 * Lets the client logic drive a top-level window through an interface rather than a concrete form:
 * text, geometry, window state, visibility and z-order, plus notifications for closing, moving,
 * sizing, keys, minimizing and top-most changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Domination.VideoOutput;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	#region УправляемаяФорма

	/// <summary>
	/// Интерфейс формы с точкой входа в логику.
	/// </summary>
	public interface IУправляемаяФорма
	{
		#region properties

		string	 Text { get; set; }
		Size	 Size { get; set; }
		Point	 Location { get; set; }
		FormWindowState WindowState { set; get; }
		FormBorderStyle FormBorderStyle { set; }
		
		bool KeyPreview { get; set; }
        bool Visible { get; }
		bool TopMost { get; set; }
		bool QueryEndSession { get; }
		Icon Icon { get; }

		#endregion properties

		#region methods

		void Activate();
		void Restore();
		void Minimaze();
		void Maximaze();
		void Show();
		void Hide();
		void resize(Rectangle bounds);
		void Close();

		#endregion methods

		#region events

        /// <summary>
        /// Subscribers can set Cancel on the event arguments to stop the window from closing.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Closing;
		event EventHandler Move;
		event EventHandler Resize;
		event УправляемаяФорма.MovingSizingHandler MovingSizing;
		event KeyEventHandler KeyDown;
		event KeyEventHandler KeyUp;
        event УправляемаяФорма.IsIconicChangedHandler IsIconicChanged;
        event Action<bool> TopMostChanged;

		#endregion events
	}

    /// <summary>
    /// The ref flag passes through each subscribed handler in turn, so any handler can mark the
    /// selection as handled for the caller.
    /// </summary>
    public delegate void StartRectangleSelectionHandler(IVideoCell cell, ref bool processed);

	#endregion УправляемаяФорма
}
