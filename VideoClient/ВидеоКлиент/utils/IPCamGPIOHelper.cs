/*
 * Extension helpers that work out how many GPIO input and output pins a camera media type or model
 * supports. They also settle which relay media type applies once a camera description and its pin
 * count are known.
 */
using vi;

namespace ВидеоКлиент.utils
{
    public static class IPCamGPIOHelper
    {
        /// <summary>
        /// Only RelayInput and RelayFixed count as GPIO-dependent.
        /// </summary>
        public static bool IsGPIODepends( this IPCamMediaType mediaType)
        {
            switch (mediaType)
            {
                case IPCamMediaType.RelayInput:
                case IPCamMediaType.RelayFixed:
                    return true;
                default:
                    return false;
            }
        }

        public static int GetMaxInPins(this IPCamMediaType mediaType)
        {
            if (mediaType.IsGPIODepends() == false)
                return 0;

            return 1; // Только конфигурирование входов
        }

        /// <summary>
        /// Models for which IsNewSamsung is false have no configurable pins; the others have one.
        /// </summary>
        public static int GetMaxInPins(this IPCamModelType model)
        {
            if(model.IsNewSamsung() == false)
                return 0;
                
            return 1; // Только конфигурирование входов
        }

        public static int GetMaxOutPins(this IPCamModelType model)
        {
            if (model.IsNewSamsung() == false)
                return 0;

            return 1;
        }

        /// <summary>
        /// A media type in the description, when it has one, overrides the one passed in. A
        /// GPIO-dependent result then becomes RelayFixed when numPins &gt; 0 and RelayInput
        /// otherwise, and any other type is returned as is.
        /// </summary>
        public static IPCamMediaType GetMediaType( IPCamDescription desc, IPCamMediaType mediaType, int numPins)
        {
            if (desc != null && desc.MediaType.HasValue)
                mediaType = desc.MediaType.Value;

            if (mediaType.IsGPIODepends())
                return numPins > 0 ? IPCamMediaType.RelayFixed : IPCamMediaType.RelayInput;

            return mediaType;
        }
    }
}
