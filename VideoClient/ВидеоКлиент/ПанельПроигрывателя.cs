using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Interfaces;
using ВидеоКлиент.utils;

namespace ВидеоКлиент
{
	/// <summary>
	/// The archive player's panel under the object inspector: the day (calendar), the time shown,
	/// the play buttons (back, second and frame steps, forward), the speed and the seconds of a
	/// step, export and sound. Its buttons report to the player (the main form hands them to the
	/// player list); the main toolbar's play buttons mirror them (кнопки).
	/// </summary>
	public class ПанельПроигрывателя : UserControl, IПанельПроигрывателя
	{
		public delegate void StopHandler(object sender, bool isUserCommand);

		public event EventHandler Play;
		public event EventHandler PlayBack;
		public event StopHandler Stop;
		/// <summary>The player stopped (for the ActiveX host).</summary>
		public event EventHandler StopForActiveX;
		public event EventHandler СекНазад;
		public event EventHandler СекВперёд;
		public event EventHandler КадрНазад;
		public event EventHandler КадрВперёд;
		/// <summary>The speed changed; the sender's СкоростьПроигрывателя is the new one.</summary>
		public event EventHandler ИзмененаСкорость;
		/// <summary>The seconds of a step changed.</summary>
		public event Action<int> ИзмененоЧислоСекунд;

		/// <summary>The main toolbar's buttons that follow this panel's.</summary>
		public readonly List<Кнопка> кнопки = new List<Кнопка>();

		private readonly Календарь календарь;
		private readonly Label время;
		public readonly Button button_PlayBack;
		private readonly Button button_СекНазад;
		private readonly Button button_КадрНазад;
		private readonly Button button_КадрВперёд;
		private readonly Button button_СекВперёд;
		public readonly Button PlayButton;
		private readonly Button button_Export;
		private readonly Button button_Sound;
		private readonly NumericUpDown скорость;
		private readonly NumericUpDown секундШага;

		public ПанельПроигрывателя()
		{
			календарь = new Календарь { Dock = DockStyle.Top };
			время = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericMonospace, 10F, FontStyle.Bold) };
			var кнопкиПлеера = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30, WrapContents = false };
			button_PlayBack = кнопка("◄", "Воспроизведение назад", (s, e) => PerformButtonPlayBackClick());
			button_СекНазад = кнопка("«", "На секунды назад", (s, e) => шаг(СекНазад));
			button_КадрНазад = кнопка("‹", "Кадр назад", (s, e) => шаг(КадрНазад));
			button_КадрВперёд = кнопка("›", "Кадр вперёд", (s, e) => шаг(КадрВперёд));
			button_СекВперёд = кнопка("»", "На секунды вперёд", (s, e) => шаг(СекВперёд));
			PlayButton = кнопка("►", "Воспроизведение", (s, e) => PerformButtonPlayClick());
			кнопкиПлеера.Controls.AddRange(new Control[] { button_PlayBack, button_СекНазад, button_КадрНазад, button_КадрВперёд, button_СекВперёд, PlayButton });

			var настройки = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30, WrapContents = false };
			скорость = new NumericUpDown { Minimum = 1, Maximum = 16, Value = 1, Width = 34 };
			скорость.ValueChanged += (s, e) => ИзмененаСкорость?.Invoke(this, EventArgs.Empty);
			секундШага = new NumericUpDown { Minimum = 0, Maximum = 3600, Value = 0, Width = 44 }; // 0: every frame (the players' skipsec at start)
			секундШага.ValueChanged += (s, e) => ИзмененоЧислоСекунд?.Invoke((int)секундШага.Value);
			button_Export = кнопка("Э", "Экспорт", (s, e) => menuItem_Экспорт_Click?.Invoke(this, e));
			button_Sound = кнопка("З", "Звук", (s, e) => toolBarButton_Sound_Click?.Invoke(this, e));
			настройки.Controls.AddRange(new Control[] { new Label { Text = "x", AutoSize = true }, скорость, new Label { Text = "сек", AutoSize = true }, секундШага, button_Export, button_Sound });

			Controls.Add(настройки);
			Controls.Add(кнопкиПлеера);
			Controls.Add(время);
			Controls.Add(календарь);
			очиститьВремя();
		}

		private Button кнопка(string текст, string подсказка, EventHandler click)
		{
			var button = new Button { Text = текст, Width = 28, Height = 24 };
			button.Click += click;
			new ToolTip().SetToolTip(button, подсказка);
			return button;
		}

		public CommonControls.Interfaces.IКалендарь Календарь => календарь;

		/// <summary>The slider of the day the panel plays.</summary>
		public Ползунок Ползунок { get; set; }

		public bool IsPlaying { get; private set; }

		public bool IsPlayingBack { get; private set; }

		public bool Autoplay { get; set; }

		/// <summary>The speed of playing (1 is real time).</summary>
		public int СкоростьПроигрывателя
		{
			get => (int)скорость.Value;
			set => скорость.Value = Math.Max(скорость.Minimum, Math.Min(скорость.Maximum, value));
		}

		public bool button_Export_Enabled
		{
			get => button_Export.Enabled;
			set => button_Export.Enabled = value;
		}

		/// <summary>The export command (the main form's).</summary>
		public EventHandler menuItem_Экспорт_Click { get; set; }

		/// <summary>The sound command (the main form's sound button).</summary>
		public EventHandler toolBarButton_Sound_Click { get; set; }

		/// <summary>Whether the main form's sound button is usable; the panel's follows it.</summary>
		public Func<bool> toolBarButton_Sound_Enabled { get; set; }

		/// <summary>The image of the main form's sound button (sound on or off).</summary>
		public Func<int> toolBarButton_Sound_ImageIndex { get; set; }

		/// <summary>Called when the user plays or steps: the player no longer follows the newest record.</summary>
		public Action СбросМеханизмаПереходаКПоследнейЗаписи { get; set; }

		public void Init()
		{
			stop();
			очиститьВремя();
		}

		public void PerformButtonPlayClick()
		{
			if (IsPlaying)
			{
				stop(true);
				return;
			}
			if (IsPlayingBack)
				stop(true);
			СбросМеханизмаПереходаКПоследнейЗаписи?.Invoke();
			IsPlaying = true;
			Play?.Invoke(this, EventArgs.Empty);
			обновитьКнопки();
		}

		public void PerformButtonPlayBackClick()
		{
			if (IsPlayingBack)
			{
				stop(true);
				return;
			}
			if (IsPlaying)
				stop(true);
			СбросМеханизмаПереходаКПоследнейЗаписи?.Invoke();
			IsPlayingBack = true;
			PlayBack?.Invoke(this, EventArgs.Empty);
			обновитьКнопки();
		}

		public void PerformButtonSecBackClick() => шаг(СекНазад);
		public void PerformButtonSecForwardClick() => шаг(СекВперёд);
		public void PerformButtonFrameBackClick() => шаг(КадрНазад);
		public void PerformButtonFrameForwardClick() => шаг(КадрВперёд);

		/// <summary>A step ends the playing: the players step from the time shown and hold (a stop first would have the players'
		/// list drop what comes for a while, the step too).</summary>
		private void шаг(EventHandler событие)
		{
			if (IsPlaying || IsPlayingBack)
			{
				IsPlaying = IsPlayingBack = false;
				StopForActiveX?.Invoke(this, EventArgs.Empty);
				обновитьКнопки();
			}
			СбросМеханизмаПереходаКПоследнейЗаписи?.Invoke();
			событие?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Stops the playing (not by the user).</summary>
		public void stop()
		{
			stop(false);
		}

		private void stop(bool isUserCommand)
		{
			if (!IsPlaying && !IsPlayingBack)
				return;
			IsPlaying = false;
			IsPlayingBack = false;
			Stop?.Invoke(this, isUserCommand);
			StopForActiveX?.Invoke(this, EventArgs.Empty);
			обновитьКнопки();
		}

		/// <summary>The seconds of a step (from the ActiveX host).</summary>
		public void setSkipSec(int секунд)
		{
			секундШага.Value = Math.Max(секундШага.Minimum, Math.Min(секундШага.Maximum, секунд));
		}

		/// <summary>Shows the day and the time, and opens that day.</summary>
		public void установитьДату(DateTime дата)
		{
			Ползунок?.установитьНаВремя(дата);
			// A time of the day shown is only a seek: the day is chosen (and its records asked for) when it changes.
			if (календарь.Дата != дата.Date)
				календарь.Дата = дата.Date;
			// The players go to that time: the slider reports the move (the form rewinds the players on it).
			Ползунок?.промотатьНаВремя(дата.TimeOfDay);
			ПоказатьВремя(дата);
		}

		/// <summary>The player went on to another day: the calendar shows it.</summary>
		public void перешлиНаДругойДень(DateTime дата)
		{
			календарь.установитьДату(дата);
		}

		public void очиститьВремя()
		{
			время.Text = "--:--:--";
		}

		public void ПоказатьВремя(DateTime время)
		{
			this.время.Text = время.ToString("HH:mm:ss");
		}

		/// <summary>The play buttons show the state; the mirrored buttons follow.</summary>
		private void обновитьКнопки()
		{
			PlayButton.Text = IsPlaying ? "■" : "►";
			button_PlayBack.Text = IsPlayingBack ? "■" : "◄";
			if (toolBarButton_Sound_Enabled != null)
				button_Sound.Enabled = toolBarButton_Sound_Enabled();
			if (toolBarButton_Sound_ImageIndex != null)
				button_Sound.ImageIndex = toolBarButton_Sound_ImageIndex();
			foreach (var кнопка in кнопки)
				кнопка.Update();
		}
	}
}
