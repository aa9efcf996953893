/*
 * Handlers for the context menu of servers that are not connected: connecting, removing, and
 * configuring a found server. They use the server manager, the system objects (log, dialog
 * manager, working project), the login credentials and a UDP client factory, all given at
 * construction.
 */
using System;
using ВидеоКлиент.utils;
using CommonControls.Dialogs;
using ВидеоКлиент.utils.Dialogs;
using Clients;
using Domination;
using Domination.Net;
using vi;
using IДиалог = CommonControls.Dialogs.IДиалог;
using ILoginManager = ВидеоКлиент.Логика.ILoginManager;

namespace ВидеоКлиент.Imp
{
    public class НеподключённыйСерверContextMenuCommander
    {
        private ДиспетчерСерверов диспетчерСерверов;
        private СистемныеОбъекты системныеОбъекты;
        private readonly ILoginManager loginManager;
        private Func<IUDPClient> getUDPClient;

        public НеподключённыйСерверContextMenuCommander(ДиспетчерСерверов диспетчерСерверов, СистемныеОбъекты системныеОбъекты,
                                                       ILoginManager loginManager, Func<IUDPClient> getUDPClient)
        {
            this.диспетчерСерверов = диспетчерСерверов;
            this.системныеОбъекты = системныеОбъекты;
            this.loginManager = loginManager;
            this.getUDPClient = getUDPClient;
        }

        public void Подключить(НеподключённыйСервер неподключённыйСервер)
        {
            try
            {
                // A failed connection does not propagate; its message is logged as a system event
                // tied to the server's marker.
                диспетчерСерверов.подключить(неподключённыйСервер);
            }
            catch (Exception ex)
            {
                var событие = new vi.Событие(ex.Message, ТипСобытияEnum.СистемноеСообщение, неподключённыйСервер.Маркер, null);
                системныеОбъекты.logSystem.log_добавитьСобытие(событие);
            }
        }

        public void Удалить(НеподключённыйСервер неподключённыйСервер)
        {
            var host = неподключённыйСервер.Host;
            диспетчерСерверов.удалитьНеподключённый(неподключённыйСервер);

            // The project keeps the host while another entry for it is still connecting or
            // connected, and removes it only when none remains.
            if (диспетчерСерверов.найти(неподключённыйСервер.Host, СостоянияСерверов.Подключаемый | СостоянияСерверов.Подключённый) == null)
            {
                системныеОбъекты.рабочийПроект.RemoveServer((Host)host);
            }
        }

        public void Конфигурация(НайденныйСервер найденныйСервер)
        {
            // Each call takes the current login name and password plus a client from getUDPClient,
            // and shows the configuration as a side dialog that its close callback closes.
            var конфигурированиеНайденногоСервера = new КонфигурированиеНайденногоСервера(loginManager.Name, loginManager.Password,
                найденныйСервер, getUDPClient(), системныеОбъекты.logSystem);

            Action<IДиалог, CommonControls.Dialogs.IДиалогManager> закрытьДиалог = (s, m) => m.закрытьДиалогСбоку();
            системныеОбъекты.диалогManager.показатьДиалогСбоку(конфигурированиеНайденногоСервера, закрытьДиалог);
        }
    }
}
