/*
 * Formats a byte count as whole Байт, Кбайт, Мбайт or Гбайт, with space-separated digit groups and
 * no decimals.
 */
using System.Globalization;

namespace Utils {
    public class SizeConverter {
        public const long kByte=1024L;
        public const long MByte=1024L*kByte;
        public const long GByte=1024L*MByte;

        public static string convert(ulong value){
            var format=(NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            format.NumberGroupSeparator=" ";
            format.NumberDecimalDigits=0;
            // Each unit is used up to ten of the next one, and division truncates: 10239 prints
            // "10 239 Байт" and 15000 prints "14 Кбайт".
            if(value<(ulong)(10*kByte)){
                return value.ToString("N",format)+" Байт";
            }
            if(value<(ulong)(10*MByte)){
                return (value/(ulong)kByte).ToString("N",format)+" Кбайт";
            }
            if(value<(ulong)(10*GByte)){
                return (value/(ulong)MByte).ToString("N",format)+" Мбайт";
            }
            return (value/(ulong)GByte).ToString("N",format)+" Гбайт";
        }
    }
}
