/*
 * Declares a flag that reports whether resolution is to be left unchanged.
 */
namespace ВидеоКлиент.Imp
{
    public interface ЗависимыеКомпрессияИРазрешение
    {
        bool РазрешениеНеИзменять { get; }
    }
}
