using System;
using ВидеоКлиент.Imp.Onvif;

namespace Onvif
{
    /// <summary>
    /// The camera's answer could not be read as the expected SOAP message.
    /// </summary>
    public class CantDeserializeOnvifResponseException : OnvifCameraProtocolException
    {
        public CantDeserializeOnvifResponseException(string message)
            : base(message)
        {
        }

        public CantDeserializeOnvifResponseException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The answer held no SOAP envelope at all.
    /// </summary>
    public class EmptySoapResponseException : OnvifCameraProtocolException
    {
        public EmptySoapResponseException(string message)
            : base(message)
        {
        }
    }
}
