using Connections;

namespace vi
{
    public static class Access
    {
        private const int minClientRightLevel = 0;
        private const int maxClientRightLevel = 12;
        private const int maxClientDominationRightLevel = 11;
        private const int maxClientNVRRightLevel = 12;
        private const int minServerRightLevel = 0;
        private const int maxServerRightLevel = 120;
        private const int maxServerDominationRightLevel = 101;
        private const int maxServerNVRRightLevel = 120;

        /// <summary>
        /// Для приложения уровень с 1 до 11 записывается, как есть, на 10%, 20%,... сервера (то есть *10).
        /// Для всех остальных значений на клиент передаётся целое число от 0 до 12, сервер делит его на 10 и округляет в большую.
        /// </summary>
        public static int server2app(int value, ВерсияСервера version)
        {
            // Examples: 45 gives 5, 40 gives 4, 0 and negatives give 0. 101 and above gives 11.
            // 120 and above gives 12, but only for an NVR server, otherwise 11.
            if ((value >= maxServerNVRRightLevel) && version.этоNVR)
                return maxClientNVRRightLevel;
            if (value >= maxServerDominationRightLevel)
                return maxClientDominationRightLevel;

            int remainerFrom100 = value % 10;
            value /= 10;
            if (remainerFrom100 > 0)
                ++value;
            if (value <= 0)
                return 0;
            return value;
        }

        /// <summary>
        /// Для приложения уровень с 1 до 11 записывается, как есть, на 10%, 20%,... сервера (то есть *10).
        /// Для всех остальных значений на клиент передаётся целое число от 0 до 12, сервер делит его на 10 и округляет в большую.
        /// </summary>
        public static int app2server(int value)
        {
            if (value >= maxClientRightLevel)
                return maxServerNVRRightLevel;
            if (value >= maxClientDominationRightLevel)
                return maxServerDominationRightLevel;

            if (value > 1)
                value *= 10;

            return value;
        }
    }
}
