/*
 * Represents a sound channel recorded in a storage folder as an audio device and tree object that
 * only plays back from the archive. The constructor stores the storage, number and channel, builds
 * decorators, then creates the archive object through a virtual hook. Connecting, disconnecting
 * and buffer management all pass to that archive object. Rights, host and sound manager come from
 * the storage, except configuring and controlling, which are always refused.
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
    /// A sound channel recorded in a storage folder (a local archive, no server behind it): a number,
    /// a channel and a name; it is played back only, through its archive object (ЗвукВПлеере).
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class ЗвукВХранилище : IАудиоустройство
    {
        protected readonly Хранилище сервер;
        private readonly int порядковыйНомер;
        private readonly AudioChannel audioChannel;
        protected ЗвукВПлеере звукВПлеере;
        private readonly Decorators decorators;
        private string название;

        public ЗвукВХранилище(Хранилище сервер, int порядковыйНомер, AudioChannel audioChannel)
        {
            this.сервер = сервер;
            this.порядковыйНомер = порядковыйНомер;
            this.audioChannel = audioChannel;
            decorators = DecoratorsFactory.createDecorators(this);
            // This virtual call runs from the constructor, so an override executes before any
            // derived constructor body and cannot rely on fields that body sets.
            создатьЗвукВПлеере();
        }

        /// <summary>
        /// Overrides must leave звукВПлеере set, because подключиться, отключиться and
        /// МенеджерБуферов dereference it without a check.
        /// </summary>
        protected virtual void создатьЗвукВПлеере()
        {
            звукВПлеере = new ЗвукВПлеере(this);
        }

        /// <summary>
        /// The name the storage's description gives the channel, or "Звук N".
        /// </summary>
        public string Название
        {
            // The number is zero-based, so channel 0 with no stored name shows as "Звук 1".
            get { return название ?? "Звук " + (порядковыйНомер + 1); }
            set
            {
                название = value;
                // The archive object's name is kept in step with this one, then the display is
                // told the properties changed.
                if (звукВПлеере != null)
                    звукВПлеере.Имя = value;
                Refresh();
            }
        }

        public override string ToString()
        {
            return Название;
        }

        #region IИсточникСигнала

        public AudioChannel AudioChannel { get { return audioChannel; } }
        public int ПорядковыйНомер { get { return порядковыйНомер; } }
        public Domination.Net.Host Host { get { return Сервер.Host; } }
        public ТипИсточникаEnum Категория { get { return ТипИсточникаEnum.Звук; } }
        public IСервер Сервер { get { return сервер; } }
        /// <summary>
        /// A new marker is built on each read from host, number and the fixed Звук category.
        /// </summary>
        public МаркерИсточника Маркер { get { return new МаркерИсточника(Host, порядковыйНомер, Категория); } }

        public int CompareTo(object obj)
        {
            var другой = obj as IИсточникСигнала;
            // Anything that is not a signal source compares as -1, so this sorts before it;
            // sources are ordered by their markers.
            return другой == null ? -1 : Маркер.CompareTo(другой.Маркер);
        }

        #endregion

        #region права: хранилище открыто целиком

        public int Уровень_доступа { get { return Сервер.Уровень_доступа; } }
        public IДоступ Права { get { return Сервер.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return Сервер.ПолитикаБезопасности; } }
        public bool МожемПодключиться { get { return Сервер.МожемПодключиться; } }
        /// <summary>
        /// This is fixed to false whatever the storage allows, as is МожемУправлять below.
        /// </summary>
        public bool МожемНастраивать { get { return false; } }
        public bool МожемВоспроизводить { get { return Сервер.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return false; } }
        public ВклВыклType Состояние { get { return ВклВыклType.Вкл; } }

        #endregion

        #region поток: идёт только из архива (ЗвукВПлеере)

        public void подключиться()
        {
            звукВПлеере.подключиться();
        }

        public void отключиться()
        {
            звукВПлеере.отключиться();
        }

        public bool Декодирование
        {
            set
            {
                // The flag goes to the storage's single player, not to this channel alone, and is
                // dropped when there is no player.
                var плеер = Сервер.Плеер;
                if (плеер != null)
                    плеер.NeedDecode = value;
            }
        }

        public bool IsAxisAudio { get; set; }
        public IBuffersManager МенеджерБуферов { get { return звукВПлеере.МенеджерБуферов; } set { звукВПлеере.МенеджерБуферов = value; } }
        public ISoundManager SoundManager { get { return Сервер.СистемныеОбъекты.SoundManager; } }
        public SoundContextMenuCommander ContextMenuCommander { get; set; }

        public event IАудиоустройствоHandler Выкл;
        public event IАудиоустройствоHandler Вкл;
        public event ДекодерЗвукаИзменёнHandler ДекодерЗвукаИзменён;

        #endregion

        #region дерево

        public int Отображение { get { return 2; } }
        Decorators IОбъектВДереве.Декораторы { get { return decorators; } }
        /// <summary>
        /// Each call returns a new empty list, so the channel offers no context menu commands.
        /// </summary>
        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню() { return new List<КоммандаКонтекстногоМеню>(); }
        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            // With no display control attached, a refresh does nothing; the empty string is passed
            // as the changed property's name.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        /// <summary>
        /// The archive view uses the separate archive object, while the live view uses this
        /// instance itself.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get { return звукВПлеере; } }
        public IОбъектВДереве ОбъектВРеале { get { return this; } }

        public void добавитьСебяВДерево()
        {
            ОбъектВДеревеHelper.добавитьСебяВДерево(Сервер, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion
    }
}
