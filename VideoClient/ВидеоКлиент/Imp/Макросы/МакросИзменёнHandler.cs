/*
 * Callback signature for macro list changes; it receives the standard ListChangedEventArgs.
 */
using System.ComponentModel;

namespace ВидеоКлиент.Imp.Макросы
{
    public delegate void МакросИзменёнHandler(ListChangedEventArgs e);
}
