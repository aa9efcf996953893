/*
 * Hands out increasing uint frame keys, stamping each into the first four bytes of a buffer and
 * reading it back from there. One lazily created instance holds the counter, and both the instance
 * lookup and the stamping run under the same named lock.
 */
using Alrelin.AppFramework.Core.Lock;
using System;

namespace Alrelin.Auto.Core.Images
{
    public class KeyCreator
    {
        private static NamedObject _syncRoot = new NamedObject("синхронизация индексов кадров");

        private static KeyCreator _instance = null;

        uint _key;

        private KeyCreator()
        {
            _key = 0;
        }

        byte[] NextKey()
        {
            _key++;
            return BitConverter.GetBytes(_key);
        }

        static uint ConvertKey(byte[] bytes)
        {
            return BitConverter.ToUInt32(bytes, 0);
        }
        public static KeyCreator Instance
        {
            get
            {
                using(TimedLock.Lock(_syncRoot))
                {
                    if (_instance == null)
                    {
                        _instance = new KeyCreator();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// data must hold at least four bytes. The first key is 1, and the returned value is read
        /// while the lock is still held, so it equals the bytes just written.
        /// </summary>
        public static uint EnterKey(byte[] data)
        {
            using (TimedLock.Lock(_syncRoot))
            {
                byte[] key = Instance.NextKey();
                for (int i = 0; i < sizeof(uint); i++)
                {
                    data[i] = key[i];
                }

                return Instance._key;
            }
        }
        /// <summary>
        /// Reads the four bytes in the same BitConverter byte order EnterKey used to write them, so
        /// a stamped buffer yields its key back.
        /// </summary>
        public static uint ExtractKey(byte[] data)
        {
            byte[] key = new byte[sizeof(uint)];

            for (int i = 0; i < sizeof(uint); i++)
            {
                key[i] = data[i];
            }
            return ConvertKey(key);
        }
    }
}
