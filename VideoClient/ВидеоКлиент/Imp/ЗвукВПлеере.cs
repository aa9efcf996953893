/*
 * Archive counterpart of a sound input. It wraps the live device and forwards channel, decoder,
 * events, identity, rights and display to it, while keeping its own filter and an optional name. A
 * filter change is applied only when the value differs and playing is allowed; it then raises
 * СменаФильтра and refreshes, but does not touch the player. подключиться and отключиться
 * subscribe the sound stream to, or remove it from, the server's player and reapply the player's
 * filter. The buffer manager belongs to the player, not the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Connections;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A sound input as the archive view shows it: name, rights and decoder are the live input's;
    /// the filter (play its archive or not) is its own. It subscribes to its channel on the
    /// server's player (VideoClient's TPlayer).
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ЗвукВПлеереConverter))]
    public class ЗвукВПлеере : IАудиоустройство, IОбъектСФильтром
    {
        /// <summary>
        /// The live device that every forwarding member reads; it is set once, in the constructor.
        /// </summary>
        protected readonly IАудиоустройство звук;
        /// <summary>
        /// Starts at Ничего, so the sound archive is not played until a filter is chosen.
        /// </summary>
        private ФильтрПростойEnum фильтрЗвука = ФильтрПростойEnum.Ничего;
        /// <summary>
        /// Null until a name is set, and while null the device's text is shown instead.
        /// </summary>
        private string имя;
        private Decorators decorators;

        public ЗвукВПлеере(IАудиоустройство звук)
        {
            this.звук = звук;
        }

        /// <summary>
        /// The name shown in the archive tree; the live input hands it on when it is renamed.
        /// </summary>
        public string Имя
        {
            // Falls back to the live device's ToString until a name is given; setting null returns
            // to that fallback.
            get { return имя ?? звук.ToString(); }
            set
            {
                имя = value;
                // Refreshed so the tree shows the new name.
                Refresh();
            }
        }

        public override string ToString()
        {
            return Имя;
        }

        #region фильтр и подписка на архив

        [Description("Воспроизводить ли звук из архива")]
        [Category("Воспроизведение")]
        [System.ComponentModel.DisplayName("Фильтр")]
        public ФильтрПростойEnum ФильтрЗвука
        {
            get { return фильтрЗвука; }
            set
            {
                // An unchanged value or a missing play right is ignored, with no event and no
                // refresh.
                if (фильтрЗвука == value || !МожемВоспроизводить)
                    return;
                фильтрЗвука = value;
                if (СменаФильтра != null)
                    СменаФильтра(this);
                Refresh();
            }
        }

        public ФильтрОбщий ФильтрОбъекта
        {
            get { return фильтрЗвука; }
            // Routed through ФильтрЗвука so the same checks and notifications apply.
            set { ФильтрЗвука = value; }
        }

        public event СменаФильтраHandler СменаФильтра;

        private IПлеер плеер
        {
            // Read from the server on each use, so it always follows the server's current player;
            // the calls below expect a player to be present.
            get { return Сервер.Плеер; }
        }

        public void подключиться()
        {
            // The stream is subscribed first so that SetFilter takes the new subscription into
            // account.
            плеер.подписатьсяНаАудиоПоток(this);
            плеер.SetFilter();
        }

        public void отключиться()
        {
            // The stream is removed first so that SetFilter no longer includes it.
            плеер.отписатьсяСАудиоПотока(this, true);
            плеер.SetFilter();
        }

        /// <summary>
        /// Drops the handlers of the archive view (the live input's view goes away).
        /// </summary>
        public void ClearEvents()
        {
            СменаФильтра = null;
        }

        #endregion

        #region живого аудиовхода

        public AudioChannel AudioChannel { get { return звук.AudioChannel; } }
        /// <summary>
        /// Write-only: the decoding switch is passed straight to the live device.
        /// </summary>
        public bool Декодирование { set { звук.Декодирование = value; } }
        public bool IsAxisAudio { get { return звук.IsAxisAudio; } set { звук.IsAxisAudio = value; } }

        public IBuffersManager МенеджерБуферов
        {
            // Reads and replaces the player's own buffer manager rather than one held by this
            // view.
            get { return плеер.BuffersManager; }
            set { плеер.BuffersManager = value; }
        }

        public ISoundManager SoundManager { get { return звук.SoundManager; } }
        public SoundContextMenuCommander ContextMenuCommander { get { return звук.ContextMenuCommander; } set { звук.ContextMenuCommander = value; } }
        public ВклВыклType Состояние { get { return звук.Состояние; } }

        /// <summary>
        /// Handlers added here are attached to the live device itself, and removal likewise goes to
        /// the device.
        /// </summary>
        public event IАудиоустройствоHandler Выкл { add { звук.Выкл += value; } remove { звук.Выкл -= value; } }
        public event IАудиоустройствоHandler Вкл { add { звук.Вкл += value; } remove { звук.Вкл -= value; } }
        public event ДекодерЗвукаИзменёнHandler ДекодерЗвукаИзменён { add { звук.ДекодерЗвукаИзменён += value; } remove { звук.ДекодерЗвукаИзменён -= value; } }

        public int ПорядковыйНомер { get { return звук.ПорядковыйНомер; } }
        public Domination.Net.Host Host { get { return звук.Host; } }
        public ТипИсточникаEnum Категория { get { return звук.Категория; } }
        public IСервер Сервер { get { return звук.Сервер; } }
        public МаркерИсточника Маркер { get { return звук.Маркер; } }
        public int CompareTo(object obj) { return звук.CompareTo(obj); }

        public int Уровень_доступа { get { return звук.Уровень_доступа; } }
        public IДоступ Права { get { return звук.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return звук.ПолитикаБезопасности; } }
        /// <summary>
        /// Connecting in the archive view means being able to play.
        /// </summary>
        public bool МожемПодключиться { get { return МожемВоспроизводить; } }
        public bool МожемНастраивать { get { return звук.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return звук.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return звук.МожемУправлять; } }

        #endregion

        #region дерево

        public int Отображение { get { return звук.Отображение; } }

        Decorators IОбъектВДереве.Декораторы
        {
            // Created on first access and kept afterwards.
            get { return decorators ?? (decorators = DecoratorsFactory.createDecorators(this)); }
        }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var команды = new List<КоммандаКонтекстногоМеню>();
            if (!МожемВоспроизводить)
                return команды;
            // the archive view's sound: played ("Всё") or no longer played, as the live input's view commands do
            if (фильтрЗвука != ФильтрПростойEnum.Всё)
                команды.Add(new КоммандаКонтекстногоМеню("Всё", (s, e) => { ФильтрЗвука = ФильтрПростойEnum.Всё; ContextMenuCommander?.Выводить(this); }, 0));
            else
                команды.Add(new КоммандаКонтекстногоМеню("Ничего", (s, e) => { ФильтрЗвука = ФильтрПростойEnum.Ничего; ContextMenuCommander?.Убрать(this); }, 1));
            return команды;
        }

        public virtual УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        public IОбъектВДереве ОбъектВРеале { get { return звук; } }

        public virtual void добавитьСебяВДерево()
        {
            // Uses the server's player as the parent when it is a tree object; otherwise the
            // server is the parent.
            ОбъектВДеревеHelper.добавитьСебяВДерево(Сервер.Плеер as IОбъектВДереве ?? Сервер, this);
        }

        public virtual void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion
    }
}
