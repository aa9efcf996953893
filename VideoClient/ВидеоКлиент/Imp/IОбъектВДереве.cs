/*
 * Declares a tree object with a display value, decorators, context-menu commands and a display
 * controller. It also has refresh, player and live counterparts, and paired calls that add it to
 * the tree and remove it.
 */
using System.Collections.Generic;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    public interface IОбъектВДереве
    {
        int Отображение { get; }

        /// <summary>
        /// Список визуальных компонентов, увеличивающих стандартное функциональное поведение объекта в дереве.
        /// </summary>
        Decorators Декораторы { get; }

        IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню();

        УправлениеОтображением управлениеОтображением { set; get; }
        void Refresh();
        IОбъектВДереве ОбъектВПлеере { get; }
        IОбъектВДереве ОбъектВРеале { get; }
        void добавитьСебяВДерево();
        void убратьСебяИзДерева();
    }
}
