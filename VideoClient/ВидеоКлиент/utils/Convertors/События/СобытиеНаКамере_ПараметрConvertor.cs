/*
 * Converts camera event types to Russian display strings and back, and limits the drop-down
 * choices to the events that the edited event's source and its server support. Property grids call
 * ConvertTo for display, GetStandardValues for the list and ConvertFrom when a choice is made, so
 * the constant strings must match in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using packetParser;

namespace ВидеоКлиент.utils.Convertors.События
{
    public class СобытиеНаКамере_ПараметрConvertor : TypeConverter
    {
        public const string Тревога = "Тревога";
        public const string Движение = "Движение";
        public const string СигналПотерян = "Сигнал потерян";
        public const string СигналВосстановлен = "Сигнал восстановлен";
        public const string Аналитика = "Аналитика";

        public static string convert2string(EEventType value)
        {
            // Any value outside the five handled types yields a fixed error text instead of
            // throwing.
            switch (value)
            {
                case EEventType.Alarm:
                    return Тревога;
                case EEventType.Motion:
                    return Движение;
                case EEventType.SignalLost:
                    return СигналПотерян;
                case EEventType.SignalRestored:
                    return СигналВосстановлен;
            }
            if (value == EEventType.VideoAnalytics)
                return Аналитика;
            return "Неверный параметр";
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // This expects value to be an EEventType, and null falls through to the base
            // converter.
            if (destinationType == typeof(string) && value != null)
            {
                return convert2string((EEventType)value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        static public EEventType convert2EEventType(string value)
        {
            // Null and any unknown text both map to Alarm, so ConvertFrom always returns a type
            // for a bad or non-string value.
            if (value == null || value == Тревога)
                return EEventType.Alarm;
            if (value == СигналПотерян)
                return EEventType.SignalLost;
            if (value == СигналВосстановлен)
                return EEventType.SignalRestored;
            if (value == Движение)
                return EEventType.Motion;
            if(value == Аналитика)
                return EEventType.VideoAnalytics;
            return EEventType.Alarm;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return convert2EEventType(value as string);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the user may pick only from the list and cannot type free text.
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // The list is offered only when the edited instance is a camera event with a source;
            // otherwise the base converter decides.
            var тек = context.Instance as Imp.События.СобытиеНаКамере;
            return (тек != null && тек.Источник != null) || base.GetStandardValuesSupported(context);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var тек = context.Instance as Imp.События.СобытиеНаКамере;
            if (тек == null || тек.Источник == null)
                return base.GetStandardValues(context);
            var списокДляСобытия = new List<EEventType>
                               {
                                   EEventType.Alarm
                               };
            // Alarm is always offered, and Motion is offered only for sources that are not IP
            // cameras.
            if (!(тек.Источник is Imp.IPКамера))
                списокДляСобытия.Add(EEventType.Motion);
            // The server is cast to IСерверПлеера, and SignalLost and SignalRestored are added
            // together, so either both appear or neither does.
            if (((Imp.IСерверПлеера)тек.Источник.Сервер).Версия.Поддерживаем_etSignalLost)
            {
                списокДляСобытия.Add(EEventType.SignalLost);
                списокДляСобытия.Add(EEventType.SignalRestored);                
            }
            if (((Imp.IСерверПлеера)тек.Источник.Сервер).Версия.IsVideoAnalyticsInMacrosSupported)
            {
                списокДляСобытия.Add(EEventType.VideoAnalytics);
            }
            return new StandardValuesCollection(списокДляСобытия);
        }
    }
}
