/*
 * Checks that a side dialog opened for one server follows the server selected in the object tree.
 * Two servers are connected: the first keeps every time zone off, and the second gets zone 0
 * switched on. A ВременнаяЗонаDialog is then opened for the first server. After the second server
 * is marked in the inspector, the dialog's ВременнаяЗонаControl must show zone 0 on, and the
 * dialog must still be among the form's dialogs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// The active server: the server chosen in the client's object tree. An open dialog bound to one
    /// server (IСлушательСменыАктивногоСервера) changes to the server chosen there.
    /// </summary>
    [Collection("packetConsts")]
    public class ActiveServerTests
    {
        [Fact]
        public void AnOpenSideDialogChangesToTheServerChosenInTheTree()
        {
            // The port is given as 0. The port actually used is read back from Порт when the
            // second address is built.
            var второй = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            второй.Запустить();
            try
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    var адрес2 = new IPAddress(System.Net.IPAddress.Loopback, второй.Порт);
                    try
                    {
                        форма.УправляемаяФорма.Show();
                        форма.установитьВидимостьИнспектора(true);
                        форма.ДиспетчерСерверов.подключить(адрес);
                        форма.ДиспетчерСерверов.подключить(адрес2);
                        var первый = Готовый(форма, адрес);
                        var сервер2 = Готовый(форма, адрес2);
                        // the second server's morning zone on, the first's all off (the stand-in's start)
                        сервер2.установитьВременныеЗоны(new ВременныеЗоныCollection(Enumerable.Range(0, 4).Select(i => (IВременнаяЗона)new ЛокальнаяВременнаяЗона(i, TimeSpan.Zero, i == 0))));
                        // Waiting here means zone 0 is really on at the second server before the
                        // dialog opens, so the later check can only pass by the dialog switching
                        // servers.
                        Assert.True(ЖдатьПока(() => сервер2.Временные_зоны[0].Включена), "the time zone was not set");

                        // opened as the server's "Временные зоны" row opens it
                        var диалог = new ВременнаяЗонаDialog(первый);
                        форма.показатьДиалогСбоку(диалог, (d, m) => m.закрытьДиалогСбоку());
                        var зоны = Все(диалог).OfType<ВременнаяЗонаControl>().Single();
                        // Zone 0 starts off for the first server; this is the baseline the final
                        // assertion must see change.
                        Assert.False(зоны.Зоны[0].Включена);

                        // The second server needs a tree node before отметитьВДереве can select
                        // it.
                        Assert.True(ЖдатьПока(() => сервер2.управлениеОтображением != null), "the second server has no node in the tree");
                        ((ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector).отметитьВДереве(сервер2);
                        Assert.True(ЖдатьПока(() => зоны.Зоны[0].Включена), "the dialog stayed on the first server's zones");
                        Assert.Contains(диалог, Все(форма).OfType<ВременнаяЗонаDialog>());
                    }
                    finally { форма.рабочийПроект?.RemoveServer(адрес2); }
                });
            }
            finally
            {
                // Stopping the server in finally means it is stopped even when an assertion inside
                // fails.
                второй.Остановить();
            }
        }
    }
}
