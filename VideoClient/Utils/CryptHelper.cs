/*
 * Converts strings to and from encrypted text with symmetric ciphers, always using the class's
 * static 32-byte key and 16-byte IV. encrypt and decrypt use a caller-supplied RijndaelManaged and
 * write ciphertext as comma-separated decimal byte values. encryptDES and decryptDES build an Aes
 * instance and use Base64 instead. Each method only reads what its own partner writes, and in all
 * four methods null or empty input gives an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utils {
    public class CryptHelper {
        /// <summary>
        /// Shared by every method and not modified anywhere in this class, so all output depends on
        /// these arrays together with the algorithm's mode and padding.
        /// </summary>
        private static readonly byte[] key=new byte[32];
        private static readonly byte[] iv=new byte[16];

        public static string encrypt(string value,RijndaelManaged myRijndael){
            if(string.IsNullOrEmpty(value)){
                return string.Empty;
            }
            Encoding encoding=new UTF8Encoding();
            ICryptoTransform encryptor=myRijndael.CreateEncryptor(key,iv);
            var memoryStream=new MemoryStream();
            var cryptoStream=new CryptoStream(memoryStream,encryptor,CryptoStreamMode.Write);
            byte[] plain=encoding.GetBytes(value);
            cryptoStream.Write(plain,0,plain.Length);
            cryptoStream.FlushFinalBlock();
            byte[] encrypted=memoryStream.ToArray();
            string result="";
            // Each ciphertext byte becomes its decimal value plus a comma; e.g. bytes 12 and 200
            // give "12,200" once the trailing comma is trimmed.
            foreach(byte b in encrypted){
                result=result+b+",";
            }
            return result.TrimEnd(',');
        }

        public static string decrypt(string value,RijndaelManaged myRijndael){
            if(string.IsNullOrEmpty(value)){
                return string.Empty;
            }
            string[] parts=value.Split(',');
            byte[] encrypted=new byte[parts.Length];
            for(int i=0;i<encrypted.Length;i++){
                byte b;
                // Any part that is not a decimal value from 0 to 255 ends the call with an empty
                // string rather than an exception.
                if(!byte.TryParse(parts[i],out b)){
                    return string.Empty;
                }
                encrypted[i]=b;
            }
            var encoding=new UTF8Encoding();
            ICryptoTransform decryptor=myRijndael.CreateDecryptor(key,iv);
            var cryptoStream=new CryptoStream(new MemoryStream(encrypted),decryptor,CryptoStreamMode.Read);
            // The buffer is sized to the ciphertext. Trailing bytes not filled by Read stay zero
            // and TrimEnd removes them, which also strips any NUL characters the original string
            // ended with.
            byte[] plain=new byte[encrypted.Length];
            cryptoStream.Read(plain,0,plain.Length);
            return encoding.GetString(plain).TrimEnd('\0');
        }

        public static string encryptDES(string value){
            if(string.IsNullOrEmpty(value)){
                return string.Empty;
            }
            SymmetricAlgorithm des=Aes.Create();
            using(var memoryStream=new MemoryStream()){
                using(var cryptoStream=new CryptoStream(memoryStream,des.CreateEncryptor(key,iv),CryptoStreamMode.Write)){
                    byte[] plain=Encoding.UTF8.GetBytes(value);
                    cryptoStream.Write(plain,0,plain.Length);
                }
                // Disposing the CryptoStream above flushes the final block, so the memory stream
                // is complete when it is read here.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        public static string decryptDES(string value){
            if(string.IsNullOrEmpty(value)){
                return string.Empty;
            }
            SymmetricAlgorithm des=Aes.Create();
            using(var memoryStream=new MemoryStream(Convert.FromBase64String(value))){
                using(var cryptoStream=new CryptoStream(memoryStream,des.CreateDecryptor(key,iv),CryptoStreamMode.Read)){
                    using(var reader=new StreamReader(cryptoStream,Encoding.UTF8)){
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
