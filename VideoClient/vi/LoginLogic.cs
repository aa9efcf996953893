/*
 * Builds the login commands for the server connection and passes them to the sendCommand delegate
 * as a command byte plus a text payload. With protocolVersion 0, Login sends the quoted login and
 * password together. Otherwise Login sends only the login, and the later handlers answer.
 * OnPasswordRequest answers with the plain password on the same command. OnNonceLogin answers on
 * command 36 with an MD5 digest built from the login, the received nonce and the password.
 */
using System;
using System.Security.Cryptography;

using Domination.Utils;
using commonUtils;

namespace vi
{
    class LoginLogic
    {
        
        #region Fields

        private readonly int protocolVersion;

        private readonly string login;

        private readonly string password;
        /// <summary>
        /// Receives the command code first and the payload text second.
        /// </summary>
        private readonly Action<byte, string> sendCommand;

        #endregion

        #region Constructors

        public LoginLogic(int protocolVersion, string login, string password, Action<Byte, String> sendCommand)
        {
            this.protocolVersion = protocolVersion;
            this.login = login;
            this.password = password;
            this.sendCommand = sendCommand;
        }

        #endregion

        #region Methods

       
        /// <summary>
        /// Example: login a and password b give "a"="b" on command 7, with " 1" appended for a
        /// player.
        /// </summary>
        public void Login(bool isPlayer)
        {
            if (protocolVersion == 0)
            {
                sendCommand(7, "\"" + login + "\"=\"" + password + "\"" + (isPlayer ? " 1" : ""));
            }
            else
            {
                sendCommand(7, "\"" + login + "\"");
            }
        }

        public void OnPasswordRequest(StringTokenizer tokenizer)
        {
            sendCommand(7, "\"" + login + "\"=\"" + password + "\"");
        }

        public void OnNonceLogin(StringTokenizer tokenizer)
        {
            // Everything left in the tokenizer is taken as the nonce.
            String nonce = tokenizer.GetReminder();
            NetVideoDigestCalculator md = new NetVideoDigestCalculator();
            String digest = md.GetDigest(login, password, nonce);
            sendCommand(36, "\"" + login + "\"=\"" + digest + "\"");
        }
        #endregion

        #region Private classes

        private class NetVideoDigestCalculator
        {
           
            #region Public methods

            public string GetDigest(string login, string password, string nonce)
            {
                var bytes = DominationEncoding.EncodeString(login + ":" + nonce + ":" + password, 0);
                // Hashes the encoded "login:nonce:password" bytes except the last one, then
                // hex-encodes the MD5 result.
                return HexHelper.ToHexString(ComputeHash(bytes, bytes.Length - 1));
            }

            #endregion

            #region Private methods

            private static byte[] ComputeHash(byte[] dataBytes, int lenght)
            {
                using (var crypto = MD5.Create())
                {
                    return crypto.ComputeHash(dataBytes, 0, lenght);
                }
            }

            #endregion

        }

        #endregion
    }
}
