using System;
using System.ComponentModel;
using System.Globalization;
using Domination.Net;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A source marker shown as the object it names: "server.object"; the server alone for a
    /// server marker; "host.[number]" while the server is not connected or has no such object.
    /// The servers come from the inspector's ДиспетчерСерверов service.
    /// </summary>
    public class МаркерConverter : TypeConverter
    {
        public const string НЕТ = "[нет]";

        /// <summary>
        /// The connected server at the host, or null.
        /// </summary>
        public static Сервер getСервер(ITypeDescriptorContext context, Host host)
        {
            var диспетчер = context?.GetService(typeof(ДиспетчерСерверов)) as ДиспетчерСерверов;
            var адрес = host as NetAddress;
            if (диспетчер == null || адрес == null)
                return null;
            return диспетчер.Find(адрес, СостоянияСерверов.Подключённый) as Сервер;
        }

        /// <summary>
        /// The object the marker names, or null (no inspector services, or nothing at the host).
        /// </summary>
        public static IОбъектСМаркером найтиОбъект(ITypeDescriptorContext context, МаркерИсточника маркер)
        {
            var диспетчер = context?.GetService(typeof(ДиспетчерСерверов)) as ДиспетчерСерверов;
            if (диспетчер == null || маркер.IsNullOrEmpty())
                return null;
            var хранилища = context.GetService(typeof(ДиспетчерХранилищ)) as ДиспетчерХранилищ;
            return Helpers.найтиОбъектПоМаркеру(диспетчер, хранилища, маркер);
        }

        public static string convert2string(МаркерИсточника маркер, ITypeDescriptorContext context)
        {
            if (маркер.IsNullOrEmpty())
                return НЕТ;
            var объект = найтиОбъект(context, маркер);
            if (маркер.Тип == ТипИсточникаEnum.Сервер)
                return объект != null ? объект.ToString() : маркер.Host.ToString();
            // A server stands in for an object it does not have (or while it is not connected).
            if (объект == null || объект is IНеподключённыйСервер)
                return (объект != null ? объект.ToString() : маркер.Host.ToString()) + ".[" + маркер.Номер + "]";
            var сервер = getСервер(context, маркер.Host);
            return сервер != null ? сервер + "." + объект : объект.ToString();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && (value == null || value is МаркерИсточника))
                return convert2string((МаркерИсточника)value, context);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
