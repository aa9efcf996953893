/*
 * Acts as a server's journal source. The constructor subscribes to the server's log callback, and
 * each non-null LogEventArgs becomes a СобытиеЖурналаСервера that is passed to the LogEvent
 * listeners. Host, rights and tree placement all come from the server, and the marker is built
 * from number 0 and category Журнал. The constructor also creates the archive-view twin, handing
 * it this object so the twin reads name and rights from here. Dispose unsubscribes from the server
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Domination.Net;
using HWControllers;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A server's journal: the records the server sends (who changed what) come as СобытиеЖурнала
    /// through LogEvent. It raises no alarms of its own (hence the name); its archive twin is the
    /// ЖурналВПлеере.
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class ЖурналБезОповещения : IЖурнал, IОбъектСУровенемТревоги
    {
        private readonly Сервер сервер;
        private readonly ЖурналВПлеере журналВПлеере;
        private readonly Decorators decorators;
        /// <summary>
        /// Guards Dispose so the server handler is removed only on the first call.
        /// </summary>
        private bool disposed;

        public event Action<СобытиеЖурнала, Log.КонтекстДобавленияСобытия> LogEvent;

        public ЖурналБезОповещения(Сервер сервер)
        {
            this.сервер = сервер;
            журналВПлеере = new ЖурналВПлеере(this);
            decorators = DecoratorsFactory.createDecorators(this);
            сервер.OnLogEventCallback += сервер_OnLogEventCallback;
        }

        [Browsable(false)]
        public ЖурналВПлеере ЖурналВПлеере
        {
            get { return журналВПлеере; }
        }

        [Browsable(false)]
        public JournalContextMenuCommander ContextMenuCommander { get; set; }

        private void сервер_OnLogEventCallback(Connections.TClient client, LogEventArgs args)
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave a null delegate to invoke.
            var h = LogEvent;
            if (h == null || args == null)
                return;
            var событие = new СобытиеЖурналаСервера(args, сервер, false);
            // Each event carries МожемПодключиться as evaluated at the moment that event arrives.
            h(событие, new Log.КонтекстДобавленияСобытия(МожемПодключиться));
        }

        #region источник сигнала

        /// <summary>
        /// Fixed at 0, so the marker for a host is always (Host, 0, Журнал).
        /// </summary>
        public int ПорядковыйНомер { get { return 0; } }
        public Host Host { get { return сервер.Host; } }
        public ТипИсточникаEnum Категория { get { return ТипИсточникаEnum.Журнал; } }
        public IСервер Сервер { get { return сервер; } }
        public МаркерИсточника Маркер { get { return new МаркерИсточника(Host, 0, Категория); } }

        public int CompareTo(object obj)
        {
            var другой = obj as IИсточникСигнала;
            // Anything that is not a signal source, null included, compares as smaller, so the
            // journal sorts after it.
            return другой == null ? 1 : Маркер.CompareTo(другой.Маркер);
        }

        #endregion

        #region права: the server's, under the user's policy for the journal

        /// <summary>
        /// Rights and level are the server's; only the security policy is looked up for the journal
        /// itself.
        /// </summary>
        public int Уровень_доступа { get { return сервер.Уровень_доступа; } }
        public IДоступ Права { get { return сервер.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return сервер.ПолитикиБезопасности.политикаНа(this); } }
        public bool МожемПодключиться { get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); } }
        public bool МожемНастраивать { get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this); } }
        /// <summary>
        /// Playing needs both the server's play right and the journal's own play right under its
        /// policy.
        /// </summary>
        public bool МожемВоспроизводить { get { return сервер.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); } }
        public bool МожемУправлять { get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); } }

        #endregion

        #region дерево

        public int Отображение { get { return (int)Категория; } }

        Decorators IОбъектВДереве.Декораторы { get { return decorators; } }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            // The archive command is offered only once a commander has been assigned and playing
            // is allowed; otherwise the list is empty.
            if (ContextMenuCommander != null && МожемВоспроизводить)
                результат.Add(new КоммандаКонтекстногоМеню("Открыть в архивном виде",
                    (sender, e) => ContextMenuCommander.команда_ОткрытьВАрхВиртуальномВиде(this)));
            return результат;
        }

        public УправлениеОтображением управлениеОтображением { get; set; }

        /// <summary>The level from which the journal's records count as alarms (the control sets it when a host subscribes).</summary>
        [Browsable(false)]
        public ТипСобытияEnum УровеньТревоги { get; set; } = ТипСобытияEnum.All;

        /// <summary>
        /// Does nothing until a display manager has been assigned.
        /// </summary>
        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        /// <summary>
        /// Pairs the live journal with its archive twin: the twin's view is the archive one, and
        /// this object is the live one.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get { return журналВПлеере; } }
        public IОбъектВДереве ОбъектВРеале { get { return this; } }

        public void добавитьСебяВДерево()
        {
            ОбъектВДеревеHelper.добавитьСебяВДерево(сервер, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            сервер.OnLogEventCallback -= сервер_OnLogEventCallback;
        }

        public override string ToString()
        {
            return "Журнал";
        }
    }
}
