/*
 * Value types for the four kinds of access right, each wrapping one integer level. Права supplies
 * comparison, equality, hashing and display on that integer. Each subclass adds only an implicit
 * conversion from int and a factory for a new instance of its own kind, while an implicit
 * conversion to int goes the other way.
 */
using System.Xml.Serialization;
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using vi;
using ВидеоКлиент.utils.Editors;
using commonUtils;


namespace ВидеоКлиент.Imp
{
	public abstract class Права : System.IComparable
	{
		protected int права;

		public static implicit operator int(Права права)
		{
			return права.права;
		}

		public int CompareTo(object obj)
		{
			// Accepts either a boxed int or another Права; anything else, null included, makes
			// this instance sort after it.
			if (obj is int)
				return права.CompareTo(obj);
			else if (obj is Права)
				return права.CompareTo(((Права)obj).права);
			else
				return 1;
		}

		public override bool Equals(object obj)
		{
			Права правоБезопасности = obj as Права;
			// Equality looks only at the level, so rights of different kinds with the same number
			// compare equal. Objects that are not Права fall back to reference equality.
			if (правоБезопасности != null)
				return права.Equals(правоБезопасности.права);
			else
				return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return права.GetHashCode();
		}

        public string ToString(int уровеньДоступа, bool разрешено)
        {
            // Shows the level only when the caller's access level is at least this right and the
            // action is allowed. For example, right 3 with level 5 gives "3", while level 2 gives
            // "?".
            if (уровеньДоступа >= права && разрешено)
            {
                return (права).ToString();
            }

            return "?";
        }

        public override string ToString()
        {
            return (права).ToString();
        }

		/// <summary>
		/// Lets code holding any Права create a new value of the same concrete kind from a raw
		/// level.
		/// </summary>
		public abstract Права создатьОбъект(int права);
		
		protected Права(int права)
		{
			this.права = права;
		}
	}

	public class ПраваНаПодключение : Права
	{
		
		public static implicit operator ПраваНаПодключение(int права)
		{
			return new ПраваНаПодключение(права);
		}
		
		public override Права создатьОбъект(int права)
		{
			return new ПраваНаПодключение(права);
		}

		public ПраваНаПодключение(int права)
			: base(права) { }
	}

	public class ПраваНаПросмотрАрхива : Права
	{
		
		public static implicit operator ПраваНаПросмотрАрхива(int права)
		{
			return new ПраваНаПросмотрАрхива(права);
		}

		public override Права создатьОбъект(int права)
		{
			return new ПраваНаПросмотрАрхива(права);
		}

		public ПраваНаПросмотрАрхива(int права)
			: base(права) { }
	}

    public class ПраваНаУправление : Права
    {

        public static implicit operator ПраваНаУправление(int права)
        {
            return new ПраваНаУправление(права);
        }


        public override Права создатьОбъект(int права)
        {
            return new ПраваНаУправление(права);
        }

        public ПраваНаУправление(int права)
            : base(права) { }
    }

    public class ПраваНаНастройку : Права
    {

        public static implicit operator ПраваНаНастройку(int права)
        {
            return new ПраваНаНастройку(права);
        }


        public override Права создатьОбъект(int права)
        {
            return new ПраваНаНастройку(права);
        }

        public ПраваНаНастройку(int права)
            : base(права) { }
    }


}
