/*
 * Handlers for a connected server's context menu commands. Each handler uses the managers given at
 * construction and applies the command both to the server manager and to the working project, or
 * builds a view from the server's cameras.
 */
using System;
using System.Linq;
using ВидеоКлиент.utils;
using CommonControls.Dialogs;
using ВидеоКлиент.utils.Dialogs;
using Domination;
using Domination.Net;
using Domination.VideoOutput;
using vi;

namespace ВидеоКлиент.Imp
{
    public class ServerContextMenuCommander
    {
        private ДиспетчерСерверов диспетчерСерверов;
        private TProject рабочийПроект;
        private Action<IОбъектВДереве> renameAction;
        private IViewManager viewManager;

        public ServerContextMenuCommander(ДиспетчерСерверов диспетчерСерверов, TProject рабочийПроект, Action<IОбъектВДереве> renameAction, IViewManager viewManager)
        {
            this.диспетчерСерверов = диспетчерСерверов;
            this.рабочийПроект = рабочийПроект;
            this.renameAction = renameAction;
            this.viewManager = viewManager;
        }

        public void Отключить(Сервер сервер)
        {
            // The manager disconnects first, then the project records the disconnection under the
            // server's host cast to Host.
            диспетчерСерверов.отключить(сервер);
            рабочийПроект.DisconnectServer((Host)сервер.Host);
        }

        public void Удалить(Сервер сервер)
        {
            диспетчерСерверов.удалитьСервер(сервер);
            рабочийПроект.RemoveServer((Host)сервер.Host);
        }

        public void Переименовать(Сервер сервер)
        {
            renameAction(сервер);
        }

        public void CreateVirtualView(Сервер сервер)
        {
            var cams = сервер.Видеоустройства.Where(cam => cam.Состояние == ВклВыклType.Вкл && cam.МожемПодключиться);
            // The grid is square and large enough for every camera that is on and reachable: 5
            // cameras give ceil(sqrt 5) = 3, a 3 x 3 view, and zero cameras give 0 x 0.
            var column = (int)Math.Ceiling(Math.Sqrt(cams.Count()));
            var row = column;

            var newView = new ВидType(GridType.filled, string.Empty, viewManager.Вид.вРеальномВремени, column, row);
            viewManager.открытьВиртуальныйВид(newView);

            foreach (var item in cams)
            {
                viewManager.добавитьКамеруВВид(сервер.Host, item.ПорядковыйНомер);
            }
        }
    }
}
