using System.Xml.Serialization;

namespace Onvif
{
    /// <summary>
    /// A SOAP 1.2 Fault: Code with nested Subcodes (ONVIF puts the error name, e.g.
    /// ter:NotAuthorized, in a Subcode) and the Reason text.
    /// </summary>
    [XmlType(Namespace = SoapEnvelopeNamespace)]
    public class ResponseFault
    {
        public const string SoapEnvelopeNamespace = "http://www.w3.org/2003/05/soap-envelope";

        public FaultCode Code;
        public FaultReason Reason;
    }

    [XmlType(Namespace = ResponseFault.SoapEnvelopeNamespace)]
    public class FaultCode
    {
        public string Value;
        public FaultCode Subcode;
    }

    [XmlType(Namespace = ResponseFault.SoapEnvelopeNamespace)]
    public class FaultReason
    {
        public string Text;
    }
}
