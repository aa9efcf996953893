using System.Windows.Forms;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Макросы;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Security;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.UI
{
    /// <summary>
    /// Keeps the object tree in step with changes to objects.
    /// </summary>
    public interface IPresenter
    {
        /// <summary>
        /// Изменение свойств объекта
        /// </summary>
        void ИзменениеСвойствОбъекта(IОбъектВДереве sender, string свойство);

        /// <summary>
        /// Убрать отображение объекта
        /// применяется для дерева
        /// </summary>
        /// <param name="объект"></param>
        void убратьОтображение(IОбъектВДереве объект);

        /// <summary>
        /// Обеспечить, что бы объект был видимым
        /// Применяется для дерева        
        /// </summary>
        /// <param name="объект"></param>
        void EnsureVisible(IОбъектВДереве объект);

        /// <summary>
        /// создать отображение объекта
        /// применяется для дерева
        /// </summary>
        /// <param name="объект"></param>
        void создатьОтображение(IОбъектВДереве объект);

        /// <summary>
        /// Добавить объект в дерево
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="объект"></param>
        void добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект);
    }
}
