/*
 * Timer rule that, when it fires, writes its ToString to the log at its alarm level and plays its
 * sound. Both the level and the sound are stored in one sound-arguments object, which is also all
 * that serialize and deserialize touch. The log and sound services are assigned from outside
 * through setters, and each one is used only once it has been set.
 */
using System;
using System.ComponentModel;

using commonUtils;

using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Editors.События;

using vi;


namespace ВидеоКлиент.Imp.События
{
	/// <summary>
	/// Timer rule that logs a message at its level and plays a sound, as СобытиеТревогиСоЗвуком
	/// does for a signal source.
	/// </summary>
	public class СобытиеТревогиСоЗвукомПоТаймеру : TimerEvent, IСобытиеТревогиСоЗвуком, IОбъектСУровенемТревоги
	{
		private ILogSystem logSystem;
		private АргументыТревогиСоЗвуком аргументыТревогиСоЗвуком;

		public СобытиеТревогиСоЗвукомПоТаймеру(АргументыТаймера аргументыТаймера, АргументыТревогиСоЗвуком аргументыТревогиСоЗвуком)
			: base(аргументыТаймера)
		{
			this.аргументыТревогиСоЗвуком = аргументыТревогиСоЗвуком;
		}

		public ILogSystem LogSystem
		{
			set { logSystem = value; }
		}

		/// <summary>
		/// Only this class can read the sound system back; others can only assign it.
		/// </summary>
		public ISoundSystem SoundSystem { private get; set; }

		[ListViewEx.Watermark("По умолчанию")]
		[Editor(typeof(ВыборWavФайлаEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Звук
		{
			get { return аргументыТревогиСоЗвуком.Звук; }
			set { аргументыТревогиСоЗвуком.Звук = value; }
		}

		/// <summary>
		/// The alarm level is stored as Важность in the sound arguments, so it is saved with them.
		/// </summary>
		[TypeConverter(typeof(ТипСобытияConvertor))]
		[Editor(typeof(УровеньТревогиEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ТипСобытияEnum УровеньТревоги
		{
			get { return аргументыТревогиСоЗвуком.Важность; }
			set { аргументыТревогиСоЗвуком.Важность = value; }
		}

		/// <summary>
		/// Timer arguments are cloned; the sound arguments object is passed to the new rule as it
		/// is.
		/// </summary>
		public override TimerEvent Clone()
		{
			return new СобытиеТревогиСоЗвукомПоТаймеру(АргументыСобытия.Clone(), аргументыТревогиСоЗвуком);
		}

		/// <summary>
		/// The log and sound steps are checked separately, so a missing log system still lets the
		/// sound play, and the other way round.
		/// </summary>
		protected override void OnEvent()
		{
			if (logSystem != null)
				logSystem.log_добавитьСобытие(new Событие(ToString(), УровеньТревоги));
			if (SoundSystem != null)
				SoundSystem.Play(Звук);
		}

		protected override void serialize(XmlSerializeHelper serializehelper)
		{
			аргументыТревогиСоЗвуком.serialize(serializehelper);
		}

		protected override void deserialize(XmlDeserializeHelper deserializehelper)
		{
			аргументыТревогиСоЗвуком.deserialize(deserializehelper);
		}
	}
}
