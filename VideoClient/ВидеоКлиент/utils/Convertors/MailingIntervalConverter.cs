/*
 * Edits a TimeSpan as a count plus a unit word, with six preset minute intervals in a drop-down
 * list that still accepts typed values. Parsing tries the custom "count unit" form first, then
 * standard TimeSpan text, and finally falls back to the shortest preset. Any result shorter than
 * that preset is raised to it. Formatting picks the largest of weeks, days, hours or minutes that
 * divides the value evenly and stays below the next unit, and takes the word form from the same
 * arrays the parser accepts.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    public class MailingIntervalConverter : TimeSpanConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Non-exclusive, so a property grid also lets the user type intervals that are not in
            // the preset list.
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(
                stdValue.Select(min => TimeSpan.FromMinutes(min)).ToList());
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var convertedValue = convertFrom(context, culture, value);
            if (convertedValue is TimeSpan)
            {
                var time = (TimeSpan)convertedValue;
                // Clamps short intervals: text giving 2 minutes is below stdValue[0] = 5, so 5
                // minutes is returned instead.
                if (time < TimeSpan.FromMinutes(stdValue[0])) time = TimeSpan.FromMinutes(stdValue[0]);
                return time;
            }
            return convertedValue;
        }

        private object convertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            try
            {
                // Any exception from the custom parser (no space, a non-numeric count, an unknown
                // unit word) falls through to the next attempt.
                return myConvertFrom(value.ToString());
            }
            catch { }

            try
            {
                return base.ConvertFrom(context, culture, value);
            }
            catch { }

            // Reached only when both parsers throw, so unparseable text yields the 5-minute
            // default rather than an error.
            return TimeSpan.FromMinutes(stdValue[0]);
        }

        private TimeSpan myConvertFrom(string value)
        {
            // Only the first two space-separated tokens are read and extra tokens are ignored;
            // text without a space throws on splittedValue[1] and is handled by the caller's
            // catch.
            var splittedValue = value.ToString().Split(' ');
            var multiplier = int.Parse(splittedValue[0]);

            long type;
            // Any form in an array is accepted, so "1 неделя" and "3 недели" both select weeks.
            if (недели.Contains(splittedValue[1]))
            {
                type = TimeSpan.TicksPerDay * 7;
            }
            else if (дни.Contains(splittedValue[1]))
            {
                type = TimeSpan.TicksPerDay;
            }
            else if (часы.Contains(splittedValue[1]))
            {
                type = TimeSpan.TicksPerHour;
            }
            else if (минуты.Contains(splittedValue[1]))
            {
                type = TimeSpan.TicksPerMinute;
            }
            else
            {
                throw new FormatException();
            }

            // The int count times the long tick size is computed as a long; for example "3 часа"
            // gives 3 * TicksPerHour, which is three hours.
            return TimeSpan.FromTicks(multiplier * type);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            if (destinationType == typeof (string) && value != null)
            {
                // The cast throws InvalidCastException when value is not a TimeSpan.
                var timeSpan = (TimeSpan) value;

                // Tested first with no upper bound, so any whole number of weeks, zero included,
                // is written in weeks: 10080 minutes gives "1 неделя" and TimeSpan.Zero gives "0
                // недель".
                if (timeSpan.Ticks % (TimeSpan.TicksPerDay * 7) == 0)
                {
                    return constructString((int)(timeSpan.Ticks / (TimeSpan.TicksPerDay * 7)), недели);
                }

                // Whole days below a week; for example 1440 minutes gives "1 день".
                if (timeSpan.Ticks % TimeSpan.TicksPerDay == 0 && timeSpan.Ticks / TimeSpan.TicksPerDay < 7)
                {
                    return constructString((int)(timeSpan.Ticks / TimeSpan.TicksPerDay), дни);
                }
                
                // Each upper bound keeps a value out of a smaller unit once it reaches the next
                // one; 720 minutes fails the week and day tests and gives "12 часов".
                if (timeSpan.Ticks%TimeSpan.TicksPerHour == 0 && timeSpan.Ticks/TimeSpan.TicksPerHour < 24)
                {
                    return constructString((int)(timeSpan.Ticks / TimeSpan.TicksPerHour), часы);
                }
                
                if (timeSpan.Ticks%TimeSpan.TicksPerMinute == 0 && timeSpan.Ticks/TimeSpan.TicksPerMinute < 60)
                {
                    return constructString((int)(timeSpan.Ticks / TimeSpan.TicksPerMinute), минуты);
                }
            }
            // Values that match none of the tests, such as 90 minutes or 36 hours, are formatted
            // by TimeSpanConverter, for example "01:30:00", as are all non-string targets.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Counts 0 to 5 index the array directly and larger counts use its last entry, so 2 takes
        /// s[2] and 12 takes s[5].
        /// </summary>
        private string constructString(int value, string[] s)
        {
            if (value < s.Length)
            {
                return value + " " + s[value]; 
            }
            return value + " " + s[s.Length - 1];
        }

        private static readonly string[] недели = { "недель", "неделя", "недели", "недели", "недели", "недель" };
        private static readonly string[] дни = { "дней", "день", "дня", "дня", "дня", "дней" };
        private static readonly string[] часы = { "часов", "час", "часа", "часа", "часа", "часов" };
        private static readonly string[] минуты = { "минут", "минута", "минуты", "минуты", "минуты", "минут" };
        
        /// <summary>
        /// Preset intervals in minutes, in ascending order. Element 0 is also the minimum and the
        /// fallback used by ConvertFrom, so reordering the array changes both.
        /// </summary>
        private int[] stdValue = { 5, 30, 60, 720, 1440, 10080 };
    }
}
