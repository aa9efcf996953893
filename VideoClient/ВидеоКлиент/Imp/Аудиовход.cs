/*
 * Represents one audio input of a server as an object in the client's tree, reading and writing
 * its settings under the prefix "audio.input.[N].". Incoming settings enter through
 * опознатьНастройку, and RecognizeParameter strips the prefix. Caption and enabled keys raise
 * rename and on/off events, visible keys notify the display factory, and the remaining keys are
 * offered to the per-time-zone recording modes. The recording modes are rebuilt from the server's
 * enabled time zones at construction and whenever the server reports that its zones changed.
 * Rights come from the server's security policies, and context menu commands either change
 * Состояние or forward to ContextMenuCommander.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using commonUtils;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using System.Collections;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using Clients;
using Connections;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Server audio input. Its settings live under keys of the form "audio.input.[N]." where N is
    /// the ordinal number.
    /// </summary>
    [TypeConverterAttribute(typeof(ВидеоКлиент.utils.Convertors.АудиовходConverter))]
    public class Аудиовход : ПередатчикКомманды, IАудиоустройство, IИсточникАудиоСигналаВДереве, IОбъектСГромкостью, IОбъектСРедакторамиБегунками
    {
        /// <summary>
        /// The owning server; the audio client, sound manager, security policies, time zones and
        /// rights version are all looked up through it.
        /// </summary>
        private Сервер сервер;

        protected Доступ права;

        /// <summary>
        /// One entry per enabled time zone, replaced as a whole by построитьRежимыЗаписи;
        /// RecognizeParameter and найтиОбъектНастройки walk it in order.
        /// </summary>
        private РежимЗаписиАудио[] режимЗаписи;

        /// <summary>
        /// Raised only through the internal OnДекодерЗвукаИзменён, so only code in this assembly
        /// can fire it.
        /// </summary>
        public event ДекодерЗвукаИзменёнHandler ДекодерЗвукаИзменён;

        /// <summary>
        /// Raised only by Refresh; ordinary recognized settings notify the display factory but do
        /// not raise this event.
        /// </summary>
        public event IАудиоустройствоHandler ИзменениеСвойств;
        /// <summary>
        /// Raised from RecognizeParameter on an "enabled" key: the value "0" fires Выкл and any
        /// other value fires Вкл. Both отключиться and ClearEvents drop these handler lists.
        /// </summary>
        public event IАудиоустройствоHandler Выкл;
        public event IАудиоустройствоHandler Вкл;

        /// <summary>
        /// Read by OnИзменениеСвойств to decide whether to send a notification now or only mark it
        /// as pending.
        /// </summary>
        private bool режимРедактированияБегунками;
        /// <summary>
        /// While sliders are being dragged, property-change notifications are held back. Leaving
        /// that mode sends one pending notification if any was held.
        /// </summary>
        public bool РежимРедактированияБегунками { get { return режимРедактированияБегунками; }
            set { 
                режимРедактированияБегунками = value;
                // Example: dragging the volume slider brings several visible settings, and each
                // one only sets the pending flag; setting this to false then sends one
                // notification, and that call clears the flag.
                if (!режимРедактированияБегунками && отложенаПосылкаИзменениеСвойств)
                    OnИзменениеСвойств(String.Empty);
            }
        }

        /// <summary>
        /// Given at construction and exposed only through a getter, so it stays fixed for this
        /// object's lifetime.
        /// </summary>
        private vi.AudioChannel audioChannel;

        internal void OnДекодерЗвукаИзменён(Decoders.AudioCodecType value)
        {
            if (ДекодерЗвукаИзменён != null)
                ДекодерЗвукаИзменён(this, value);
        }


        #region Комманды контекстного меню
            /// <summary>
            /// Writes "enabled" through Состояние; the Вкл and Выкл events are not raised here but
            /// in RecognizeParameter when an "enabled" key is recognized.
            /// </summary>
            [Безопасность_Настройка]
        public void комманда_Отключить(object sender, EventArgs e)
        {
            Состояние = ВклВыклType.Выкл;
        }

        [Безопасность_Настройка]
        public void комманда_Включить(object sender, EventArgs e)
        {
            Состояние = ВклВыклType.Вкл;
        }

        /// <summary>
        /// This and the next two commands forward to ContextMenuCommander and do nothing while it
        /// is unset.
        /// </summary>
        [Безопасность_Проект]
        public void комманда_Убрать(object sender, EventArgs e)
        {
            if (ContextMenuCommander != null)
                ContextMenuCommander.Убрать(this);
        }

        [БезопасностьМетода(ВидыПрав.Подключение | ВидыПрав.Проект)]
        public void комманда_Выводить(object sender, EventArgs e)
        {
            if (ContextMenuCommander != null)
                ContextMenuCommander.Выводить(this);
        }

        [Безопасность_Настройка]
        public void комманда_Переименовать(object sender, EventArgs e)
        {
            if (ContextMenuCommander != null)
                ContextMenuCommander.Переименовать(this);
        }

        /// <summary>
        /// The separator and on/off item need configure rights. Adding to or removing from the view
        /// also needs the server to allow changes. Adding is offered only when the input is on and
        /// the user may connect.
        /// </summary>
        IEnumerable<КоммандаКонтекстногоМеню> IОбъектВДереве.ПолучитьКомандыДляКонтекстногоМеню()
        {
            List<КоммандаКонтекстногоМеню> результат = new List<КоммандаКонтекстногоМеню>();

            if (this.МожемНастраивать)
            {
                результат.Add(new КоммандаКонтекстногоМеню("-", null, 100));

                // Only one of the two items is offered, chosen from the current state.
                if (this.Состояние == ВклВыклType.Выкл)
                    результат.Add(new КоммандаКонтекстногоМеню("Включить", комманда_Включить, 101));
                else
                    результат.Add(new КоммандаКонтекстногоМеню("Отключить", комманда_Отключить, 102));

                результат.Add(new КоммандаКонтекстногоМеню("Переименовать", комманда_Переименовать, 4));
            }

            // With changes disallowed, only the configure items are returned, or an empty list if
            // the user cannot configure either.
            if (!сервер.ИзмененияРазрешены)
                return результат;

            // Removing is offered whenever this input is the sound currently in the view,
            // regardless of the connect right.
            if (this.SoundManager.ЗвукВВиде == this)
            {
                результат.Add(new КоммандаКонтекстногоМеню("Убрать звук из вида", комманда_Убрать, 2));
            }
            else if (this.МожемПодключиться)
            {
                if (Состояние == ВклВыклType.Вкл)
                    результат.Add(new КоммандаКонтекстногоМеню("Добавить звук в вид", комманда_Выводить, 3));
            }

            return результат;
        }
        #endregion

        public vi.AudioChannel AudioChannel
        {
            get { return audioChannel; }
        }

        public bool Декодирование
        {
            set
            {
                // The client is looked up by ordinal number on every set; if none exists, the
                // value is dropped and not kept for later.
                TAudioClient client = сервер.найтиАудиоКлиента(порядковыйНомер);
                if (client != null)
                    client.NeedDecode = value;
            }
        }

        /// <summary>
        /// Always reports false, and the setter ignores its value.
        /// </summary>
        bool IАудиоустройство.IsAxisAudio { get { return false; } set { } }

        /// <summary>
        /// Returns null when the server has no audio client for this number; the setter then does
        /// nothing.
        /// </summary>
        public IBuffersManager МенеджерБуферов
        {
            get
            {
                TAudioClient client = сервер.найтиАудиоКлиента(ПорядковыйНомер);
                if (client != null)
                    return client.BuffersManager;
                return null;
            }
            set
            {
                TAudioClient client = сервер.найтиАудиоКлиента(ПорядковыйНомер);
                if (client != null)
                    client.BuffersManager = value;
            }
        }

        /// <summary>
        /// Resolved through the server on each read rather than cached.
        /// </summary>
        public ISoundManager SoundManager
        {
            get { return сервер.СистемныеОбъекты.SoundManager; }
        }

        public SoundContextMenuCommander ContextMenuCommander { get; set; }



        /// <summary>
        /// Example: ordinal 3 gives "audio.input.[3].", so the key "audio.input.[3].volume" leaves
        /// the parameter "volume" after the prefix is removed.
        /// </summary>
        protected override string строкаНастройки {
            get { return "audio.input.[" + порядковыйНомер + "].";  }
        }

        public const string базоваяCтрокаНастройки = "audio.input";

        #region УпарвлениеОтображением

        private УправлениеОтображением _управлениеОтображением;

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        #endregion

        #region IОбъектВДереве Members

        private utils.Decorators decorators;

        /// <summary>
        /// Created at the end of the constructor.
        /// </summary>
        utils.Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators; }
        }

        public int Отображение { get { return 2; }}

        /// <summary>
        /// Tree membership is handled by ОбъектВДеревеHelper; adding also passes the owning server.
        /// </summary>
        public void добавитьСебяВДерево()
        {
            ОбъектВДеревеHelper.добавитьСебяВДерево(сервер, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion
        #region IОбъектСПлеером Members

        /// <summary>
        /// Created in создатьВнутренниеОбъекты; OnСменаИмени copies the caption into it, and
        /// ClearEvents calls into it.
        /// </summary>
        protected ЗвукВПлеере звукВПлеере;

        public IОбъектВДереве ОбъектВПлеере
        {
            get { return звукВПлеере; }
        }

        IОбъектВДереве IОбъектВДереве.ОбъектВРеале { get { return this; } }

        #endregion
        #region IИсточник Members

        /// <summary>
        /// Hides the base class's Сервер and returns the owning server typed as IСерверПлеера.
        /// </summary>
        public new IСерверПлеера Сервер
        {
            get { return сервер; }
        }

        public override vi.ТипИсточникаEnum Категория
        {
            get { return vi.ТипИсточникаEnum.Звук; }
        }

        /// <summary>
        /// The access level is the server's, not a per-input value.
        /// </summary>
        public int Уровень_доступа
        {
            get { return сервер.Уровень_доступа; }
        }

        #endregion
        #region IОбъектСРедакторамиБегунками

        [Description("Права доступа")]
        [Category("Безопасность")]
        [DisplayName("Права")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public Доступ Права
        {
            get { return права; }
            set { права = value; }
        }

        IДоступ IОбъектСУровнемДоступа.Права
        {
            get { return права; }
        }

        /// <summary>
        /// The policy is looked up on every read.
        /// </summary>
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            get { return сервер.ПолитикиБезопасности.политикаНа(this); }
        }

        public bool МожемПодключиться
        {
            get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); }
        }

        public bool МожемНастраивать
        {
            get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this); }
        }

        /// <summary>
        /// Playback needs the server-wide permission as well as the per-object check; the other
        /// three rights use only the per-object helper.
        /// </summary>
        public bool МожемВоспроизводить
        {
            get { return сервер.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); }
        }

        public bool МожемУправлять
        {
            get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); }
        }

        [Description("Название")]
        [Category("Общие")]
        [DisplayName("Название")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public string Название
        {
            // Falls back to "Звук N" with N = number mod 16 + 1, so numbers 0, 16 and 32 all show
            // as "Звук 1".
            get { return GetTitle1251("caption.text") ?? "Звук " + ((порядковыйНомер % 16) + 1); }
            set { SetTitle1251(value); }
        }

        [Description("Состояние")]
        [Category("Общие")]
        [DisplayName("Состояние")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Настройка)]
        public virtual ВклВыклType Состояние
        {
            // Only a stored value of exactly 1 means on; a missing setting (default 0) or any
            // other value reads as off.
            get { return получитьНастройкуInt("enabled", 0) != 1 ? ВклВыклType.Выкл : ВклВыклType.Вкл; }
            set { изменитьНастройку("enabled", (int) value); }
        }


        [Description("Настройки записи во временных зонах")]
        [Category("Режим работы")]
        [System.ComponentModel.TypeConverter(typeof (РежимыРаботыConvertor))]
        [System.ComponentModel.Editor(typeof (UITypeEditor), typeof (UITypeEditor))]
        [DisplayName("Режимы записи")]
        public РежимЗаписиАудио[] Режим_записи
        {
            get { return режимЗаписи; }
            set { режимЗаписи = value; }
        }

        public int Номер_платы_аудио_ввода
        {
            get { return this.получитьНастройкуInt("device"); }
        }

        public const string РЕЖИМ_РАБОТЫ = "Режим работы";
        public const string ГРОМКОСТЬ = "Громкость";

        [Description("Уровень входного сигнала на звуковой плате сервера")]
        [Category("Режим работы")]
        [DisplayName("Громкость")]
        [TypeConverter(typeof (VolumeConverter))]
        [Editor(typeof(utils.Editors.VolumeEditor), typeof(UITypeEditor))]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Настройка)]
        public int Громкость
        {
            // A recognized "volume" key counts as a visible setting, so it goes to the display
            // factory and never reaches the recording modes.
            get { return получитьНастройкуInt("volume"); }
            set { изменитьНастройку("volume", value); }
        }

        #endregion


        /// <summary>
        /// Конструктор
        /// </summary>
        public Аудиовход(Сервер сервер, ПередатчикКомманды передатчик, int порядковыйНомер, vi.AudioChannel audioChannel)
			: base(передатчик, порядковыйНомер)
		{
            // сервер and audioChannel are assigned first because создатьВнутренниеОбъекты and
            // построитьРежимыЗаписи read the server's version and time zones.
            this.сервер = сервер;
            this.audioChannel = audioChannel;
            создатьВнутренниеОбъекты();
            построитьРежимыЗаписи();
		    // The subscription to time-zone changes is never removed here, so the server keeps
		    // this object reachable.
		    сервер.ИзмененыВременныеЗоны += this.сервер_ИзмененыВременныеЗоны;
            // Created last, so the factory receives an object whose rights, player object and
            // recording modes are already set.
            decorators = DecoratorsFactory.createDecorators(this);
        }

        /// <summary>
        /// Being virtual, an override runs during this base constructor, before any derived
        /// constructor body, so it cannot rely on fields that a derived constructor sets.
        /// </summary>
        protected virtual void создатьВнутренниеОбъекты() {
            права = new Доступ(this, сервер.Версия);
            звукВПлеере = new ЗвукВПлеере(this);
        }

        /// <summary>
        /// One recording mode for each enabled time zone, in the server's order. The array size
        /// comes from the active-zone count, so the two must agree or the loop overruns or leaves
        /// null slots.
        /// </summary>
        private void построитьРежимыЗаписи()
        {
            // Example: with four zones of which the second and fourth are enabled, the capacity
            // should be 2, and the modes go to indexes 0 and 1 in zone order.
            int capacity = ЛокальнаяВременнаяЗона.ВычислитьЧислоАктивныхЗон(сервер.Временные_зоны);

            // A new array replaces the old one, so earlier mode objects are discarded rather than
            // updated.
            режимЗаписи = new РежимЗаписиАудио[capacity];

            int i = 0;
            foreach (IВременнаяЗона временнаяЗона in сервер.Временные_зоны)
            {
                if (временнаяЗона.Включена)
                    режимЗаписи[i++] = new РежимЗаписиАудио(this, временнаяЗона);
            }
        }

        public override string ToString()
        {
            return Название;
        }

        /// <summary>
        /// Called from RecognizeParameter when a caption key arrives, so the player copy shows the
        /// new name.
        /// </summary>
        public void OnСменаИмени()
        {
            if (звукВПлеере != null)
                звукВПлеере.Имя = this.Название;
        }

        /// <summary>
        /// Always returns false, even for a key it handled, so callers keep offering the setting to
        /// other objects.
        /// </summary>
        public override bool опознатьНастройку(String настройка, String value)
        {
            if (настройка.StartsWith(строкаНастройки))
            {
                RecognizeParameter(настройка, value);
                // Called after RecognizeParameter, so the base handler sees this object's state
                // already updated.
                OnParameterChanged(настройка, value);
                return false;
            }
            return false;
        }

        public bool RecognizeParameter(String настройка, String value)
        {
            // The caller must have checked the prefix first; a shorter key makes Remove throw.
            String параметр = настройка.Remove(0, строкаНастройки.Length);
            // A rename is triggered either by the stripped "caption.text" parameter or by the
            // whole key matching Title1251.
            if (параметр == "caption.text" || настройка == Title1251)
            {
                this.OnСменаИмени();
            }
            else if (параметр == "enabled")
            {
                // Here only "0" means off, while the Состояние getter treats only 1 as on; for
                // example, the value "2" fires Вкл here, but Состояние then reads as Выкл.
                if (value == "0")
                    OnВыкл();
                else
                    OnВкл();
            }

            // Visible settings stop here and are not passed on to the recording modes.
            if (этоВидимаяНастройка(параметр, value))
            {
                OnИзменениеСвойств(настройка);

                return true;
            }

            // A non-visible parameter is offered to each mode until one claims it; the method
            // returns true either way.
            foreach (РежимЗаписиАудио режим in режимЗаписи)
            {
                if (режим.опознатьНастройку(параметр, value))
                    return true;
            }

            return true;
        }

        private bool этоВидимаяНастройка(String настройка, String value)
        {
            // The rights object is checked first, for every parameter that reaches here, so access
            // settings are consumed by it before the name checks run.
            return
                права.опознатьНастройку(настройка, value) ||
                настройка == "caption.text" ||
                настройка == Title1251 ||
                настройка == "enabled" ||
                настройка == "device" ||
                настройка == "volume";
        }

        protected virtual void OnИзменениеСвойств(String настройка) {
            // Deferred while sliders are active; the flag is cleared only once a notification
            // actually goes out.
            if (режимРедактированияБегунками )
            {
                отложенаПосылкаИзменениеСвойств = true;
                return;
            }

            // If no display management is set, nothing is notified, but the pending flag is still
            // cleared.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, String.Empty);

            отложенаПосылкаИзменениеСвойств = false;
        }

        public void Refresh()
        {
            // Goes through OnИзменениеСвойств, so the factory notification is deferred during
            // slider editing, but the ИзменениеСвойств event below fires immediately either way.
            this.OnИзменениеСвойств(String.Empty);
            if (ИзменениеСвойств != null)
                ИзменениеСвойств(this);
        }

        /// <summary>
        /// Set when a notification is deferred; the РежимРедактированияБегунками setter checks it
        /// when slider editing ends.
        /// </summary>
        protected bool отложенаПосылкаИзменениеСвойств = false;

        public void OnВыкл()
        {
            if (Выкл != null)
                Выкл(this);
        }

        private void OnВкл()
        {
            if (Вкл != null)
                Вкл(this);
        }

        /// <summary>
        /// Any change to the server's time zones rebuilds the whole recording-mode array.
        /// </summary>
        private void сервер_ИзмененыВременныеЗоны(Сервер сервер)
        {
            построитьРежимыЗаписи();
        }

        #region IОбъект Members

        [Безопасность_Подключение]
        public override void подключиться()
        {
            сервер.подписатьсяНаАудиоПоток(this);
        }

        /// <summary>
        /// Dropping the on/off handlers also detaches subscribers that other code registered.
        /// </summary>
        public override void отключиться()
        {
            сервер.отписатьсяСАудиоПотока(this, true);
            Выкл = null;
            Вкл = null;
        }

        /// <summary>
        /// Unlike отключиться, this keeps the audio stream subscription and also clears the player
        /// object's events.
        /// </summary>
        public void ClearEvents()
        {
            звукВПлеере.ClearEvents();
            Выкл = null;
            Вкл = null;
        }

        /// <summary>
        /// Asks each recording mode in turn with the key minus this input's prefix; the first match
        /// is returned, otherwise null.
        /// </summary>
        public override ОбъектНастройки найтиОбъектНастройки(String настройка, String значение)
        {
            // Example: "audio.input.[12].volume" does not start with "audio.input.[1].", because
            // "2" follows "[1" where "]" is expected, so input 1 never claims input 12's keys.
            if (!настройка.StartsWith(строкаНастройки))
                return null;

            ОбъектНастройки объектНастройки = null;

            String параметр = настройка.Remove(0, строкаНастройки.Length);
            foreach (РежимЗаписиАудио режим in режимЗаписи)
            {
                объектНастройки = режим.найтиОбъектНастройки(параметр, значение);
                if (объектНастройки != null)
                    return объектНастройки;
            }

            return объектНастройки;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Has no body: disposing clears no events and removes no subscriptions; ClearEvents and
        /// отключиться are the methods that drop handlers.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion


    }
}
