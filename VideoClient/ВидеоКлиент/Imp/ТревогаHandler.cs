/*
 * Declares the alarm callback, which passes the alerting object and its arguments.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ТревогаHandler(IОбъектСОповещением оповещатель, ТревогаEventArgs args);
}
