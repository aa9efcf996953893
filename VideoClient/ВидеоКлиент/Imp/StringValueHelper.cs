/*
 * Converts setting values and numbers to and from string forms. It cleans up values before
 * sending, writes fixed-width signed hex fields and reads them back one after another from a
 * shared string, and turns hex strings into bytes or an integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Вспомогательные методы для конвертирования и валидации строковых представлений значений
    /// </summary>
    public class StringValueHelper
    {
        public static string преобразоватьНастройкуДляОтправки(string value)
        {
            // An empty value is sent as a single space, and double quotes become single quotes.
            if (value == string.Empty) return " ";
            return value.Replace('"', '\'');
        }

        public static string закодироватьЗначение(int x, int разрядность)
        {
            string result = Math.Abs(x).ToString("X");

            // With width 4, -26 becomes "1A", is padded to "001A", then signed as "-001A"; a value
            // too wide for the field becomes all F, such as "FFFF".
            if (result.Length > разрядность) result = new String('F', разрядность);
            else result = result.PadLeft(разрядность, '0');

            if (x < 0) result = "-" + result;

            return result;
        }

        public static int раскодироватьЗначение(ref string s, int разрядность)
        {
            if (s.Length < 1) throw new System.ArgumentException();

            bool призн_отрицательного = false;

            if (s[0] == '-')
            {
                s = s.Substring(1);
                призн_отрицательного = true;
            }

            // The field is cut off the front of s, so successive calls read consecutive fields:
            // "-001A05" with width 4 returns -26 and leaves "05".
            int result = Int32.Parse(getToken(ref s, разрядность), System.Globalization.NumberStyles.HexNumber);

            return призн_отрицательного ? -result : result;
        }

        private static string getToken(ref string s, int разрядность)
        {
            if (s.Length < разрядность) throw new System.ArgumentException();

            string result = s.Substring(0, разрядность);
            s = s.Remove(0, разрядность);

            return result;
        }

        public static int hexStrToInt(string str)
        {
            int x = 0;
            foreach (byte b in hexStrToBytes(str))
                x = 256 * x + b;
            return x;
        }

        public static byte[] hexStrToBytes(string str)
        {
            // Digits are paired from the left, so an odd last digit stands alone: "ABC" gives AB
            // and 0C, which hexStrToInt turns into 171*256+12 = 43788. An empty string gives one
            // zero byte.
            byte[] retVal = new byte[Math.Max(1, (str.Length + 1) / 2)];
            int index = 0;
            while (str.Length > 0)
            {
                int len = Math.Min(2, str.Length);
                string s = str.Substring(0, len);
                retVal[index++] = Byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
                str = str.Substring(len);
            }

            return retVal;
        }
    }
}
