/*
 * A WinForms control that lets the user pick a source (one of the server's video or audio inputs)
 * and two criteria from combo boxes, and converts that choice to and from an ОбъектНастройки.
 * Choosing a source fires a handler that rebuilds the entries allowed in comboBox2 and comboBox3
 * for that kind of source. The Value getter builds a new setting object from the current
 * selection. The setter works the other way: it selects the source from value.Instance.Parent and
 * then the matching criteria.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using Аудиовход = ВидеоКлиент.Imp.Аудиовход;

namespace ВидеоКлиент.utils.Dialogs
{
	public class Видеовход_АргументДиалог : UserControl
	{
		#region дизайнерские компоненты

		/// <summary>
		/// These strings are both the visible combo entries and the keys that the getter and setter
		/// compare against, so renaming one changes both the display and the matching.
		/// </summary>
		public const string ВСЕГДА = "Всегда";
		public const string ДВИЖЕНИЕ = "Движение";
		public const string ТРЕВОГА = "Тревога";
		public const string ЯРКОСТЬ = "Яркость";
		public const string КОНТРАСТ = "Контраст";
		public const string КОМПРЕССИЯ = "Компрессия";
		public const string РАЗРЕШЕНИЕ = "Разрешение";
		public const string ЗАПИСЬ = "Запись";
		public ComboBox comboBox2;
		public ComboBox comboBox3;
		private System.ComponentModel.Container components;
		public ComboBox comboBox_Источник;
		private Panel panel23;

		#endregion

		/// <summary>
		/// Supplies the device lists and the IsPROorHL flag, which decides whether РАЗРЕШЕНИЕ is
		/// offered.
		/// </summary>
		private Сервер сервер;

		public ОбъектНастройки Value
		{
			get
			{
				// Each read builds a fresh object. If no source is selected, or it is neither
				// input type, the getter returns null.
				if (comboBox_Источник.SelectedItem is Видеовход)
					return
						получитьОбъектНастройкиСКамеры((Видеовход) comboBox_Источник.SelectedItem);
				if (comboBox_Источник.SelectedItem is Аудиовход)
					return
						получитьОбъектНастройкиСоЗвука
							((Аудиовход) comboBox_Источник.SelectedItem);
				return null;
			}
			set
			{
				if (value == null)
				{
					if (comboBox_Источник.Items.Count > 0)
						comboBox_Источник.SelectedIndex = 0;
					comboBox2.SelectedItem = ВСЕГДА;
					comboBox3.SelectedItem = КОМПРЕССИЯ;
					return;
				}

				// The source is set before the criteria because a changed source fires the handler
				// that clears and refills comboBox2 and comboBox3. Setting the criteria first
				// would let that refill wipe them.
				object asd = value.Instance.Parent;
				comboBox_Источник.SelectedItem = asd;

				if (asd is Аудиовход)
				{
					comboBox3.SelectedItem = ЗАПИСЬ;
					comboBox2.SelectedItem = ВСЕГДА;
				}
				else if (value is РежимЗаписиВидео_Base)
				{
					comboBox3.SelectedItem = ЗАПИСЬ;
					if (value is РежимЗаписиВидео_Всегда)
						comboBox2.SelectedItem = ВСЕГДА;
					else if (value is РежимЗаписиВидео_Движение)
						comboBox2.SelectedItem = ДВИЖЕНИЕ;
					else if (value is РежимЗаписиВидео_Тревога)
						comboBox2.SelectedItem = ТРЕВОГА;
				}
				else if (value is ОбъектНастройкиИзображения)
				{
					// Brightness and contrast settings do not use comboBox3, so its selection is
					// cleared.
					comboBox3.SelectedIndex = -1;
					if (value is Яркость_ОбъектНастройки)
						comboBox2.SelectedItem = ЯРКОСТЬ;
					else if (value is Контраст_ОбъектНастройки)
						comboBox2.SelectedItem = КОНТРАСТ;
				}
				else
				{
					comboBox3.SelectedItem = value.PropertyName;
					comboBox2.SelectedItem = value.Instance.СтрокаПредставления;
				}
			}
		}

		#region Helper-и

		/// <summary>
		/// Splits at most numParts-1 times, starting from the right. Example: "a.b.c" with {'.'}
		/// and 2 gives ["a.b","c"]. If numParts is 1 or less, or no delimiter is found, fewer parts
		/// come back, down to just [value].
		/// </summary>
		public static string[] SplitFromEnd(string value,
		                                    char[] delemiteds, int numParts)
		{
			var arrayList = new ArrayList();
			while (arrayList.Count < numParts - 1)
			{
				int index = value.LastIndexOfAny(delemiteds);
				if (index < 0)
					break;
				arrayList.Insert(0, value.Substring(index + 1));
				value = value.Substring(0, index);
			}
			arrayList.Insert(0, value);
			return (string[]) arrayList.ToArray(typeof (string));
		}

		#endregion

		private ОбъектНастройки
			получитьОбъектНастройкиСоЗвука(Аудиовход звук)
		{
			// Uses only the audio input's first recording mode and starts it as Выкл.
			return new РежимЗаписиАудио_ОбъектНастройки(звук.Режим_записи[0],
			                                            ВклВыклType.Выкл);
		}

		private ОбъектНастройки
			получитьОбъектНастройкиСКамеры(Видеовход камера)
		{
			// Brightness and contrast are checked first and win whatever comboBox3 holds. Both
			// start at 0.
			if ((string) comboBox2.SelectedItem == ЯРКОСТЬ)
				return
					new Яркость_ОбъектНастройки(
						камера.НастройкиИзображения,
						0);

			if ((string) comboBox2.SelectedItem == КОНТРАСТ)
				return
					new Контраст_ОбъектНастройки(
						камера.НастройкиИзображения,
						0);

			if ((string) comboBox3.SelectedItem == ЗАПИСЬ)
			{
				// Only the camera's first operating mode is used for recording settings.
				var режим_записи = камера.РежимыРаботы[0].Режим_записи;
				if ((string) comboBox2.SelectedItem == ВСЕГДА)
					return new РежимЗаписиВидео_Всегда(режим_записи, 1);

				if ((string) comboBox2.SelectedItem == ДВИЖЕНИЕ)
					return
						new РежимЗаписиВидео_Движение(режим_записи, 1);

				if ((string) comboBox2.SelectedItem == ТРЕВОГА)
					return new РежимЗаписиВидео_Тревога(режим_записи, 1);
			}
			else
			{
				// When comboBox3 is not ЗАПИСЬ, comboBox2 picks which quality level, if any, the
				// compression or resolution setting applies to.
				bool всегда = (string) comboBox2.SelectedItem == ВСЕГДА;
				bool движение = (string) comboBox2.SelectedItem == ДВИЖЕНИЕ;
				bool тревога = (string) comboBox2.SelectedItem == ТРЕВОГА;

				КачествоBase уровень_качества = null;

				if (всегда)
					уровень_качества = камера.РежимыРаботы[0].Качество.Всегда;
				else if (движение)
					уровень_качества = камера.РежимыРаботы[0].Качество.Движение;
				else if (тревога)
					уровень_качества = камера.РежимыРаботы[0].Качество.Тревога;

				if (уровень_качества != null)
				{
					if ((string) comboBox3.SelectedItem == КОМПРЕССИЯ)
						return
							new Компрессия_ОбъектНастройки(
								уровень_качества, 0);

					if ((string) comboBox3.SelectedItem == РАЗРЕШЕНИЕ)
					{
						if (всегда)
							return
								new РазрешениеПостоянно_ОбъектНастройки
									(уровень_качества,
									 КачествоПостоянноеType.Низкое);

						if (движение)
							return
								new РазрешениеПоДвижению_ОбъектНастройки
									(уровень_качества,
									 КачествоДвижениеType.Низкое);

						if (тревога)
							return
								new РазрешениеПоТревоге_ОбъектНастройки
									(уровень_качества,
									 КачествоТревогаType.Низкое);
					}
				}
			}
			// Reached when no branch matched, for example when nothing is selected in comboBox2 or
			// comboBox3.
			return null;
		}

		public Видеовход_АргументДиалог
			(Сервер сервер)
		{
			this.сервер = сервер;
			InitializeComponent();

			// These starting entries are replaced by the source handler each time the selected
			// source changes.
			comboBox2.Items.Add(ВСЕГДА);
			comboBox2.Items.Add(ДВИЖЕНИЕ);
			comboBox2.Items.Add(ТРЕВОГА);
			comboBox2.Items.Add(ЯРКОСТЬ);
			comboBox2.Items.Add(КОНТРАСТ);

			comboBox3.Items.Add(КОМПРЕССИЯ);
			// Resolution is offered only when IsPROorHL is false.
			if (!сервер.Версия.IsPROorHL)
				comboBox3.Items.Add(РАЗРЕШЕНИЕ);
			comboBox3.Items.Add(ЗАПИСЬ);

			// Video devices come before audio devices, so when the setter receives null, index 0
			// means the first video device if there is one.
			var list = new ArrayList();
			foreach (object каме in сервер.Видеоустройства)
				list.Add(каме);
			foreach (object зв in сервер.Аудиоустройства)
				list.Add(зв);

			comboBox_Источник.DataSource = list;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		private void InitializeComponent()
		{
			comboBox_Источник = new ComboBox();
			comboBox2 = new ComboBox();
			comboBox3 = new ComboBox();
			panel23 = new Panel();
			panel23.SuspendLayout();
			SuspendLayout();
			//
			// comboBox_Источник
			//
			comboBox_Источник.Dock = DockStyle.Fill;
			comboBox_Источник.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox_Источник.Location = new System.Drawing.Point(0, 0);
			comboBox_Источник.Name = "comboBox_Источник";
			comboBox_Источник.Size = new System.Drawing.Size(136, 21);
			comboBox_Источник.TabIndex = 0;
			comboBox_Источник.SelectedIndexChanged +=
				new EventHandler(comboBox_Источник_SelectedIndexChanged);
			//
			// comboBox2
			//
			comboBox2.Dock = DockStyle.Fill;
			comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox2.Location = new System.Drawing.Point(0, 0);
			comboBox2.Name = "comboBox2";
			comboBox2.Size = new System.Drawing.Size(96, 21);
			comboBox2.TabIndex = 1;
			comboBox2.SelectedIndexChanged +=
				new EventHandler(comboBox2_SelectedIndexChanged);
			//
			// comboBox3
			//
			comboBox3.Dock = DockStyle.Right;
			comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox3.Location = new System.Drawing.Point(96, 0);
			comboBox3.Name = "comboBox3";
			comboBox3.Size = new System.Drawing.Size(80, 21);
			comboBox3.TabIndex = 2;
			comboBox3.SelectedIndexChanged +=
				new EventHandler(comboBox3_SelectedIndexChanged);
			//
			// panel23
			//
			panel23.Controls.Add(comboBox2);
			panel23.Controls.Add(comboBox3);
			panel23.Dock = DockStyle.Right;
			panel23.Location = new System.Drawing.Point(136, 0);
			panel23.Name = "panel23";
			panel23.Size = new System.Drawing.Size(176, 22);
			panel23.TabIndex = 3;
			panel23.Paint += new PaintEventHandler(panel23_Paint);
			//
			// Видеовход_АргументДиалог
			//
			Controls.Add(comboBox_Источник);
			Controls.Add(panel23);
			Name = "Видеовход_АргументДиалог";
			Size = new System.Drawing.Size(312, 22);
			panel23.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Enforces a minimum size. The height must be at least the source combo's height plus 1.
		/// The width must be at least 32 plus comboBox2's width, plus comboBox3's width when it is
		/// visible. With the designer widths that is 32+96+80=208, or 128 when comboBox3 is hidden.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (Height < comboBox_Источник.Height + 1)
				Height = comboBox_Источник.Height + 1;
			int num = comboBox2.Width +
					(comboBox3.Visible ? comboBox3.Width : 0);
			if (Width < 32 + num)
				Width = 32 + num;
		}

		private void comboBox_Источник_SelectedIndexChanged(object sender,
		                                                    EventArgs e)
		{
			установитьВозможныеПараметрыДляЭтогоОбъекта
				(comboBox_Источник.SelectedItem);
		}

		/// <summary>
		/// IP cameras get only ВСЕГДА and ТРЕВОГА, with ЗАПИСЬ as the only comboBox3 entry. Other
		/// video inputs also get motion, brightness, contrast and compression. Non-video sources
		/// get just ВСЕГДА and ЗАПИСЬ, and audio inputs have both preselected.
		/// </summary>
		private void установитьВозможныеПараметрыДляЭтогоОбъекта
			(object obj)
		{
			var вход = obj is Видеовход;
			var ипкамера = obj is IPКамера;
			bool звук = obj is Аудиовход;
			bool выс_версия = сервер.Версия.IsPROorHL;

			comboBox2.Items.Clear();
			comboBox3.Items.Clear();
			comboBox2.Items.Add(ВСЕГДА);
			if (вход)
			{
				if (!ипкамера) comboBox2.Items.Add(ДВИЖЕНИЕ);
				comboBox2.Items.Add(ТРЕВОГА);
				if (!ипкамера)
				{
					comboBox2.Items.Add(ЯРКОСТЬ);
					comboBox2.Items.Add(КОНТРАСТ);
				}
				if (!ипкамера) comboBox3.Items.Add(КОМПРЕССИЯ);
				if (!выс_версия && !ипкамера)
					comboBox3.Items.Add(РАЗРЕШЕНИЕ);
			}
			comboBox3.Items.Add(ЗАПИСЬ);

			if (звук)
			{
				comboBox3.SelectedItem = ЗАПИСЬ;
				comboBox2.SelectedItem = ВСЕГДА;
			}
		}

		private void comboBox2_SelectedIndexChanged(object sender,
		                                            EventArgs e)
		{
			// Hides comboBox3 while brightness or contrast is chosen, since those settings ignore
			// it. The change of visibility also alters the minimum width enforced in OnResize.
			comboBox3.Visible = ((string) comboBox2.SelectedItem != ЯРКОСТЬ &&
			                     (string) comboBox2.SelectedItem != КОНТРАСТ);
		}

		/// <summary>
		/// Empty handler. Painting is left to the panel's default drawing.
		/// </summary>
		private void panel23_Paint(object sender, PaintEventArgs e) {}

		/// <summary>
		/// Empty handler. The comboBox3 selection is read only when Value is requested.
		/// </summary>
		private void comboBox3_SelectedIndexChanged(object sender,
		                                            EventArgs e) {}
	}
}
