/*
 * A comparable wrapper around an integer filter code that converts implicitly to and from the
 * three filter enums. Zero means no filter. Equality, hashing and ordering all use the integer.
 */
using System;
using vi;

namespace ВидеоКлиент.utils
{
    public class ФильтрОбщий : IComparable
    {
        private int фильтр;
        /// <summary>
        /// Zero means no filter is set; the parameterless constructor creates this state.
        /// </summary>
        public bool IsEmpty { get { return фильтр == 0; } }
        public ФильтрОбщий( int фильтр )
        {
            this.фильтр = фильтр;
        }

        public ФильтрОбщий()
        {
            фильтр = 0;
        }

        public static implicit operator ФильтрОбщий( ФильтрСложныйEnum value )
        {
            return new ФильтрОбщий((int) value);
        }
        public static implicit operator ФильтрОбщий(ФильтрКамерыEnum value)
        {
            return new ФильтрОбщий((int)value);
        }
        public static implicit operator ФильтрОбщий( ФильтрПростойEnum value )
        {
            return new ФильтрОбщий((int) value);
        }

        public static explicit operator int( ФильтрОбщий value )
        {
            return value.фильтр;
        }

        public static implicit operator ФильтрСложныйEnum( ФильтрОбщий value )
        {
            return (ФильтрСложныйEnum) value.фильтр;
        }

        public static implicit operator ФильтрПростойEnum( ФильтрОбщий value )
        {
            return (ФильтрПростойEnum) value.фильтр;
        }

        public static implicit operator ФильтрКамерыEnum(ФильтрОбщий value)
        {
            return (ФильтрКамерыEnum)value.фильтр;
        }

        /// <summary>
        /// Zero counts as "no filter", so the other operand wins; otherwise the smaller code is
        /// taken. Examples: Max(0, 5) gives 5, Max(3, 5) gives 3.
        /// </summary>
        public static ФильтрОбщий Max( ФильтрОбщий фильтр1, ФильтрОбщий фильтр2 )
        {
            if (фильтр1.фильтр == 0)
                return фильтр2;
            if (фильтр2.фильтр == 0)
                return фильтр1;
            return new ФильтрОбщий(Math.Min(фильтр1.фильтр, фильтр2.фильтр));
        }

        /// <summary>
        /// Equal only to another ФильтрОбщий with the same code; an enum value is never equal even
        /// when its number matches.
        /// </summary>
        public override bool Equals( object obj )
        {
            ФильтрОбщий другойФильтр = obj as ФильтрОбщий;
            return другойФильтр != null && фильтр.Equals(другойФильтр.фильтр);
        }

        public override int GetHashCode()
        {
            return фильтр.GetHashCode();
        }

        /// <summary>
        /// Against another ФильтрОбщий the integers are compared directly. Against an enum, the
        /// enum's value is compared with this code, so enum 2 against code 5 gives a negative
        /// result. Null or any other object gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            ФильтрОбщий другойФильтр = obj as ФильтрОбщий;
            if (другойФильтр != null)
                return фильтр.CompareTo(другойФильтр.фильтр);

            object o = obj as Enum;
            if (o != null)
                return Convert.ToInt32( o ).CompareTo(фильтр);
            return 1;
        }
    }
}
