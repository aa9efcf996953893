/*
 * Shows camera protocols under fixed display names and limits the drop-down to protocols the
 * camera's server can handle. Both conversion directions use one name table indexed by the enum's
 * integer value. When the server version reports RTSP support, the list offers JPEG and H264,
 * otherwise only JPEG. The RTSP check is public and static, so other code can use it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;
using vi;

namespace ВидеоКлиент.utils.Convertors
{
    public class IPCamProtocolConverter : EnumConverter
    {
        /// <summary>
        /// Position in this array equals the integer enum value, so value 2 displays as
        /// "HikVision"; entries must stay in enum order.
        /// </summary>
        private static readonly string[] names = { "Неизвестный", "Garnelio", "HikVision", "MJpeg", "H.264" };

        public IPCamProtocolConverter()
            : base(typeof(IPCamProtocolType))
        {
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (поддерживаемRTSP(context.Instance))
                return new StandardValuesCollection(new[]
                    {IPCamProtocolType.JPEG, IPCamProtocolType.H264});
            return new StandardValuesCollection(new[]
                    {IPCamProtocolType.JPEG});
        }
        
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {

            if (destinationType == typeof(string))
            {
                if (value == null)
                    return string.Empty;
                // Values outside the table, such as negative numbers, fall through to the base
                // converter's text.
                var val = (int)(IPCamProtocolType)value;
                if (val >= 0 && val < names.Length)
                    return names[val];
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                var strVal = value.ToString();
                // Text matching no table entry, for example a raw enum member name, is handed to
                // the base converter.
                for (var i = 0; i < names.Length; i++)
                    if (names[i] == strVal)
                        return (IPCamProtocolType)i;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Accepts either one camera or a collection of them, as when several cameras are selected
        /// together.
        /// </summary>
        public static bool поддерживаемRTSP(object instance)
        {
            Сервер сервер = null;
            if (instance is IPКамера)
                сервер = ((IPКамера)instance).Сервер;
            else if (instance is ICollection)
                foreach (var камера in (ICollection)instance)
                {
                    сервер = ((IPКамера) камера).Сервер;
                    break;
                }
            return сервер != null && сервер.Версия.ПоддерживаемIPКамерыRTSP;
        }
    }
}
