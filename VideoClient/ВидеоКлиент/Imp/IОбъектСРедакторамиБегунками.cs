/*
 * Declares an object whose slider editing mode can only be set, never read.
 */
namespace ВидеоКлиент.Imp
{
    public interface IОбъектСРедакторамиБегунками
    {
        bool РежимРедактированияБегунками { set; }
    }
}
