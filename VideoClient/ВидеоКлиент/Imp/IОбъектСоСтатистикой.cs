/*
 * Declares paired calls that start and stop statistics collection.
 */
namespace ВидеоКлиент.Imp
{
    public interface IОбъектСоСтатистикой
    {
        void сборСтатистики();
        void отказОтСтатистики();
    }
}
