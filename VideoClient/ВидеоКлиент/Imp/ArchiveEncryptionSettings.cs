/*
 * Exposes the server's archive encryption setting through a property grid. Writing a non-empty
 * password stores it and sets the enabled flag to 1. Writing an empty or null password erases the
 * stored password and sets the flag to 0.
 */
using System;

using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    [System.ComponentModel.TypeConverter(typeof(ArchiveEncryptionSettingsConverter))]
    public class ArchiveEncryptionSettings
    {
        private const string password = "password";
        private const string password_enabled = "archiveEncryption";

        private readonly Сервер _server;

        /// <summary>
        /// True only when the server's integer setting under the enabled key equals 1.
        /// </summary>
        public bool Enabled { get { return _server.получитьНастройкуInt(password_enabled) == 1; } }

        [System.ComponentModel.Description("Шифрование архива исключает несанкционированный доступ к архиву.")]
        [System.ComponentModel.DisplayName("Пароль архива")]
        [МультиНастройка(false)]
        [System.ComponentModel.PasswordPropertyText(true)]
        public string Password
        {
            // The getter always returns an empty string, so the stored password is never read back
            // through this property.
            get { return String.Empty; }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _server.стеретьНастройку(password);
                    _server.изменитьНастройку(password_enabled, 0);
                }
                else
                {
                    _server.изменитьНастройку(password, value);
                    _server.изменитьНастройку(password_enabled, 1);
                }
            }
        }

        public ArchiveEncryptionSettings(Сервер server)
        {
            _server = server;
        }

        /// <summary>
        /// Matches only the exact key "server.archiveEncryption"; the value argument is not used.
        /// </summary>
        public bool опознатьНастройку(string настройка, string value)
        {
            return настройка == "server.archiveEncryption";
        }
    }
}
