/*
 * Converts recording-speed text such as "25 к/с", "10 к/м" or "1 кадр в 5 мин" into a frame period
 * in milliseconds and back again, with -1 meaning off ("Выкл"). A property-grid drop-down editor
 * offers a fixed list of speed strings. The list is chosen from the camera flags of the edited
 * video input or collection of inputs. The editor maps the chosen string back to a value through
 * СкоростьПросмотраConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;

namespace ВидеоКлиент.utils
{
	public class СкоростьЗаписиConverter : TypeConverter
	{
		public const string К_С = "к/с";
		public const string К_M = "к/м";
		public const string К_Сек = "к/сек";
		public const string К_Mин = "к/мин";
		public const int периодПриСкорости_25кс = 40;
		public override object ConvertFrom(
			ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture,
			object _value)
		{
			if (_value is string)
			{
				string value = (string)_value;
				if (value == "Выкл") return -1;

				// Splits only at the first space, so "1 кадр в 5 мин" becomes number "1" and units
				// "кадр в 5 мин". Text without a space is split after the number that
				// Helpers.вычленитьЧисло returns. Units default to к/с.
				string[] parts = value.Split(new char[] { ' ' }, 2);
				string str = string.Empty;
				string strType = К_С;
				if (parts.Length > 1)
				{
					str = parts[0];
					strType = parts[1];
				}
				else
				{
					str = Imp.Helpers.вычленитьЧисло(value);
					if (value.Length > str.Length)
						strType = value.Substring(str.Length).Trim();
				}
				return ПеревестиСкоростьВПериод(str, strType);
			}
			return base.ConvertFrom(context, culture, _value);
		}

		public override object ConvertTo(
			ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture,
			object value,
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value == null) return "Выкл";
				int period = (int)value;
				return период2string(period);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Rates under 1 keep up to two decimals, so a long period can give "0.5 к/м". Other rates
		/// are rounded to whole numbers.
		/// </summary>
		public static string период2string(int value)
		{
			if (value == -1) return "Выкл";
			float fps;
			string type;
			ПеревестиПериодВСкорость(value, out fps, out type);
			if (fps < 1)
				return fps.ToString("0.##")+" "+type;
			else
				return ((int)Math.Round(fps)).ToString() + " " + type;
		}
		/// <summary>
		/// line is the number of seconds the frame count covers: 1 for к/с, 60 for к/м, and
		/// otherwise parsed from the units text. A speed of zero means off and returns -1. A number
		/// that will not parse raises a generic Exception.
		/// </summary>
		public static int ПеревестиСкоростьВПериод(string значение, string единицы)
		{
			float speed = 0;
			try
			{
				speed = float.Parse(значение);
			}
			catch (Exception)
			{
				throw new Exception("Неверный формат записи.");
			}
			if (speed == 0f) return -1;
			int line = 0;
			единицы = единицы.ToLower();
			if (единицы == К_С || единицы.StartsWith(К_Сек))
			{
				line = 1;
			}
			else if (единицы == К_M || единицы.StartsWith(К_Mин))
			{
				line = 60;
			}
			else
			{
				line = распарситьЧислоИзСтрокиВида_кадр_в_x_сек(единицы);
			}
			// The period is rounded down to a multiple of 10, then reduced by 10. Example: "12
			// к/с" gives 1000/12 ≈ 83, then 80, then 70. "10 к/м" gives 6000, then 5990. Results
			// of 40 or less, which is 25 к/с or faster, collapse to 1.
			int res = (int)Math.Round((1000 * line) / speed);
			res -= res % 10;
			if (res > периодПриСкорости_25кс)
				return res - 10;

			return 1;
		}

		/// <summary>
		/// The last word that starts with a digit sets the number of seconds. A following "мин" or
		/// "минут" multiplies it by 60, so "кадр в 5 мин" gives 300. If there is no number, an
		/// exception is thrown.
		/// </summary>
		private static int распарситьЧислоИзСтрокиВида_кадр_в_x_сек(string str)
		{
			string[] words = str.Split(' ');
			int line = 0;
			bool hasParsed = false;
			foreach (string word in words)
			{
				if (Char.IsDigit(word[0]))
				{
					try
					{
						line = int.Parse(word);
						hasParsed = true;
					}
					catch
					{
						throw new Exception("Неверный формат записи.");
					}
				}
				else if (hasParsed)
				{
					if (word.ToLower() == "мин" || word.ToLower() == "минут")
						line *= 60;
				}
			}
			if (!hasParsed)
				throw new Exception("Неверный формат записи.");
			return line;
		}

		/// <summary>
		/// Same period rule as ПеревестиСкоростьВПериод with the span fixed at one second. For
		/// example, 2 frames per second gives 500, then 490.
		/// </summary>
		public static int ПеревестиСкоростьВ_КадрСекВПериод(float скорость)
		{
			if (скорость == 0f) return -1;
			int res = (int)Math.Round((1000f) / скорость);
			res -= res % 10;
			if (res > периодПриСкорости_25кс)
				return res - 10;

			return 1;

		}

		/// <summary>
		/// Reverses the period rule by adding the 10 back. 70 gives 60000/80 = 750 frames a minute,
		/// shown as 12.5 к/с, which период2string rounds to 12. 5990 gives 10 frames a minute,
		/// which is below 60, so it stays as 10 к/м. The values 0 and 1 both mean 25 к/с.
		/// </summary>
		public static void ПеревестиПериодВСкорость(int value, out float значение, out string единицы)
		{
			if (value == -1)
			{
				значение = 0;
				единицы = К_С;
				return;
			}
			if (value == 0 || value == 1)
			{
				значение = 25;
				единицы = К_С;
				return;
			}
			float onem;
			onem = 60 * 1000f / (value + 10);
			if (onem < 60)
			{
				значение = onem;
				единицы = К_M;
			}
			else
			{
				значение = onem / 60;
				единицы = К_С;
			}
		}
	}

	public class СкоростьПросмотраEditor : UITypeEditor
	{
		private static readonly string[] values = new string[] {
			"По запросу", 
			"10 к/м", "1 к/с", "2 к/с", "3 к/с", "4 к/с", "5 к/с", "6 к/с", "8 к/с", "12 к/с", "25 к/с"
		};
		public static readonly string[] valuesH264 = new string[] { "По запросу", "10 к/м", "1 к/с", 
									 "2 к/с", "4 к/с", "25 к/с" };
		public static readonly string[] valuesDahuaNew = new string[] { "По запросу", 
			"10 к/м", "1 к/с", "Только опорные", "Все кадры" };

		public static readonly string[] valuesHL = new string[] { "По запросу", "10 к/м", "1 к/с", 
									 "2 к/с", "4 к/с", "8 к/с", "12 к/с" };
		public static readonly string[] valuesD7MJPEG = new string[] { "По запросу", "10 к/м", "1 к/с", 
									 "2 к/с", "4 к/с", "6 к/с", "12 к/с" };
		public static readonly string[] valuesD7PROasMJPEG = new string[] { "По запросу", "10 к/м", "1 к/с", 
									 "2 к/с", "4 к/с", "6 к/с", "8 к/с", "12 к/с", "25 к/с" };
		public static readonly string[] valuesEvveDexOrDynacolor = new string[] { "По запросу", "10 к/м", "1 к/с", 
			"Только опорные", "Все кадры" };


		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A null value is treated as 0. Non-int values are returned unedited, and so is
			// everything when no editor service is available.
			if (value == null) value = 0;
			if (value.GetType() != typeof(int)) return value;
			IWindowsFormsEditorService editorService =
				(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (editorService != null)
			{
				СкоростьПросмотраConverter converter = new СкоростьПросмотраConverter();
				ListBox listBox = new ListBox();

				// A camera, or a collection of cameras, that is all H264 without Hik892 gets its
				// own list first. Otherwise one list is picked by priority: dahuaNew, then
				// D7PROasMJPEG, then D7MJPEG, then HL, then H264, then the default list.
				if (isAllH264exceptHik892(context.Instance))
					listBox.Items.AddRange(valuesEvveDexOrDynacolor);
				else
				{
					bool H264;
					bool HL;
					bool D7MJPEG;
					bool D7PROasMJPEG;
					bool dahuaNew;
					camCheck(context.Instance, out H264, out HL, out D7MJPEG, out D7PROasMJPEG, out dahuaNew);
					if (dahuaNew) listBox.Items.AddRange(valuesDahuaNew);
					else
						if (D7PROasMJPEG) listBox.Items.AddRange(valuesD7PROasMJPEG);
						else
							if (D7MJPEG)
								listBox.Items.AddRange(valuesD7MJPEG);
							else
								if (HL)
									listBox.Items.AddRange(valuesHL);
								else
									if (H264)
									{ listBox.Items.AddRange(valuesH264); }
							else listBox.Items.AddRange(values);
				}
				// The initial selection is set before the handler is attached. Attaching it first
				// would close the drop-down before it opens.
				listBox.SelectedItem = converter.ConvertTo(context, null, value, typeof(string)).ToString();
				listBox.Tag = editorService;
				// Closing on any selection change makes one click a choice. DropDownControl blocks
				// until the list closes.
				listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
				editorService.DropDownControl(listBox);

				// If no item is selected when the list closes, the original value is returned.
				if (listBox.SelectedItem != null)
					return converter.ConvertFrom(listBox.SelectedItem.ToString());
			}
			return value;
		}

		private void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			IWindowsFormsEditorService editorService =
				(IWindowsFormsEditorService)((Control)sender).Tag;
			editorService.CloseDropDown();
		}

		/// <summary>
		/// For a collection, every element must be a Видеовход, or the foreach cast throws. H264,
		/// HL and D7MJPEG become true if any input has the flag. dahuaNew and D7PROasMJPEG take the
		/// last input's value.
		/// </summary>
		private static void camCheck(object instance, out bool H264, out bool HL, out bool D7MJPEG, out bool D7PROasMJPEG, out bool dahuaNew)
		{
			H264 = false; HL = false;
			D7MJPEG = false;
			D7PROasMJPEG = false; dahuaNew = false;
			if (instance is Imp.Видеовход)
			{
				Imp.Видеовход видеовход = (Imp.Видеовход)instance;
				vi.ВерсияСервера версия = видеовход.Сервер.Версия;
				H264 = видеовход.IsH264;
				dahuaNew = видеовход.IsDahuaNew;
				if (видеовход.IsHLorD7)
					if (версия.IsDahua)
						D7MJPEG = true;
					else
						HL = true;
				D7PROasMJPEG = видеовход.IsD7PROasMJPEG;
			}
			else
				if (instance is System.Collections.ICollection)
				{
					System.Collections.ICollection collection = (System.Collections.ICollection)instance;
					foreach (Imp.Видеовход видеовход in collection)
					{
						vi.ВерсияСервера версия = видеовход.Сервер.Версия;
						if (видеовход.IsH264)
						{
							H264 = true;
						}
						dahuaNew = видеовход.IsDahuaNew;
						if (видеовход.IsHLorD7)
							if (версия.IsDahua)
								D7MJPEG = true;
							else HL = true;
						D7PROasMJPEG = видеовход.IsD7PROasMJPEG;
					}
				}
		}
		public static bool IsAllDahuaNew(object instance)
		{
			if (instance is Imp.Видеовход)
				return ((Imp.Видеовход)instance).IsDahuaNew;
			if (instance is System.Collections.ICollection)
			{
				System.Collections.ICollection collection = (System.Collections.ICollection)instance;
				// An empty collection yields true, because All holds vacuously. Objects that are
				// neither an input nor a collection yield false.
				return System.Linq.Enumerable.All(collection.Cast<Imp.Видеовход>(), видеовход => { return видеовход.IsDahuaNew; });
			}
			return false;
		}
		public static bool isAllH264exceptHik892(object instance)
		{
			if (instance is Imp.IPКамера)
			{
				Imp.IPКамера видеовход = (Imp.IPКамера)instance;
				return видеовход.IsH264 && !видеовход.IsHik892;
			}
			if (instance is System.Collections.ICollection)
			{
				System.Collections.ICollection collection = (System.Collections.ICollection)instance;
				bool isAllH264exceptHik892 = true;
				foreach (Imp.Видеовход видеовход in collection)
				{
					Imp.IPКамера cam = видеовход as Imp.IPКамера;
					// Any element that is not an IPКамера makes the whole answer false. An empty
					// collection yields true.
					if (cam == null) return false;
					isAllH264exceptHik892 &= cam.IsH264 && !cam.IsHik892;
				}
				return isAllH264exceptHik892;
			}
			return false;
		}
	}
}
