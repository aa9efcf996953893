/*
 * Six sensitivity levels numbered from 1, so Lowest is 1 and Highest is 6; each Description
 * attribute holds the Russian display text.
 */
using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors
{
    public enum ZenrorixRegSensLevel
    {
        [Description("Самая низкая")] Lowest = 1,
        [Description("Низкая")] Low,
        [Description("Средняя")] Medium,
        [Description("Выше средней")] High,
        [Description("Высокая")] VeryHigh,
        [Description("Максимальная")] Highest
    }
}
