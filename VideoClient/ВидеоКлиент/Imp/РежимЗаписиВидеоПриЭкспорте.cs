/*
 * Holds three export recording speeds (always, motion, alarm) as VideoStreamSpeed values edited in
 * a property grid, with a setter that raises ИзменениеДанных only when == finds the new value
 * different. The constructors and Clone write the fields directly and fire nothing. CopyFrom and
 * Reset go through the setters, so one event fires for each field that changes. The subclasses
 * redeclare the properties with new only to change design-time attributes, and every redeclared
 * accessor forwards to the base. The IP variant hides the motion speed from the grid and leaves it
 * out of ToString. The other variants swap in their own editor.
 */
using System.Drawing.Design;
using System.ComponentModel;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using vi;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class РежимЗаписиВидеоПриЭкспорте
	{
		/// <summary>
		/// Carries no arguments, so subscribers must read the properties again to learn what
		/// changed.
		/// </summary>
		internal event NoArgsHandler ИзменениеДанных;

		/// <summary>
		/// Each field starts at VideoStreamSpeed(0), the same value Reset assigns.
		/// </summary>
		VideoStreamSpeed всегда = new VideoStreamSpeed(0);

		VideoStreamSpeed движение = new VideoStreamSpeed(0);

		VideoStreamSpeed тревога = new VideoStreamSpeed(0);

		[Editor(typeof(VideoStreamSpeedEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(VideoStreamSpeedConverter))]
		[DisplayName("Всегда")]
		public VideoStreamSpeed Всегда
		{
			get { return всегда; }
			set
			{
				// Skipping equal values keeps CopyFrom and Reset from raising ИзменениеДанных for
				// fields that stay the same.
				if (всегда == value)
					return;
				всегда = value;
				OnИзменениеДанных();
			}
		}
		[Editor(typeof(VideoStreamSpeedEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(VideoStreamSpeedConverter))]
		[DisplayName("Движение")]
		public VideoStreamSpeed Движение
		{
			get { return движение; }
			set
			{
				if (движение == value)
					return;
				движение = value;
				OnИзменениеДанных();
			}
		}
		[Editor(typeof(VideoStreamSpeedEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(VideoStreamSpeedConverter))]
		[DisplayName("Тревога")]
		public VideoStreamSpeed Тревога
		{
			get { return тревога; }
			set
			{
				if (тревога == value)
					return;
				тревога = value;
				OnИзменениеДанных();
			}
		}

		public РежимЗаписиВидеоПриЭкспорте()
		{
		}

		/// <summary>
		/// Assigns fields directly, so construction never raises ИзменениеДанных.
		/// </summary>
		public РежимЗаписиВидеоПриЭкспорте(VideoStreamSpeed всегда, VideoStreamSpeed движение, VideoStreamSpeed тревога)
		{
			this.всегда = всегда;
			this.движение = движение;
			this.тревога = тревога;
		}

		public РежимЗаписиВидеоПриЭкспорте Clone()
		{
			// The new instance starts with no ИзменениеДанных subscribers, because events are not
			// carried into the copy.
			return new РежимЗаписиВидеоПриЭкспорте(всегда, движение, тревога);
		}

		public void CopyFrom(РежимЗаписиВидеоПриЭкспорте режимЗаписи)
		{
			// Each setter compares separately, so copying a source that differs only in Тревога
			// raises exactly one event.
			Всегда = режимЗаписи.Всегда;
			Движение = режимЗаписи.Движение;
			Тревога = режимЗаписи.Тревога;
		}

		public void Reset()
		{
			// Setting all three to speed 0 raises up to three events, and none for fields already
			// at 0.
			Всегда = new VideoStreamSpeed(0);
			Движение = new VideoStreamSpeed(0);
			Тревога = new VideoStreamSpeed(0);
		}

		public override string ToString()
		{
			// Joins the three TimeGap texts in the order always, motion, alarm, separated by ", ".
			return utils.СкоростьЗаписиConverter.период2string(Всегда.TimeGap) + ", "
				+ utils.СкоростьЗаписиConverter.период2string(Движение.TimeGap) + ", "
				+ utils.СкоростьЗаписиConverter.период2string(Тревога.TimeGap);
		}

		void OnИзменениеДанных()
		{
			if (ИзменениеДанных != null)
				ИзменениеДанных();
		}

		public override bool Equals(object obj)
		{
			// The as-cast accepts any subclass, so an IP instance can equal a base instance that
			// holds the same three speeds.
			РежимЗаписиВидеоПриЭкспорте ПричинаСтрелка = obj as РежимЗаписиВидеоПриЭкспорте;
			if (ПричинаСтрелка == null)
				return false;
			return всегда == ПричинаСтрелка.Всегда && движение == ПричинаСтрелка.Движение && тревога == ПричинаСтрелка.Тревога;
		}

		public override int GetHashCode()
		{
			// XOR keeps the hash consistent with Equals, but it ignores order: always=a, motion=b
			// and always=b, motion=a hash the same.
			return всегда.GetHashCode() ^ движение.GetHashCode() ^ тревога.GetHashCode();
		}
	}

	/// <summary>
	/// The motion speed is still stored, copied, compared and hashed here; Browsable(false) only
	/// hides it from the property grid.
	/// </summary>
	public class РежимЗаписиВидеоПриЭкспортеIP : РежимЗаписиВидеоПриЭкспорте
	{
		[Browsable(false)]
		public new VideoStreamSpeed Движение
		{
			get { return base.Движение; }
			set { base.Движение = value; }
		}

		public override string ToString()
		{
			// Shows two values, always and alarm, in line with the hidden motion property.
			return utils.СкоростьЗаписиConverter.период2string(Всегда.TimeGap) + ", "
				+ utils.СкоростьЗаписиConverter.период2string(Тревога.TimeGap);
		}
	}

	/// <summary>
	/// Only the editor attribute changes; storage, equality and the change event stay in the base.
	/// </summary>
	public class РежимЗаписиВидеоПриЭкспортеPRO25 : РежимЗаписиВидеоПриЭкспорте
	{
		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorPRO25), typeof(UITypeEditor))]
		public new VideoStreamSpeed Всегда
		{
			get { return base.Всегда; }
			set { base.Всегда = value; }
		}

		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorPRO25), typeof(UITypeEditor))]
		public new VideoStreamSpeed Движение
		{
			get { return base.Движение; }
			set { base.Движение = value; }
		}

		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorPRO25), typeof(UITypeEditor))]
		public new VideoStreamSpeed Тревога
		{
			get { return base.Тревога; }
			set { base.Тревога = value; }
		}
	}

	/// <summary>
	/// Same pattern as the PRO25 variant, with the HL editor on all three speeds.
	/// </summary>
	public class РежимЗаписиВидеоПриЭкспортеHL : РежимЗаписиВидеоПриЭкспорте
	{
		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorHL), typeof(UITypeEditor))]
		public new VideoStreamSpeed Всегда
		{
			get { return base.Всегда; }
			set { base.Всегда = value; }
		}

		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorHL), typeof(UITypeEditor))]
		public new VideoStreamSpeed Движение
		{
			get { return base.Движение; }
			set { base.Движение = value; }
		}

		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorHL), typeof(UITypeEditor))]
		public new VideoStreamSpeed Тревога
		{
			get { return base.Тревога; }
			set { base.Тревога = value; }
		}
	}

	/// <summary>
	/// Same pattern again, using the D7MJPEG editor.
	/// </summary>
	public class РежимЗаписиВидеоПриЭкспортеD7MJPEG : РежимЗаписиВидеоПриЭкспорте
	{
		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorD7MJPEG), typeof(UITypeEditor))]
		public new VideoStreamSpeed Всегда
		{
			get { return base.Всегда; }
			set { base.Всегда = value; }
		}

		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorD7MJPEG), typeof(UITypeEditor))]
		public new VideoStreamSpeed Движение
		{
			get { return base.Движение; }
			set { base.Движение = value; }
		}

		[Editor(typeof(СкоростьЗаписиПриЭкспортеEditorD7MJPEG), typeof(UITypeEditor))]
		public new VideoStreamSpeed Тревога
		{
			get { return base.Тревога; }
			set { base.Тревога = value; }
		}
	}
}
