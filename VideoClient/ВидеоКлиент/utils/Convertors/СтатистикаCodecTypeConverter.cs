/*
 * Names the codec of a stream for the statistics view from the type of its frame packets. The
 * static Convert does the mapping and can be called directly, and ConvertTo uses it for
 * EPacketType values shown as strings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using packetParser;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The codec of a stream, from the type of its frame packets.
    /// </summary>
    public class СтатистикаCodecTypeConverter : TypeConverter
    {
        public static string Convert(EPacketType тип)
        {
            switch (тип)
            {
                // ptNone means no frame has arrived yet, so it shows "<определяется>" like the
                // other statistics converters.
                case EPacketType.ptNone:
                    return "<определяется>";
                case EPacketType.ptJpeg:
                case EPacketType.ptMSJpeg:
                    return "MJPEG";
                case EPacketType.ptH265IFrame:
                case EPacketType.ptH265DeltaFrame:
                case EPacketType.ptH265SubIFrame:
                case EPacketType.ptH265SubDeltaFrame:
                case EPacketType.ptH265OneDeltaPacket:
                case EPacketType.ptH265OneSubDeltaPacket:
                    return "H.265";
                case EPacketType.ptPROIFrame:
                case EPacketType.ptPRODeltaFrame:
                case EPacketType.ptGarnelioIFrame:
                case EPacketType.ptGarnelioDeltaFrame:
                case EPacketType.ptDahuaIFrame:
                case EPacketType.ptDahuaDeltaFrame:
                case EPacketType.ptDahuaInvertedIFrame:
                case EPacketType.ptDahuaIFrameNew:
                case EPacketType.ptDahuaDeltaFrameNew:
                case EPacketType.ptSubIFrame:
                case EPacketType.ptSubDeltaFrame:
                case EPacketType.ptAVOneDeltaPacket:
                case EPacketType.ptAVOneSubDeltaPacket:
                    return "H.264";
                // Any packet type not listed above shows its enum name. A new frame type added to
                // EPacketType shows that way until a case is added here.
                default:
                    return тип.ToString();
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is EPacketType)
                return Convert((EPacketType)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
