/*
 * Converts between the short codes stored in the database and the values used in code. It maps
 * direction codes and Russian labels to and from the CarDescription direction constants, access
 * letters to and from the Access enum, and the alert flag to a letter. It also reads nullable or
 * special strings from a MySqlDataReader. Unknown input does not throw in the switches, since each
 * one falls back to an unknown value.
 */
using System.Text;
using Alrelin.AppFramework;
using Alrelin.Extentions.Loging;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
    public class DataBaseConverter : DBRequester
    {
        /// <summary>Travel direction as CarDescription.carDirection holds it.</summary>
        public enum Direction
        {
            Up = CarDescription.DirectionUp,
            Down = CarDescription.DirectionDown,
            Unknown = CarDescription.DirectionNone
        }

        public const string DirectionUp = "up";
        public const string DirectionDown = "down";
        public const string DirectionUnknown = "unkn";

        public const string DirectionUpRus = "вверх";
        public const string DirectionDownRus = "вниз";
        public const string DirectionUnknownRus = "неизвестно";

        //доступ
        public const string AccessYes = "Y";
        public const string AccessNo = "N";
        public const string AccessIgnore = "I";
        public const string AccessUnknown = "U";

        //тревога
        public const string AlertYes = "Y";
        public const string AlertNo = "N";

        /// <summary>
        /// Private, so the class is used only through its static members and cannot be instantiated
        /// or derived from outside.
        /// </summary>
        private DataBaseConverter()
        {
        }

        /// <summary>
        /// A stored value of exactly "|" becomes the fixed label неопознан. Any other value, null
        /// included, goes to DataBaseStrToStr.
        /// </summary>
        public static string ConvertCarNoFromDBString(string dbCarNo)
        {
            return dbCarNo == "|" ? "неопознан" : DataBaseStrToStr(dbCarNo);
        }

        /// <summary>
        /// Returns null for a database NULL, otherwise the text decoded with DecodeString.
        /// </summary>
        public static string GetString(int index, MySqlDataReader reader)
        {
            if(!reader.IsDBNull(index))
                return DecodeString(reader.GetString(index));
            return null;
        }

        /// <summary>
        /// The raw value is compared before decoding: NULL and exactly default_policy both give the
        /// label [политика по умолчанию], and any other group name is decoded.
        /// </summary>
        public static string GetGroupName(int index, MySqlDataReader reader)
        {
            if (!reader.IsDBNull(index) && reader.GetString(index) != "default_policy")
                return DecodeString(reader.GetString(index));
            return "[политика по умолчанию]";
        }

        public static string AlertToDBString(bool alert)
        {
            return alert ? AlertYes : AlertNo;
        }

        /// <summary>
        /// Any int other than the up and down constants, DirectionNone included, gives unkn.
        /// Example: CarDescription.DirectionUp gives up, and DBStringToDirection("up") returns that
        /// same int.
        /// </summary>
        public static string DirectionToDBString(int direction)
        {
            switch (direction)
            {
                case (int) Direction.Up:
                    return DirectionUp;
                case (int) Direction.Down:
                    return DirectionDown;
                default:
                    return DirectionUnknown;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Up" or null maps to Direction.Unknown.
        /// </summary>
        public static int DBStringToDirection(string str)
        {
            switch (str)
            {
                case DirectionUp:
                    return (int) Direction.Up;
                case DirectionDown:
                    return (int) Direction.Down;
                default:
                    return (int) Direction.Unknown;
            }
        }

        /// <summary>
        /// Any Access value other than the three listed, Неизвестно for example, is stored as U.
        /// </summary>
        public static string AccessToDBString(Access access)
        {
            switch (access)
            {
                case Access.ДоступРазрешен:
                    return AccessYes;
                case Access.ДоступЗапрещен:
                    return AccessNo;
                case Access.ИгнорироватьАвтомобиль:
                    return AccessIgnore;
                default:
                    return AccessUnknown;
            }
        }

        /// <summary>
        /// Reverses AccessToDBString; U, any unrecognised string and null all give
        /// Access.Неизвестно.
        /// </summary>
        public static Access DBStringToAccess(string str)
        {
            switch (str)
            {
                case AccessYes:
                    return Access.ДоступРазрешен;
                case AccessNo:
                    return Access.ДоступЗапрещен;
                case AccessIgnore:
                    return Access.ИгнорироватьАвтомобиль;
                default:
                    return Access.Неизвестно;
            }
        }

        /// <summary>
        /// Turns a stored direction code into its Russian label, recognising only up and down;
        /// anything else gives неизвестно.
        /// </summary>
        public static string DBStringToRusDirection(string directionEng)
        {
            switch (directionEng)
            {
                case DirectionUp:
                    return DirectionUpRus;
                case DirectionDown:
                    return DirectionDownRus;
                default:
                    return DirectionUnknownRus;
            }
        }

        /// <summary>
        /// Reverses DirectionToRus; the label must match exactly, otherwise the result is
        /// Direction.Unknown.
        /// </summary>
        public static int RusDirectionToDirection(string directionRus)
        {
            switch (directionRus)
            {
                case DirectionUpRus:
                    return (int) Direction.Up;
                case DirectionDownRus:
                    return (int) Direction.Down;
                default:
                    return (int) Direction.Unknown;
            }
        }

        public static string DirectionToRus(int dir)
        {
            switch (dir)
            {
                case (int)Direction.Up:
                    return DirectionUpRus;
                case (int)Direction.Down:
                    return DirectionDownRus;
                default:
                    return DirectionUnknownRus;
            }
        }
    }
}
