/*
 * Splits an IP-camera source string into a network address and a chip index, filling in port 7000
 * when the address has none. FromSourceString takes the text after '@', cuts the address at the
 * first '/', and reads the chip number after it. The number may be followed by a '/' or '?' tail,
 * which is trimmed off. Empty gives a zero value with an empty host and port 0.
 */
using System.Linq;
using Domination.Net;

namespace DominationAnalytics.AnalyticsServer
{
    internal struct NetAddressAndIndex
    {
        internal NetAddress Address { get; }
        internal int Index { get; }

        public NetAddressAndIndex(string address, int index)
        {
            if (!address.Contains(':'))
            {
                address += ":7000";
            }
            Address = NetAddress.TryParse(address);
            Index = index;
        }

        public NetAddressAndIndex(NetAddress address, int index)
        {
            Address = address;
            Index = index;
        }

        /// <summary>
        /// A new value is built on each read.
        /// </summary>
        public static NetAddressAndIndex Empty
        {
            get { return new NetAddressAndIndex(NetAddress.Create("", 0), 0); }
        }

        /// <summary>
        /// Парсит код камеры для получения её хоста и индекса чипа
        /// </summary>
        /// <param name="source">код ИП-камеры</param>
        /// <returns>NetAddressAndIndex из исходной строки</returns>
        public static NetAddressAndIndex FromSourceString(string source)
        {
            const char delimiter = '@';
            var index = source.IndexOf(delimiter);
            // With no '@' at all, IndexOf returns -1 and Substring(0) keeps the whole string as
            // the address part.
            if (index == 0) return Empty; // нет адреса
            string addessIndexPart = source.Substring(index + 1);

            var slashIndex = addessIndexPart.IndexOf('/');
            var chipIndex = -1;
            // Example: "x@host" gives "host:7000" with chip -1.
            if (slashIndex == -1) return new NetAddressAndIndex(addessIndexPart, chipIndex); //семейство не поддерживает слэши - нет данных о чипе

            string address = addessIndexPart.Substring(0, slashIndex);

            string chipIndexPart = addessIndexPart.Substring(slashIndex + 1);

            // A failed TryParse sets chipIndex to 0, so from here the fallback result is 0, not
            // -1.
            if (int.TryParse(chipIndexPart, out chipIndex)) return new NetAddressAndIndex(address, chipIndex);

            var cleanerEndChars = new[] { '/', '?' }; // нужно отсечь хвостовые символы в номере чипа
            // The '/' tail is tried before the '?' tail, and the first prefix that parses wins.
            // For example, "2?x" parses to 2, and "x/3" leaves 0.
            foreach (var endChar in cleanerEndChars)
            {
                var endIndex = chipIndexPart.IndexOf(endChar);
                if (endIndex != -1)
                {
                    if (int.TryParse(chipIndexPart.Substring(0, endIndex), out chipIndex)) break;
                }
            }
            return new NetAddressAndIndex(address, chipIndex);
        }
    }
}
