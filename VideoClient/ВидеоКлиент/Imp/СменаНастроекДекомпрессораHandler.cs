/*
 * Declares a callback that carries camera image settings.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void СменаНастроекДекомпрессораHandler(НастройкаИзображенияКамеры настройки);
}
