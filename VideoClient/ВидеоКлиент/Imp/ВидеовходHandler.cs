/*
 * Declares a callback taking the concrete Видеовход, used by the signal-loss events of IВидеовход.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ВидеовходHandler(Видеовход камера);
}
