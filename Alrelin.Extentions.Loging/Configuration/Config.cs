/*
 * Holds the complex's configuration. Only the properties in the first region lack XmlIgnore, so
 * only they are written to and read from XML. Every other property returns a fixed or computed
 * value on each read and is never stored. The constructor fills in defaults before deserialization
 * applies the stored values.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Mirivio.Extentions.Configuration.Implimentation
{
    /// <summary>
    /// Конфигурация комплекса. Изменяемые настройки хранятся в файле (см. ConfigManager),
    /// остальное - постоянные значения комплекса.
    /// </summary>
    [Serializable]
    [XmlRoot("Configuration")]
    public class Config : IDbConfig, IServerConfig, IClientConfig, IInstallConfig
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; it runs before stored
        /// elements are applied, so these values stay only for elements absent from the file.
        /// </summary>
        public Config()
        {
            DbHost = "localhost";
            DbPort = 3306;
            // The "N" format gives 32 hex digits without hyphens; each new Config gets a fresh key
            // unless the loaded file supplies one.
            ApplicationKey = Guid.NewGuid().ToString("N");
        }

        #region Хранимые настройки
        public string DbHost { get; set; }
        public ushort DbPort { get; set; }
        /// <summary>
        /// These have no default, so they stay null until the file or a caller sets them.
        /// </summary>
        public string Password { get; set; }
        public string RootPassword { get; set; }
        public string ApplicationKey { get; set; }
        public bool IsMaxiVersion { get; set; }
        public string LocalIpAddressListening { get; set; }
        #endregion

        #region База данных
        [XmlIgnore] public string DatabaseName { get { return "dmn_auto"; } }
        [XmlIgnore] public uint DBVersionNumber { get { return 23; } }
        [XmlIgnore] public string UserName { get { return "auto_server"; } }
        [XmlIgnore] public string UserClientName { get { return "auto_client"; } }
        [XmlIgnore] public string UserClientPassword { get { return "auto_client_psw"; } }
        [XmlIgnore] public string SdkClientName { get { return "auto_sdk"; } }
        [XmlIgnore] public string SdkClientDefaultPassword { get { return "auto_sdk_psw"; } }
        [XmlIgnore] public string RootPasswordOld { get { return "auto_root_old"; } }
        [XmlIgnore] public string RootPasswordOptional { get { return "auto_root_opt"; } }
        [XmlIgnore] public string NewRootPassword { get { return "auto_root_new"; } }
        [XmlIgnore] public string AdminName { get { return "root"; } }
        [XmlIgnore] public string AdminDefaultPassword { get { return "masterkey"; } }
        [XmlIgnore] public uint DefaultAdminFlag { get { return 255; } }
        [XmlIgnore] public string GuestName { get { return "guest"; } }
        [XmlIgnore] public string GuestDefaultPassword { get { return "guest"; } }
        [XmlIgnore] public uint DefaultGuestFlag { get { return 16; } }
        [XmlIgnore] public string OptionFlagName { get { return "Flags"; } }
        [XmlIgnore] public string DefaultPolicyName { get { return "default_policy"; } }
        #endregion

        #region Сервер и клиент
        [XmlIgnore] public int MaxChannelCount { get { return 4; } }
        /// <summary>
        /// Ключ параметров распознавания по умолчанию (строка car_rec_param с channel_index = -1)
        /// </summary>
        [XmlIgnore] public int DefaultCellKey { get { return -1; } }
        /// <summary>
        /// Each read builds a new array, so a caller changing it affects no one else; its four
        /// names match MaxChannelCount.
        /// </summary>
        [XmlIgnore] public string[] DefaultChannalsNames
        {
            get { return new[] { "Канал 1", "Канал 2", "Канал 3", "Канал 4" }; }
        }
        /// <summary>
        /// Заставки при загрузке сервера и подключении клиента (пустые)
        /// </summary>
        [XmlIgnore] public Image LoadingServerImg { get { return new Bitmap(400, 300); } }
        /// <summary>
        /// Like LoadingServerImg, each read creates a new blank 400x300 Bitmap that the caller owns
        /// and should dispose.
        /// </summary>
        [XmlIgnore] public Image ConnectingServersImg { get { return new Bitmap(400, 300); } }
        #endregion

        #region Установка
        /// <summary>
        /// The version is read from the assembly that holds Config, and ClientVersion returns the
        /// same string.
        /// </summary>
        [XmlIgnore] public string ServerVersion { get { return typeof(Config).Assembly.GetName().Version.ToString(); } }
        [XmlIgnore] public string ClientVersion { get { return ServerVersion; } }
        #endregion
    }
}
