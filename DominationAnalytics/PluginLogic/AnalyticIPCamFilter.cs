/*
 * Narrows the camera filter drop-down for IP cameras to a fixed set of five ФильтрКамерыEnum
 * values. PlayerFilterPropertiesExtender attaches it as the type converter of the ФильтрКамеры
 * property.
 */
using System.ComponentModel;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils;
namespace DominationAnalytics.PluginLogic
{
    /// <summary>
    /// Выбор вариантов фильтров для ip камеры
    /// </summary>
    public class AnalyticIPCamFilter : ФильтрКамерыConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A new collection is built on every call, and any enum value outside these five is
            // not offered.
            return new StandardValuesCollection(
                new[] {
                    ФильтрКамерыEnum.Все,
                    ФильтрКамерыEnum.РазрешеннаяЗаписьПоРасписанию,
                    ФильтрКамерыEnum.Архив,
                    ФильтрКамерыEnum.Тревога,
                    ФильтрКамерыEnum.АктивированнаяРегистрацияСлужебнойАналитики });
        }
    }
}
