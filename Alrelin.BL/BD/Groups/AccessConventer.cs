/*
 * Translates between the stored Access enum and the VisibleAccess enum shown to users, and between
 * VisibleAccess and its display text. The two enum mappings are not symmetric: any Access value
 * other than the two explicit ones becomes Игнорировать, which converts back as
 * ИгнорироватьАвтомобиль. The text conversions are exact inverses over the three constants, so
 * text produced by VisibleAccessToString always parses back to the same value.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Alrelin.BL.BD.Groups
{
    public class AccessConventer
    {
        /// <summary>
        /// Each constant is both the displayed text and the only string StringToVisibleAccess
        /// accepts, so editing one changes both directions at once.
        /// </summary>
        public const string ALLOW = "Доступ разрешен";
        public const string DISALLOW = "Доступ запрещен";
        public const string IGNORE = "Игнорировать";

        public static VisibleAccess ConvertToVisibleAccess(Access a)
        {
            switch (a)
            {
                case Access.ДоступРазрешен:
                    return VisibleAccess.Разрешен;
                case Access.ДоступЗапрещен:
                    return VisibleAccess.Запрещен;
                default:
                    return VisibleAccess.Игнорировать;
            }
        }
        public static Access ConvertToAccess(VisibleAccess a)
        {
            switch (a)
            {
                case VisibleAccess.Запрещен:
                    return Access.ДоступЗапрещен;
                case VisibleAccess.Разрешен:
                    return Access.ДоступРазрешен;
                default:
                    return Access.ИгнорироватьАвтомобиль;
            }
        }
        public static string VisibleAccessToString(VisibleAccess acs)
        {
            switch (acs)
            {
                case VisibleAccess.Разрешен:
                    return ALLOW;
                case VisibleAccess.Запрещен:
                    return DISALLOW;
                case VisibleAccess.Игнорировать:
                    return IGNORE;
                default:
                    throw new Exception("Неизвестный VisibleAccess");
            }
        }
        public static VisibleAccess StringToVisibleAccess(string str)
        {
            // Matching is exact and case-sensitive; null or any other text falls to default and
            // throws.
            switch (str)
            {
                case ALLOW:
                    return VisibleAccess.Разрешен;
                case DISALLOW:
                    return VisibleAccess.Запрещен;
                case IGNORE:
                    return VisibleAccess.Игнорировать;
                default:
                    throw new Exception("Неизвестный VisibleAccess");
            }
        }
    }
}
