/*
 * Converts camera model values to and from display text. Values defined in IPCamModelType go
 * through the base enum converter. Values unknown to the enum are looked up in an
 * IPCamDescriptionList that the property context must supply as a service. They show as brand and
 * name joined by a space. Parsing first matches text against that same brand-and-name form and
 * falls back to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using MyMenu;
using vi;

namespace ВидеоКлиент.utils.Convertors
{
    public class IPCamModelConverter : myEnumConverter
    {
        public IPCamModelConverter()
            : base(typeof(IPCamModelType))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var val = (IPCamModelType)value;
                // Only numeric values outside the compiled enum need the description list; known
                // members keep the base converter's text.
                if (!Enum.IsDefined(typeof(IPCamModelType), val))
                {
                    var camList = context != null ? (IPCamDescriptionList)context.GetService(typeof(IPCamDescriptionList)) : null;
                    if (camList != null)
                    {
                        var cam = camList[val];
                        if (cam != null)
                            return cam.Brand + ' ' + cam.Name;
                    }
                    // Without a context service or a matching description, the user gets a fixed
                    // prompt rather than a raw number.
                    return "Неизвестная модель. Обновите ПО.";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                var camList =  context != null ? (IPCamDescriptionList)context.GetService(typeof(IPCamDescriptionList)) : null;
                if (camList != null)
                {
                    // The match must be exact, including the single space, so it round-trips only
                    // text produced by ConvertTo above.
                    var item = camList.FirstOrDefault(desc => desc.Brand + ' ' + desc.Name == (string)value);
                    // The description's Index is cast straight to the enum, which can produce
                    // values that Enum.IsDefined rejects.
                    if (item != null)
                        return (IPCamModelType)item.Index;
                }
            }

            try
            {
                return base.ConvertFrom(context, culture, value);
            }
            catch 
            {
                // Passes the parse error on to the caller when the text matches no model.
                throw;
            }
        }
    }
}
