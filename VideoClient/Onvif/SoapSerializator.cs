/*
 * Turns raw SOAP replies from cameras into typed objects or exceptions.
 * DeserializeOnvifDataResponse and CheckForErrors both cut off anything before the envelope, parse
 * the XML, move to the first element inside Body, and turn a Fault element into an exception. Any
 * other element is deserialized with a cached XmlSerializer whose root is that element's name and
 * namespace. When the body cannot be read, the HTTP status line, if present, decides which
 * exception is thrown. ExtractRelatesTo repeats the same cleanup but reads the RelatesTo header
 * instead.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Domination.Utils;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils.Dialogs;

namespace Onvif
{
    public static class SoapSerializator
    {
        /// <summary>
        /// The framework does not reuse XmlSerializer instances built with an XmlRootAttribute, so
        /// each combination of type, element and namespace is built once here and shared across
        /// threads.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, string, string>, XmlSerializer> SerializerCache =
            new ConcurrentDictionary<Tuple<Type, string, string>, XmlSerializer>();

        private static XmlSerializer GetSerializer(Type type, string elementName, string ns)
        {
            return SerializerCache.GetOrAdd(Tuple.Create(type, elementName, ns),
                key => new XmlSerializer(key.Item1, new XmlRootAttribute { ElementName = key.Item2, Namespace = key.Item3 }));
        }
        public static T DeserializeOnvifDataResponse<T>(string response)
        {
            if (string.IsNullOrEmpty(response))
                throw new CantDeserializeOnvifResponseException("No answer.");

            XPathNavigator xNav;
            try
            {
                xNav = ReadBodyXmlNodeFromResponse(response);
            }
            catch (Exception)
            {
                int sCode;
                string sMessage;
                if (ReadHttpStatus(response, out sCode, out sMessage))
                {
                    // Only a non-2xx status replaces the parse error: 401 becomes an authorization
                    // error and other codes become an HttpStatusException. A 2xx status or a
                    // missing status line rethrows the original exception.
                    var statusIsError = sCode < 200 || sCode >= 300;
                    if (statusIsError)
                    {
                        if (sCode == 401)
                            throw new OnvifAuthorizeException(sMessage);

                        throw new HttpStatusException(sCode, sMessage);
                    }
                }

                throw;
            }

            if (xNav.LocalName == "Fault")
                throw DeserializeFault(xNav);

            // The root is taken from the actual body element, so T only needs matching members,
            // not a fixed element name.
            var xAttributes = new XmlRootAttribute { ElementName = xNav.LocalName, Namespace = xNav.NamespaceURI };
            var xSerializer = GetSerializer(typeof(T), xAttributes.ElementName, xAttributes.Namespace);
            try
            {
                return (T)xSerializer.Deserialize(xNav.ReadSubtree());
            }
            catch (Exception e)
            {
                throw new CantDeserializeOnvifResponseException(e.Message, e);
            }
        }

        private static Exception DeserializeFault(XPathNavigator xNav)
        {
            var xAttributes = new XmlRootAttribute { ElementName = xNav.LocalName, Namespace = xNav.NamespaceURI };
            var xSerializer = GetSerializer(typeof(ResponseFault), xAttributes.ElementName, xAttributes.Namespace);

            ResponseFault fault;
            try
            {
                fault = (ResponseFault)xSerializer.Deserialize(xNav.ReadSubtree());
            }
            catch (Exception e)
            {
                return new CantDeserializeOnvifResponseException(e.Message, e);
            }

            // The checks run in order: reason text containing authorized, then a subcode ending in
            // NotAuthorized, then one ending in NotSupported. Anything else becomes a protocol
            // error carrying the camera's reason text.
            if (fault.Reason.Text.Contains("authorized"))
                return new OnvifAuthorizeException("Ошибка авторизации. Проверьте учетные данные камеры.");

            var errorText = fault.Code?.Subcode?.Value;
            if (errorText != null && errorText.EndsWith("NotAuthorized"))
                return new OnvifAuthorizeException();

            if (errorText != null && errorText.EndsWith("NotSupported"))
                throw new OnvifCameraNotSupportedException(fault.Reason.Text);

            return new OnvifCameraProtocolException(fault.Reason.Text);
        }

        private static XPathNavigator ReadBodyXmlNodeFromResponse(string response)
        {
            var requestStart = DistinguishSoapFromRequest(response);
            if (string.IsNullOrEmpty(requestStart))
                throw new EmptySoapResponseException("Камера не ответила на текущий запрос.");

            // XML Schema booleans accept only lowercase true and false, or 1 and 0, so uppercase
            // TRUE is lowered. The replace affects every occurrence in the text.
            requestStart = requestStart.Replace("TRUE", "true");

            XDocument xDoc;
            try
            {
                xDoc = XDocument.Parse(requestStart);
            }
            catch (Exception e)
            {
                throw new CantDeserializeOnvifResponseException("Невозможно прочитать xml-ответ камеры.", e);
            }

            if (xDoc.Root == null)
                throw new OnvifCameraProtocolException("Xml hasn't root node");

            var xNav = xDoc.Root.CreateNavigator();

            // Body must be in the SOAP 1.2 envelope namespace. The navigator then moves to Body's
            // first child element, which holds either the reply or a Fault.
            if (!xNav.MoveToChild("Body", "http://www.w3.org/2003/05/soap-envelope"))
                throw new OnvifCameraProtocolException("'Body' element hasn't been found");

            if (!xNav.MoveToChild(XPathNodeType.Element))
                throw new OnvifCameraProtocolException("'Body' element is empty");
            return xNav;
        }

        private static bool ReadHttpStatus(string response, out int status, out string message)
        {
            status = -1;
            message = string.Empty;

            var rt = new StringTokenizer(response);
            // Expects a first line like HTTP/1.1 401 Unauthorized. The first space-separated token
            // must start with HTTP in any case, the second must parse as the status code, and the
            // rest becomes the message.
            var tokenizer = new StringTokenizer(rt.GetTokenOrReminder(new[] { '\r', '\n' }));
            if (!tokenizer.GetTokenOrReminder(' ').StartsWith("HTTP", StringComparison.OrdinalIgnoreCase))
                return false;

            if (!int.TryParse(tokenizer.GetTokenOrReminder(' '), out status))
                return false;

            message = tokenizer.GetReminder();
            return true;
        }

        private static string DistinguishSoapFromRequest(string response)
        {
            var prefix = GetEnvelopePrefix(response);

            if (string.IsNullOrEmpty(prefix))
                return null;

            // Drops anything before the envelope start tag, such as HTTP headers, so the remainder
            // parses as XML.
            return response.Remove(0, response.IndexOf("<" + prefix + ":Envelope", StringComparison.Ordinal));
        }

        private static string GetEnvelopePrefix(string response)
        {
            int index = response.IndexOf("Envelope", StringComparison.Ordinal);

            if (index == -1)
                return null;

            string prefix = "";
            // index points at the E of Envelope, so stepping back two lands on the last character
            // of the prefix. Characters are then gathered backwards up to the '<', so <s:Envelope
            // gives s.
            index -= 2; // skip ':' character

            for (int i = index; i >= 0; i--)
            {
                if (response[i] == '<')
                    break;

                prefix = response[i] + prefix;
            }

            return prefix;
        }

        public static void CheckForErrors(string response)
        {
            var xNav = ReadBodyXmlNodeFromResponse(response);

            if (xNav.LocalName == "Fault")
                throw DeserializeFault(xNav);
        }

        public static string ExtractRelatesTo(string response)
        {
            var requestStart = DistinguishSoapFromRequest(response);
            if (string.IsNullOrEmpty(requestStart))
                throw new EmptySoapResponseException("Камера не ответила на текущий запрос.");

            requestStart = requestStart.Replace("TRUE", "true");

            XDocument xDoc;
            try
            {
                xDoc = XDocument.Parse(requestStart);
            }
            catch (Exception e)
            {
                throw new CantDeserializeOnvifResponseException("Невозможно прочитать xml-ответ камеры.", e);
            }

            if (xDoc.Root == null)
                throw new OnvifCameraProtocolException("Xml hasn't root node");

            var xNav = xDoc.Root.CreateNavigator();
            // Header must be in the SOAP 1.2 namespace, and RelatesTo in the 2004/08 WS-Addressing
            // namespace.
            if (!xNav.MoveToChild("Header", "http://www.w3.org/2003/05/soap-envelope"))
                throw new OnvifCameraProtocolException("'Header' element hasn't been found");

            if (!xNav.MoveToChild("RelatesTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing"))
                throw new OnvifCameraProtocolException("'MessageID' element hasn't been found");

            // Strips urn: and uuid: so the result is the bare GUID text that discovery compares
            // with its message id.
            return xNav.Value.Replace("urn:", string.Empty).Replace("uuid:", string.Empty);
        }
    }
}
