// Stands in for the HASP protection key of the suite (a device): no key is ever found here, so every
// check reports the missing key and the programs take their own demo paths. Nothing passes the check.
using System;

namespace Alrelin.Extentions.HaspWrapper
{
    public class HaspException : Exception
    {
        public HaspException(string message) : base(message) { }
    }

    public class HaspHelper
    {
        private const string NoKeyMessage = "Ключ защиты HASP не найден";
        private static readonly object _lockObj = new object();
        private static HaspHelper _instance;

        /// <summary>Число каналов, разрешенных ключом (0 без ключа)</summary>
        private int _channels;

        public static HaspHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                            _instance = new HaspHelper();
                    }
                }
                return _instance;
            }
        }

        private HaspHelper() { }

        /// <summary>Поиск ключа: устройства здесь нет.</summary>
        private static bool FindKey()
        {
            return false;
        }

        private static void CheckKey()
        {
            if (!FindKey())
                throw new HaspException(NoKeyMessage);
        }

        /// <summary>null - ключ найден, иначе описание ошибки</summary>
        public string GetHaspError()
        {
            try
            {
                CheckKey();
                return null;
            }
            catch (HaspException e)
            {
                return e.Message;
            }
        }

        /// <summary>Пароли БД хранятся в памяти ключа; без ключа - HaspException.</summary>
        public void UncryptPswd()
        {
            CheckKey();
        }

        /// <summary>Читает из ключа разрешенное число каналов; без ключа каналов нет.</summary>
        public void SetConfigurations()
        {
            _channels = 0;
        }

        public int GetChannelsNumber()
        {
            return _channels;
        }

        public bool IsChannelEnabled(int channelNumber)
        {
            return channelNumber >= 0 && channelNumber < _channels;
        }
    }
}
