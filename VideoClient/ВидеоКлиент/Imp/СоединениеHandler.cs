/*
 * Declares a callback that receives a Соединение sender.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void СоединениеHandler(Соединение sender);
}
