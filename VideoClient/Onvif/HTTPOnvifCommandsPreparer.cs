using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Onvif
{
    /// <summary>
    /// Builds the text the server relays to a camera: SOAP 1.2 envelopes with a WS-Security
    /// UsernameToken, HTTP POST requests around them, and the WS-Discovery probe.
    /// </summary>
    public static class HTTPOnvifCommandsPreparer
    {
        public const string DiscoveryNamespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
        public const string SoapNamespace = "http://www.w3.org/2003/05/soap-envelope";
        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string NonceEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        /// <summary>
        /// WS-Discovery Probe for network video transmitters; replies carry messageId in RelatesTo.
        /// </summary>
        public static string FindCamerasEnvelope(Guid messageId)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                   "<s:Envelope xmlns:s=\"" + SoapNamespace + "\" xmlns:a=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\">" +
                   "<s:Header>" +
                   "<a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</a:Action>" +
                   "<a:MessageID>uuid:" + messageId + "</a:MessageID>" +
                   "<a:ReplyTo><a:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</a:Address></a:ReplyTo>" +
                   "<a:To s:mustUnderstand=\"1\">urn:schemas-xmlsoap-org:ws:2005:04:discovery</a:To>" +
                   "</s:Header>" +
                   "<s:Body>" +
                   "<Probe xmlns=\"" + DiscoveryNamespace + "\">" +
                   "<d:Types xmlns:d=\"" + DiscoveryNamespace + "\" xmlns:dp0=\"http://www.onvif.org/ver10/network/wsdl\">dp0:NetworkVideoTransmitter</d:Types>" +
                   "</Probe>" +
                   "</s:Body>" +
                   "</s:Envelope>";
        }

        /// <summary>
        /// A SOAP 1.2 envelope around the body; with an account, the header holds a UsernameToken
        /// whose digest is made at cameraTime (the camera's UTC clock).
        /// </summary>
        public static string Envelope(string body, NetworkCredential account, DateTime cameraTime)
        {
            var header = account == null ? string.Empty : "<s:Header>" + SecurityHeader(account, cameraTime, Guid.NewGuid().ToByteArray()) + "</s:Header>";
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                   "<s:Envelope xmlns:s=\"" + SoapNamespace + "\">" + header + "<s:Body>" + body + "</s:Body></s:Envelope>";
        }

        /// <summary>
        /// WS-Security UsernameToken: PasswordDigest = Base64(SHA1(nonce + created + password)).
        /// </summary>
        public static string SecurityHeader(NetworkCredential account, DateTime cameraTime, byte[] nonce)
        {
            var created = cameraTime.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            var createdBytes = Encoding.UTF8.GetBytes(created);
            var passwordBytes = Encoding.UTF8.GetBytes(account.Password ?? string.Empty);
            var all = new byte[nonce.Length + createdBytes.Length + passwordBytes.Length];
            nonce.CopyTo(all, 0);
            createdBytes.CopyTo(all, nonce.Length);
            passwordBytes.CopyTo(all, nonce.Length + createdBytes.Length);
            string digest;
            using (var sha1 = SHA1.Create())
                digest = Convert.ToBase64String(sha1.ComputeHash(all));

            return "<Security s:mustUnderstand=\"1\" xmlns=\"" + WsseNamespace + "\">" +
                   "<UsernameToken>" +
                   "<Username>" + SecurityElement(account.UserName) + "</Username>" +
                   "<Password Type=\"" + PasswordDigestType + "\">" + digest + "</Password>" +
                   "<Nonce EncodingType=\"" + NonceEncodingType + "\">" + Convert.ToBase64String(nonce) + "</Nonce>" +
                   "<Created xmlns=\"" + WsuNamespace + "\">" + created + "</Created>" +
                   "</UsernameToken>" +
                   "</Security>";
        }

        /// <summary>
        /// The HTTP POST of an envelope to a service path of the camera at uri. HTTP/1.0, so the
        /// camera answers with a plain body (not chunked) and closes: the relay returns it whole.
        /// </summary>
        public static string HttpPost(Uri uri, string path, string action, string envelope)
        {
            if (string.IsNullOrEmpty(path) || path[0] != '/')
                path = "/" + path;
            return "POST " + path + " HTTP/1.0\r\n" +
                   "Host: " + uri.Host + ":" + uri.Port + "\r\n" +
                   "Content-Type: application/soap+xml; charset=utf-8; action=\"" + action + "\"\r\n" +
                   "Content-Length: " + Encoding.UTF8.GetByteCount(envelope) + "\r\n" +
                   "Connection: close\r\n" +
                   "\r\n" +
                   envelope;
        }

        private static string SecurityElement(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? string.Empty);
        }
    }
}
