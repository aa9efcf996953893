/*
 * Encrypts a string with DES under a fixed key and IV, then returns the cipher bytes as a run of
 * decimal digits. One shared instance is built lazily through Instance, and its constructor sets
 * up the ASCII encoder and the DES provider once. CodeString pads the input, encrypts it through a
 * memory-backed crypto stream and passes the result to CodeSafeString.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Alrelin.AppFramework.Utils
{
    public class Crypher
    {
        private DESCryptoServiceProvider des;
        private ASCIIEncoding enc;

        private static Crypher _instance = null;
        public static Crypher Instance 
        {          
            get 
            {
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        // Checked again inside the lock, so two threads that both pass the first
                        // test still create only one instance.
                        if (_instance == null)
                        {
                            _instance = new Crypher();
                        }
                    }
                }
                return _instance;
            }
        }

        readonly string iVstr = "-_\0t?\x11G8";
        readonly string keyStr = "@Q9Fg\x15gb";

        private Crypher() 
        {
            enc = new ASCIIEncoding();
            des = new DESCryptoServiceProvider();
            
            des.IV = enc.GetBytes(iVstr);
            des.Key = enc.GetBytes(keyStr);
        }

        public string CodeString(string str)
        {
            int count = str.Length;
            // This always adds one to eight '=' characters so the length becomes a multiple of the
            // 8-byte DES block: a 5-character input gets 3, and an 8-character input gets a full
            // 8.
            int addCount = 8 - count % 8;
            StringBuilder sb = new StringBuilder(str);
            sb.Append('=', addCount);

            MemoryStream mem = new MemoryStream();
            ICryptoTransform enctrans = des.CreateEncryptor(des.Key, des.IV);
            CryptoStream cs = new CryptoStream(mem, enctrans, CryptoStreamMode.Write);

            byte[] arrbit = enc.GetBytes(sb.ToString());
            cs.Write(arrbit, 0, arrbit.Length);
            int memLen = (int)mem.Position;
            byte[] arr = new byte[memLen];
            mem.Position = 0;
            mem.Read(arr, 0, memLen);
            cs.Close();

            return CodeSafeString(enc.GetString(arr));
        }

        #region private

        /// <summary>
        /// Each byte from Encoder.Enc is written as its decimal text with no separator, so bytes 7
        /// and 200 give "7200".
        /// </summary>
        private static string CodeSafeString(string str)
        {
            byte[] arr = Encoder.Enc.GetBytes(str);
            StringBuilder strbill = new StringBuilder();
            foreach (byte elem in arr)
                strbill.Append(elem);

            return strbill.ToString();
        }

        #region synch
        private static object lockObj = new object();
        #endregion
        #endregion
    }
}
