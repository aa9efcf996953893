using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A network adapter of the server: its link speed on the row, traffic below it.
    /// </summary>
    public class EthernetAdapterStatisticConverter : СложныйОбъектConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var adapter = value as EthernetAdapterStatistic;
            if (destinationType == typeof(string) && adapter != null)
                return EthernetAdapterSpidConverter.Convert(adapter.Spid);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
