/*
 * Declares a display factory that creates, parents, removes and reveals tree displays, reports
 * property changes and says whether archive view is on.
 */
namespace ВидеоКлиент.Imp
{
    public interface IФабрикаОтображений
    {
        void создатьОтображение(IОбъектВДереве объект);
        void добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект);
        void убратьОтображение(IОбъектВДереве объект);
        void EnsureVisible(IОбъектВДереве объект);
        void ИзменениеСвойствОбъекта(IОбъектВДереве sender, string свойство);
        bool ВключенАрхивныйВид { get; }
    }
}
