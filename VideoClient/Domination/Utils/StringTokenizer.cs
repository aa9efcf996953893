/*
 * Reads a string from left to right through a single cursor, and each successful read moves the
 * cursor past what it consumed. The Try methods leave the cursor in place when no delimiter or
 * digit is found and then return an empty string or null. Callers chain these reads and test
 * IsDone to require that no text is left over.
 */
using System;

namespace Domination.Utils
{
    public class StringTokenizer
    {
        private readonly string s;
        private int startIndex;

        public bool IsDone
        {
            get { return startIndex >= s.Length; }
        }

        public StringTokenizer(string s)
        {
            this.s = s ?? string.Empty;
            startIndex = 0;
        }

        /// <summary>
        /// Uses the last delimiter in the whole string. If that delimiter is absent or lies before
        /// the cursor, returns empty without moving. An empty result can also be a real empty
        /// token, when the delimiter sits right at the cursor.
        /// </summary>
        public string TryGetTokenGreedily(params char[] delimiters)
        {
            int delimiterIndex = s.LastIndexOfAny(delimiters);
            if(delimiterIndex < startIndex)
                return string.Empty;
            var token = s.Substring(startIndex, delimiterIndex - startIndex);
            startIndex = delimiterIndex + 1;
            return token;
        }

        public string TryGetToken(params char[] delimiters)
        {
            int delimiterIndex = s.IndexOfAny(delimiters, startIndex);
            if(delimiterIndex < 0)
                return string.Empty;
            var token = s.Substring(startIndex, delimiterIndex - startIndex);
            startIndex = delimiterIndex + 1;
            return token;
        }

        public string GetToken(params char[] delimiters)
        {
            int delimiterIndex = s.IndexOfAny(delimiters, startIndex);
            if(delimiterIndex < 0)
            {
                var reminder = s.Substring(startIndex);
                startIndex = s.Length;
                return reminder;
            }
            var token = s.Substring(startIndex, delimiterIndex - startIndex);
            startIndex = delimiterIndex + 1;
            return token;
        }

        /// <summary>
        /// Takes the run of char.IsNumber characters and accepts no sign. The cursor stays past
        /// that run even when int.TryParse then rejects it, for example when the run is too long
        /// for an int.
        /// </summary>
        public int? TryGetNumber()
        {
            var numberString = string.Empty;
            while(startIndex < s.Length)
            {
                char currentChar = s[startIndex];
                if(!char.IsNumber(currentChar))
                    break;
                
                numberString += currentChar.ToString();
                startIndex++;
            }
            int result;
            if(string.IsNullOrEmpty(numberString) || !int.TryParse(numberString, out result))
                return null;
            return result;
        }

        public string GetReminder()
        {
            var reminder = s.Substring(Math.Min(startIndex, s.Length));
            startIndex = s.Length;
            return reminder;
        }

        /// <summary>
        /// An empty token still consumes its delimiter, so for ":x" this returns "x".
        /// </summary>
        public string GetTokenOrReminder(params char[] delimiters)
        {
            var token = TryGetToken(delimiters);
            if(!string.IsNullOrEmpty(token))
                return token;
            return GetReminder();
        }

        public char PeekNextChar()
        {
            if(startIndex >= s.Length)
                return '\0';
            return s[startIndex];
        }
    }
}
