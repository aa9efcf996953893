using System;
using System.Collections;
using System.Threading;
using System.Xml;
using commonUtils;
using vi;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp.События
{
    /// <summary>
    /// Keeps the client's own alarm rules: the local time zones, the rules fired by sources
    /// (LocalEvent) and the rules fired by the clock (TimerEvent). It hands each rule the services
    /// it acts through, gives the rules to the devices that fire them, and ticks the timers once a
    /// second.
    /// </summary>
    public class МенеджерЛокальныхСобытий : IDisposable
    {
        private readonly object syncRoot = new object();
        private ВременныеЗоныCollection временныеЗоны = new ВременныеЗоныCollection();
        private ArrayList списокЛокСобытий = new ArrayList();
        private ArrayList списокТаймеров = new ArrayList();
        private readonly Timer таймер;

        private readonly ДиспетчерТрВида диспетчерТрВида;
        private readonly IДиспетчерОткрытияВидовПоТревоге диспетчерОткрытияВидов;
        private readonly ILogSystem logSystem;
        private readonly ISoundSystem soundSystem;
        private readonly IEmailSystem emailSystem;

        public event МенеджерЛокальныхСобытийHandler Изменены;

        public МенеджерЛокальныхСобытий(ДиспетчерТрВида диспетчерТрВида, IДиспетчерОткрытияВидовПоТревоге диспетчерОткрытияВидов,
            ILogSystem logSystem, ISoundSystem soundSystem, IEmailSystem emailSystem)
        {
            this.диспетчерТрВида = диспетчерТрВида;
            this.диспетчерОткрытияВидов = диспетчерОткрытияВидов;
            this.logSystem = logSystem;
            this.soundSystem = soundSystem;
            this.emailSystem = emailSystem;
            таймер = new Timer(тик, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        public ВременныеЗоныCollection ВременныеЗоны
        {
            get { lock (syncRoot) return временныеЗоны; }
        }

        public ICollection СписокЛокСобытий
        {
            get { lock (syncRoot) return new ArrayList(списокЛокСобытий); }
        }

        public ICollection СписокТаймеров
        {
            get { lock (syncRoot) return new ArrayList(списокТаймеров); }
        }

        /// <summary>
        /// Takes the zones and rules (as the events dialog saves them); every rule gets this manager
        /// and its services.
        /// </summary>
        public void установить(ВременныеЗоныCollection зоны, ICollection события, ICollection таймеры)
        {
            lock (syncRoot)
            {
                if (зоны != null)
                    временныеЗоны = зоны;
                списокЛокСобытий = события != null ? new ArrayList(события) : new ArrayList();
                списокТаймеров = таймеры != null ? new ArrayList(таймеры) : new ArrayList();
                foreach (LocalEvent событие in списокЛокСобытий)
                    подключить(событие);
                foreach (TimerEvent таймерСобытие in списокТаймеров)
                    подключить(таймерСобытие);
            }
            var h = Изменены;
            if (h != null)
                h(this);
        }

        private void подключить(object событие)
        {
            var локальное = событие as LocalEvent;
            if (локальное != null)
                локальное.МенеджерЛокальныхСобытий = this;
            var тревожныйВид = событие as IСобытиеТревожногоВида;
            if (тревожныйВид != null)
                тревожныйВид.Диспетчер = диспетчерТрВида;
            var открытиеВида = событие as IСобытиеОткрытияВида;
            if (открытиеВида != null)
                открытиеВида.Диспетчер = диспетчерОткрытияВидов;
            var соЗвуком = событие as IСобытиеТревогиСоЗвуком;
            if (соЗвуком != null)
            {
                соЗвуком.LogSystem = logSystem;
                соЗвуком.SoundSystem = soundSystem;
            }
            var email = событие as IСобытиеТревогиEmail;
            if (email != null)
                email.EmailSystem = emailSystem;
        }

        /// <summary>
        /// Gives the source (and the devices inside it) the rules it fires.
        /// </summary>
        public void выставитьЛокальныеСобытия(IИсточникСигнала источник)
        {
            Helpers.выставитьУстройствамЛокальныеСобытия(источник, СписокЛокСобытий);
        }

        /// <summary>
        /// The local zone that holds this moment: the enabled zone that began last before it
        /// (zones run until the next enabled one begins, the last one over midnight); -1 while no
        /// zone is enabled.
        /// </summary>
        public static int ТекущаяЗона(ВременныеЗоныCollection зоны, TimeSpan время)
        {
            int текущая = -1, последняя = -1;
            TimeSpan началоТекущей = TimeSpan.MinValue, началоПоследней = TimeSpan.MinValue;
            foreach (IВременнаяЗона зона in зоны)
            {
                if (!зона.Включена)
                    continue;
                if (зона.Начало <= время && зона.Начало >= началоТекущей)
                {
                    текущая = зона.ПорядковыйНомер;
                    началоТекущей = зона.Начало;
                }
                if (зона.Начало >= началоПоследней)
                {
                    последняя = зона.ПорядковыйНомер;
                    началоПоследней = зона.Начало;
                }
            }
            return текущая >= 0 ? текущая : последняя;
        }

        public bool ВходитВоВключённуюВременнуюЗону(ФлагиВременныхЗон маска, DateTime now)
        {
            int зона = ТекущаяЗона(ВременныеЗоны, now.TimeOfDay);
            return зона >= 0 && ((int)маска & (1 << зона)) != 0;
        }

        private void тик(object state)
        {
            var сейчас = DateTime.Now;
            foreach (TimerEvent таймерСобытие in СписокТаймеров)
            {
                try
                {
                    таймерСобытие.Tick(сейчас);
                }
                catch (Exception ex)
                {
                    if (logSystem != null)
                        logSystem.log_добавитьСобытие(new Событие("Ошибка при срабатывании таймера \"" + таймерСобытие + "\": " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме));
                }
            }
        }

        #region проект

        public const string УзелПравил = "LocalEvents";
        public const string УзелТаймеров = "TimerEvents";

        /// <summary>
        /// Keeps the zones and rules in the project: the zones as the schedule is kept
        /// (TimeZonesSerializer), each rule and timer as an element named by its type.
        /// </summary>
        public void Сохранить(XMLProject проект)
        {
            var doc = проект.Document;
            var правила = проект.GetNode(УзелПравил);
            правила.RemoveAll();
            foreach (LocalEvent событие in СписокЛокСобытий)
            {
                var узел = doc.CreateElement(XmlConvert.EncodeLocalName(событие.GetType().FullName));
                событие.Serialize(узел, doc);
                правила.AppendChild(узел);
            }
            var таймеры = проект.GetNode(УзелТаймеров);
            таймеры.RemoveAll();
            foreach (TimerEvent таймерСобытие in СписокТаймеров)
            {
                var узел = doc.CreateElement(XmlConvert.EncodeLocalName(таймерСобытие.GetType().FullName));
                таймерСобытие.Serialize(new XmlSerializeHelper(узел, doc));
                таймеры.AppendChild(узел);
            }
            TimeZonesSerializer.Serialize(проект, ВременныеЗоны);
        }

        /// <summary>
        /// Reads back what Сохранить kept; an element of a type that is no rule (or can not be
        /// made) is left out with a journal entry.
        /// </summary>
        public void Загрузить(XMLProject проект)
        {
            var события = new ArrayList();
            foreach (XmlNode узел in проект.GetNode(УзелПравил).ChildNodes)
            {
                var событие = создать<LocalEvent>(узел);
                if (событие == null)
                    continue;
                событие.Deserialize(узел);
                события.Add(событие);
            }
            var таймеры = new ArrayList();
            foreach (XmlNode узел in проект.GetNode(УзелТаймеров).ChildNodes)
            {
                var таймерСобытие = создать<TimerEvent>(узел);
                if (таймерСобытие == null)
                    continue;
                таймерСобытие.Deserialize(new XmlDeserializeHelper(узел));
                таймеры.Add(таймерСобытие);
            }
            установить(TimeZonesSerializer.Deserialize(проект), события, таймеры);
        }

        private T создать<T>(XmlNode узел) where T : class
        {
            if (узел.NodeType != XmlNodeType.Element)
                return null;
            string имяТипа = XmlConvert.DecodeName(узел.Name);
            try
            {
                var тип = typeof(T).Assembly.GetType(имяТипа);
                if (тип != null && typeof(T).IsAssignableFrom(тип) && тип.GetConstructor(Type.EmptyTypes) != null)
                    return (T)Activator.CreateInstance(тип);
            }
            catch (Exception)
            {
            }
            if (logSystem != null)
                logSystem.log_добавитьСобытие(new Событие("Локальное событие \"" + имяТипа + "\" не прочитано из проекта.", ТипСобытияEnum.Предупреждение));
            return null;
        }

        #endregion

        public void Dispose()
        {
            таймер.Dispose();
        }
    }
}
