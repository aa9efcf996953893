/*
 * Journal context-menu command that opens an unnamed single-cell virtual view through the view
 * manager, then sets the journal player's filter to show all entries.
 */
using System;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    public class JournalContextMenuCommander
    {
        private readonly IViewManager viewManager;

        public JournalContextMenuCommander(IViewManager viewManager)
        {
            this.viewManager = viewManager;
        }

        public void команда_ОткрытьВАрхВиртуальномВиде(ЖурналБезОповещения журналБезОповещения)
        {
            var view = new vi.ВидType(Domination.VideoOutput.GridType.Single, String.Empty, false, 1, 1);
            viewManager.открытьВиртуальныйВид(view);
            журналБезОповещения.ЖурналВПлеере.Фильтр = ФильтрПростойEnum.Всё;
        }
    }
}
