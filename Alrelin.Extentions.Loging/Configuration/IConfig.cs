using System.Drawing;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Mirivio.Extentions.Configuration
{
    /// <summary>
    /// Доступ к конфигурации комплекса: текущие настройки и их сохранение
    /// </summary>
    public interface IConfigManager
    {
        Config Current { get; }
        void Save();
        /// <summary>
        /// Демо-режим: пароли root и основного пользователя БД - старый пароль root
        /// </summary>
        void SetDemoPasswords();
        /// <summary>
        /// Есть ли пароли администратора и основного пользователя БД
        /// </summary>
        bool IsExistUserData();
    }

    /// <summary>
    /// Настройки базы данных
    /// </summary>
    public interface IDbConfig
    {
        string DbHost { get; set; }
        ushort DbPort { get; set; }
        string DatabaseName { get; }
        uint DBVersionNumber { get; }
        string UserName { get; }
        string Password { get; set; }
        string UserClientName { get; }
        string UserClientPassword { get; }
        string SdkClientName { get; }
        string SdkClientDefaultPassword { get; }
        string RootPassword { get; set; }
        string RootPasswordOld { get; }
        string RootPasswordOptional { get; }
        string NewRootPassword { get; }
        string AdminName { get; }
        string AdminDefaultPassword { get; }
        uint DefaultAdminFlag { get; }
        string GuestName { get; }
        string GuestDefaultPassword { get; }
        uint DefaultGuestFlag { get; }
        string OptionFlagName { get; }
        string DefaultPolicyName { get; }
    }

    /// <summary>
    /// Настройки сервера распознавания
    /// </summary>
    public interface IServerConfig
    {
        string ApplicationKey { get; }
        int MaxChannelCount { get; }
        int DefaultCellKey { get; }
        string[] DefaultChannalsNames { get; }
        bool IsMaxiVersion { get; }
        string LocalIpAddressListening { get; set; }
        Image LoadingServerImg { get; }
    }

    /// <summary>
    /// Настройки клиента
    /// </summary>
    public interface IClientConfig
    {
        Image ConnectingServersImg { get; }
    }

    /// <summary>
    /// Сведения для установки
    /// </summary>
    public interface IInstallConfig
    {
        string ServerVersion { get; }
        string ClientVersion { get; }
    }
}
