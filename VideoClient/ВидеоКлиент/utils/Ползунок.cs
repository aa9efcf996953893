using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// The player's slider over one day: the records of the day drawn as coloured pieces (by
	/// priority: plain, motion, alarm, analytics), a second colouring for the selected object, and
	/// the thumb at the time shown. Dragging the thumb reports each move; releasing it reports the
	/// new time.
	/// </summary>
	public class Ползунок : UserControl
	{
		public enum ПозицияType
		{
			неИзменять,
			вНачало,
			вКонец,
		}

		private const int СекундВСутках = 24 * 60 * 60;
		private static readonly Color[] цветаПриоритетов = { Color.SteelBlue, Color.Orange, Color.Red, Color.MediumPurple };

		private readonly List<RecordPiece> маркеры = new List<RecordPiece>();
		private readonly List<RecordPiece> маркеры2 = new List<RecordPiece>();
		private DateTime дата = DateTime.Today;
		private int value;
		private bool тащим;

		/// <summary>
		/// The thumb was moved by the user and let go (or moved to a time on request); the event's
		/// NewValue is the server's time index of the thumb.
		/// </summary>
		public event ScrollEventHandler ПеремещениеБегунка;

		/// <summary>The thumb is being dragged.</summary>
		public event ScrollEventHandler ПеремещениеБегункаБезОтпусканияКнопки;

		public Ползунок()
		{
			DoubleBuffered = true;
			Height = 39;
		}

		/// <summary>The day the slider shows.</summary>
		public DateTime Дата
		{
			get => дата;
			set
			{
				дата = value.Date;
				Invalidate();
			}
		}

		/// <summary>The thumb's position: seconds since the day's start.</summary>
		[DefaultValue(0)]
		public int Value
		{
			get => value;
			set
			{
				this.value = Math.Max(0, Math.Min(СекундВСутках - 1, value));
				Invalidate();
			}
		}

		/// <summary>The time at the thumb.</summary>
		public DateTime Время => дата.AddSeconds(value);

		/// <summary>The time at the thumb as the server's time index.</summary>
		public uint ВремяIdx => (uint)global::Utils.TimeConverter.time2timeIndex(Время);

		/// <summary>The start of the day's first record (zero without records).</summary>
		public TimeSpan НачалоЗаписей => TimeSpan.FromSeconds(маркеры.Count == 0 ? 0 : маркеры.Min(m => m.Start));

		/// <summary>The end of the day's last record (zero without records).</summary>
		public TimeSpan КонецЗаписей => TimeSpan.FromSeconds(маркеры.Count == 0 ? 0 : маркеры.Max(m => m.End));

		/// <summary>The thumb stands at (or after) the end of the day's records.</summary>
		public bool СтоимВКонце => маркеры.Count > 0 && value >= маркеры.Max(m => m.End);

		/// <summary>Back to the start: no records, the thumb at the day's start.</summary>
		public void Init()
		{
			маркеры.Clear();
			маркеры2.Clear();
			value = 0;
			Invalidate();
		}

		/// <summary>Puts the thumb at the time (and its day) without reporting a move.</summary>
		public void установитьНаВремя(DateTime время)
		{
			дата = время.Date;
			Value = (int)время.TimeOfDay.TotalSeconds;
		}

		/// <summary>Moves the thumb to the time of the day and reports the move.</summary>
		public void промотатьНаВремя(TimeSpan время)
		{
			Value = (int)время.TotalSeconds;
			ПеремещениеБегунка?.Invoke(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, (int)ВремяIdx));
		}

		/// <summary>Moves the thumb to the start or the end of the day's records.</summary>
		public void передвинуть(ПозицияType позиция)
		{
			if (позиция == ПозицияType.вНачало)
				Value = (int)НачалоЗаписей.TotalSeconds;
			else if (позиция == ПозицияType.вКонец)
				Value = (int)КонецЗаписей.TotalSeconds;
		}

		public void добавитьМаркер(RecordPiece запись)
		{
			маркеры.Add(запись);
		}

		public void убратьВсеМаркеры()
		{
			маркеры.Clear();
			Invalidate();
		}

		/// <summary>The second colouring (records of the selected object).</summary>
		public void добавитьМаркер2(RecordPiece запись)
		{
			маркеры2.Add(запись);
		}

		public void убратьВсеМаркеры2()
		{
			маркеры2.Clear();
			Invalidate();
		}

		/// <summary>Cuts the span of the record out of the second colouring.</summary>
		public void отсечениеРаскраски2(RecordPiece запись)
		{
			for (int i = маркеры2.Count - 1; i >= 0; i--)
			{
				var m = маркеры2[i];
				if (m.End <= запись.Start || m.Start >= запись.End)
					continue;
				маркеры2.RemoveAt(i);
				if (m.Start < запись.Start)
					маркеры2.Add(new RecordPiece { Start = m.Start, Duration = запись.Start - m.Start, Priority = m.Priority });
				if (m.End > запись.End)
					маркеры2.Add(new RecordPiece { Start = запись.End, Duration = m.End - запись.End, Priority = m.Priority });
			}
		}

		public void раскраска2_Refresh()
		{
			Invalidate();
		}

		private int вПиксели(int секунды) => (int)((long)секунды * Math.Max(1, ClientSize.Width - 1) / СекундВСутках);

		private int вСекунды(int x) => (int)((long)Math.Max(0, Math.Min(ClientSize.Width - 1, x)) * СекундВСутках / Math.Max(1, ClientSize.Width - 1));

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var g = e.Graphics;
			var полоса = new Rectangle(0, ClientSize.Height / 3, ClientSize.Width, ClientSize.Height / 3);
			g.FillRectangle(SystemBrushes.ControlLight, полоса);
			foreach (var m in маркеры)
				using (var кисть = new SolidBrush(цветаПриоритетов[Math.Min(m.Priority, 3u)]))
					g.FillRectangle(кисть, вПиксели(m.Start), полоса.Top, Math.Max(1, вПиксели(m.End) - вПиксели(m.Start)), полоса.Height);
			foreach (var m in маркеры2)
				g.FillRectangle(Brushes.LimeGreen, вПиксели(m.Start), полоса.Bottom, Math.Max(1, вПиксели(m.End) - вПиксели(m.Start)), 4);
			for (int час = 0; час <= 24; час += 3)
			{
				var x = вПиксели(Math.Min(час * 3600, СекундВСутках - 1));
				g.DrawLine(SystemPens.ControlDark, x, полоса.Top - 3, x, полоса.Top);
			}
			var бегунок = вПиксели(value);
			g.FillRectangle(SystemBrushes.ControlText, бегунок - 1, 0, 3, ClientSize.Height);
			g.DrawString(Время.ToString("dd.MM.yyyy HH:mm:ss"), Font, SystemBrushes.ControlText, 2, 0);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			тащим = true;
			Capture = true;
			Value = вСекунды(e.X);
			ПеремещениеБегункаБезОтпусканияКнопки?.Invoke(this, new ScrollEventArgs(ScrollEventType.ThumbTrack, (int)ВремяIdx));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!тащим)
				return;
			Value = вСекунды(e.X);
			ПеремещениеБегункаБезОтпусканияКнопки?.Invoke(this, new ScrollEventArgs(ScrollEventType.ThumbTrack, (int)ВремяIdx));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!тащим)
				return;
			тащим = false;
			Capture = false;
			Value = вСекунды(e.X);
			ПеремещениеБегунка?.Invoke(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, (int)ВремяIdx));
		}
	}
}
