/*
 * Converts channel lists between a '$'-joined string, an array of names and a parenthesized SQL
 * condition joined with OR. Conditions can be built either from the names in a coded string or
 * from the indexes set in a BitArray. Both builders return null when there is nothing to match.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Alrelin.BL.BD.Requests;

namespace Alrelin.BL.BD.Channels
{
    public sealed class ChannelParser
    {
        private static readonly char _delimiter = '$';
        private ChannelParser() { }

        /// <summary>
        /// Each element is cast to string, so a non-string element throws. Elements are joined with
        /// '$' and no trailing delimiter: ["A","B"] gives "A$B", and an empty list gives "".
        /// </summary>
        public static string GetCodedString(ArrayList args)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < args.Count; i++)
            {
                var arg = (string)args[i];
                sb.Append(arg);

                if (i != args.Count - 1)
                {
                    sb.Append(_delimiter);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splitting "" yields one empty name rather than an empty array.
        /// </summary>
        public static string[] GetChannelNames(string codedString)
        {
            return codedString.Split(_delimiter);
        }

        /// <summary>
        /// With column "ch", "A$B" becomes "( ch = 'A'  OR  ch = 'B' )", each name passed through
        /// DBRequester.CodeString. A null or empty input gives null.
        /// </summary>
        public static string GetDBRequestString(string codedString, string channelColumnName)
        {
            if (String.IsNullOrEmpty(codedString))
            {
                return null;
            }

            var channelNames = codedString.Split(_delimiter);

            StringBuilder sb = new StringBuilder();

            sb.Append("(");

            for (int i = 0; i < channelNames.Length; i++)
            {
                sb.Append(string.Format(" {0} = '{1}' ", channelColumnName, DBRequester.CodeString(channelNames[i])));
                if (i != channelNames.Length - 1)
                {
                    sb.Append(" OR ");
                }
            }

            sb.Append(")");

            return sb.ToString();
        }

        public static string GetDBRequestString(BitArray channelsIndexes, string channelColumnName)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("(");

            for (int i = 0; i < channelsIndexes.Length; i++)
            {
                // A length of 1 means only "(" has been written, so " OR " is added only before
                // the second and later matches.
                if(channelsIndexes[i])
                {
                    if (sb.Length != 1)
                    {
                        sb.Append(" OR ");
                    }

                    sb.Append(string.Format(" {0} = {1} ", channelColumnName, i));
                }
            }

            // No set bits leaves just "(", so null is returned instead of "()".
            if (sb.Length == 1)
            {
                return null;
            }

            sb.Append(")");

            return sb.ToString();
        }
    }
}
