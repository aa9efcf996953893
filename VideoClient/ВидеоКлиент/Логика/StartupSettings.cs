namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Single shared instance; the private constructor keeps other code from creating another one.
    /// </summary>
    public class StartupSettings
    {
        private StartupSettings()
        {
        }

        public static StartupSettings Instance { get; } = new StartupSettings();

        /// <summary>
        /// Периодичность сигнала о том, что наше клиент на связи.
        /// </summary>
        public uint KeepAliveSignalIntervalSeconds
        {
            get; set;
        }

        public string WcfLogin
        {
            get; set;
        }

        public string WcfPassword
        {
            get; set;
        }

        public float TitlesScaleFactor
        {
            get; set;
        }

        public float TitlesSizeDifferenceFactor
        {
            get; set;
        }

        public int TimegapDefaultValue
        {
            get; set;
        }
        
        /// <summary>
        /// Defaults to four entries, one per player speed step; code reading it by index expects at
        /// least that many.
        /// </summary>
        public int[] PlayerSpeedSkipFrames
        {
            get; set;
        } = { 0, 0, 1, 2 };

        public int PlayerViewHoldPeriodMinutes
        {
            get; set;
        }

        public bool DontShowSecondNetworkWarning
        {
            get; set;
        }

        /// <summary>
        /// Порт псевдосервера (видео клиента другим клиентам); 0 — псевдосервер не запускается.
        /// </summary>
        public int PseudoServerPort
        {
            get; set;
        }

        /// <summary>
        /// Адрес, на который уходит поиск серверов в сети (UDP "servers", порт 7002).
        /// </summary>
        public string ServersSearchAddress
        {
            get; set;
        } = "255.255.255.255";

        /// <summary>
        /// Порт управления клиентом внешней программой (SDK по TCP); 0 — не слушается.
        /// </summary>
        public int SDKPort
        {
            get; set;
        }
    }
}
