using Alrelin.AppFramework;

namespace Alrelin.AutoClient.Options.Config
{
    /// <summary>
    /// Представляет информацию о сервере для ОРД
    /// </summary>
    [System.Serializable]
    public class RecognitionServer
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild the list from XML.
        /// </summary>
        public RecognitionServer() { }

        public RecognitionServer(string host, bool isConnected, bool connectionFail)
        {
            Host = host;
            IsConnected = isConnected;
            ConnectionFail = connectionFail;
        }

        /// <summary>
        /// Возвращает или задаёт хост
        /// </summary>
        public string Host { get; set; }
        /// <summary>
        /// Возвращает или задаёт подключён ли сервер
        /// </summary>
        public bool IsConnected { get; set; }
        /// <summary>
        /// Возвращает или задаёт было ли ошибка подключения
        /// </summary>
        public bool ConnectionFail { get; set; }
    }
}
