/*
 * Converts Access values to the one-letter codes stored in the database and back. Both directions
 * rely on the index positions that dbAccessStrings and accessArray share.
 */
using System;

namespace Alrelin.BL.BD
{
    public sealed class AccessParser
    {
        //последовательность и число элементов в массивах accessArray и dbAccessStrings должны совпадать

        private AccessParser() { }
        /// <summary>
        /// Uses fixed indices into dbAccessStrings rather than looking in accessArray, so each
        /// case's index must stay in step with accessArray's order. For example, ДоступЗапрещен
        /// gives index 1, which is "N". Any other enum value throws.
        /// </summary>
        public static string AccessToDBString(Access access)
        {
            switch (access)
            {
                case Access.ДоступЗапрещен:
                    return dbAccessStrings[1];
                case Access.ДоступРазрешен:
                    return dbAccessStrings[0];
                case Access.ИгнорироватьАвтомобиль:
                    return dbAccessStrings[2];
                case Access.Неизвестно:
                    return dbAccessStrings[3];
                default:
                    throw new Exception("Неизвестный уровень доступа");
            }
        }

        /// <summary>
        /// Linear search with ordinal, case-sensitive equality: "N" is found at index 1 and yields
        /// accessArray[1]. Null, lower case or any unlisted code falls through to FormatException.
        /// </summary>
        public static Access DBStringToAccess(string dbStr)
        {
            for (int i = 0; i < dbAccessStrings.Length; i++)
            {
                if (dbAccessStrings[i] == dbStr)
                {
                    return accessArray[i];
                }
            }
            throw new FormatException();
        }

        public static readonly string[] dbAccessStrings = { "Y", "N", "I", "U" };
        private static readonly Access[] accessArray =
        {
            Access.ДоступРазрешен,
            Access.ДоступЗапрещен,
            Access.ИгнорироватьАвтомобиль,
            Access.Неизвестно
        };
    }
}
