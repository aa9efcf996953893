/*
 * Declares an object that reports an indicator string for its current time zone.
 */
namespace ВидеоКлиент.Imp
{
    public interface IРежимРаботыВоВременнойЗоне
    {
        string ИндикаторТекущейЗоны { get; }
    }
}
