using System;
using System.Text;

namespace commonUtils
{
    /// <summary>
    /// Strings of the server protocol: one byte a character (the low byte of the char), text
    /// fields in Windows-1251.
    /// </summary>
    public static class DominationEncoding
    {
        private static Encoding win1251;

        private static Encoding Win1251
        {
            get { return win1251 ?? (win1251 = Encoding.GetEncoding(1251)); }
        }

        /// <summary>
        /// The string's bytes written from offset on, followed by a 0 byte; null for null.
        /// </summary>
        public static byte[] EncodeString(string str, int offset)
        {
            if (str == null)
                return null;
            var result = new byte[offset + str.Length + 1];
            for (int i = 0; i < str.Length; i++)
                result[offset + i] = (byte)(str[i] & 0xff);
            return result;
        }

        /// <summary>
        /// The characters of data from start up to end (not included), stopping at a 0 byte.
        /// </summary>
        public static string GetString(byte[] data, int start, int end)
        {
            end = Math.Min(end, data.Length);
            var sb = new StringBuilder(Math.Max(0, end - start));
            for (int i = start; i < end && data[i] != 0; i++)
                sb.Append((char)data[i]);
            return sb.ToString();
        }

        /// <summary>
        /// Like GetString, the bytes read as Windows-1251 text.
        /// </summary>
        public static string GetString1251(byte[] data, int start, int end)
        {
            end = Math.Min(end, data.Length);
            int stop = start;
            while (stop < end && data[stop] != 0)
                stop++;
            return stop > start ? Win1251.GetString(data, start, stop - start) : string.Empty;
        }

        /// <summary>
        /// Text as it goes on the wire: each character stands for one Windows-1251 byte.
        /// </summary>
        public static string ReencodeFrom1251(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var bytes = Win1251.GetBytes(text);
            var chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                chars[i] = (char)bytes[i];
            return new string(chars);
        }

        /// <summary>
        /// The reverse of ReencodeFrom1251: wire characters read as Windows-1251 text.
        /// </summary>
        public static string ReencodeTo1251(string wire)
        {
            if (string.IsNullOrEmpty(wire))
                return wire;
            var bytes = new byte[wire.Length];
            for (int i = 0; i < wire.Length; i++)
                bytes[i] = (byte)(wire[i] & 0xff);
            return Win1251.GetString(bytes);
        }
    }
}
