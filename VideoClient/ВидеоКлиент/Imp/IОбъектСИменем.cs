/*
 * Declares an access-level object whose name can be read and set.
 */
namespace ВидеоКлиент.Imp
{
    public interface IОбъектСИменем : IОбъектСУровнемДоступа
    {
        string Название { get; set; }
    }
}
