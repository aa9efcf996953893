/*
 * Copies the records of a time interval to the removable storage, or removes them from it. The
 * byte command is RECORDS_COPY or RECORDS_REMOVE. The arguments are two time indexes, converted to
 * and from DateTime by ВремяConverter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using commonUtils;
using packetParser;
using vi;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// Copies the records of an interval to the removable storage (RECORDS_COPY) or removes them
	/// from it (RECORDS_REMOVE); the arguments are the interval's time indexes "начало конец".
	/// </summary>
	public class КомандаСменногоНосителяЗаписи : КомандаBase
	{
		public static readonly string[] списокКомманд = { "Копировать", "Удалить" };

		private byte команда;
		private TimeInterval интервал;

		public КомандаСменногоНосителяЗаписи(bool копировать)
		{
			// A new command covers the last hour up to the moment it is made.
			команда = (byte)(копировать ? МножествоКомманд.RECORDS_COPY : МножествоКомманд.RECORDS_REMOVE);
			DateTime сейчас = DateTime.Now;
			интервал = new TimeInterval(сейчас.AddHours(-1), сейчас);
		}

		/// <summary>
		/// The index of the command in списокКомманд.
		/// </summary>
		public static int command2index(byte команда)
		{
			// Any code other than RECORDS_REMOVE maps to index 0, "Копировать".
			return команда == (byte)МножествоКомманд.RECORDS_REMOVE ? 1 : 0;
		}

		[Editor(typeof(КомандаСменногоНосителяЗаписи_Editor), typeof(UITypeEditor))]
		public byte Команда
		{
			get { return команда; }
			set { команда = value; }
		}

		public string Аргумент
		{
			get { return "Сменный носитель"; }
		}

		[Editor(typeof(КомандаСменногоНосителяЗаписи_ЗначениеEditor), typeof(UITypeEditor))]
		public TimeInterval Значение
		{
			get { return интервал; }
			set { интервал = value; }
		}

		public override void Parse(string args)
		{
			invalidCommand = true;
			string[] sp = (args ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int начало, конец;
			// Fewer than two integers marks the command invalid and keeps the current interval.
			if (sp.Length < 2 || !int.TryParse(sp[0], out начало) || !int.TryParse(sp[1], out конец))
				return;
			интервал = new TimeInterval(ВремяConverter.timeIndex2time(начало), ВремяConverter.timeIndex2time(конец));
			invalidCommand = false;
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			// Both ends are written back as time indexes, start first, as Parse reads them.
			return new[] { new SMacrosCommand(команда, string.Format(CultureInfo.InvariantCulture, "{0} {1}",
				ВремяConverter.time2timeIndex(интервал.начало), ВремяConverter.time2timeIndex(интервал.конец))) };
		}

	}
}
