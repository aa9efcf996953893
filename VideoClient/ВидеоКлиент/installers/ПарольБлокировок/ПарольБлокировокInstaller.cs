/*
 * Stores a password in the HKLM registry hive. Null or empty input writes nothing. Otherwise the
 * text is encrypted with CryptHelper.encrypt and a new RijndaelManaged, then written as the
 * "password" value of a created subkey. Only registry failures are wrapped in InstallException,
 * which keeps the cause as its inner exception. Encryption runs outside the try.
 */
using System;
using Microsoft.Win32;
using System.Configuration.Install;
using Utils;
using System.Security.Cryptography;

namespace ВидеоКлиент.installers.ПарольБлокировок
{
    public class ПарольБлокировокInstaller
    {
        public static void Install(string password)
        {
            if (String.IsNullOrEmpty(password))
                return;
            
            password = CryptHelper.encrypt(password,new RijndaelManaged());
            try
            {
                RegistryKey root = Registry.LocalMachine.CreateSubKey("Software\\Torlarex\\Domination\\Locks\\password");
                root.SetValue("password", password);
                root.Close();
            }
            catch (Exception ex)
            {
                throw new InstallException("Ошибка записи в реестр. " + ex.Message, ex);
            }
        }
    }
}
