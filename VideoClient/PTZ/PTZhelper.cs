/*
 * Holds shared constants for PTZ control and a wrapper around preset-command parsing.
 */
namespace PTZ
{
    public class PTZHelper
    {
        public const int waitingAfterCommandTime = 250000;///250ms
        public const int sendCoutCommand = 1;

        /// <summary>
        /// Returns false when protocol is null or its parser throws; otherwise it returns the
        /// parser's own result, and the ref arguments may already hold partly written values.
        /// </summary>
        public static bool parse_command_preset2(IPTZ protocol, string value, ref int address, ref int preset_no)
        {
            if (protocol == null) return false;
            try
            {
                return protocol.parse_command_preset(value, ref address, ref preset_no);
            }
            catch{}
            return false;
        }

        public const uint MAX_OPTICAL_ZOOM = 18;
        public const uint MAX_OPT_Z_POSITION = 16384;
        public const int defaultZoom = 1;
        public const int repeatCountSuccessDefault = 2;
        public const double multipierDefault = 1;
    }
}
