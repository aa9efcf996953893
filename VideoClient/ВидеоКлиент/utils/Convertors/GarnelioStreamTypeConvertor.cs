/*
 * Maps vi.IPCameraStreamType to two labels: MJPEG reads as "Motion Jpeg" and every other member
 * reads as "H264".
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Codec of a Garnelio camera: Motion Jpeg or H264.
    /// </summary>
    public class GarnelioStreamTypeConvertor : EnumConverter
    {
        const string MJPEG = "Motion Jpeg";

        public GarnelioStreamTypeConvertor()
            : base(typeof(vi.IPCameraStreamType))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any member other than MJPEG gets the label "H264", whatever its own name is.
            if (destinationType == typeof(string) && value is vi.IPCameraStreamType)
                return (vi.IPCameraStreamType)value == vi.IPCameraStreamType.MJPEG ? MJPEG : "H264";
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only the MJPEG label is mapped here; any other text goes to EnumConverter, which
            // parses it by the enum's member names.
            if (value as string == MJPEG)
                return vi.IPCameraStreamType.MJPEG;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
