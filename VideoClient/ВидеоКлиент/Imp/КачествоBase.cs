/*
 * Base class for one recording condition's compression and resolution in one time zone, kept in
 * the video input's settings. Subclasses supply the two key names and the resolution setting
 * object. Reads and writes go through keys formed as name plus ".[zone index]". Changes to those
 * keys refresh the input, and access rights come from the input.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Compression and resolution of a camera for one recording condition (always, motion, alarm)
    /// in one time zone: the camera's settings QUALITY.[зона] and RESOLUTION.[зона].
    /// </summary>
    public abstract class КачествоBase : ПередатчикКомманды, IОбъектСУровнемДоступа
    {
        protected readonly Видеовход видеовход;
        protected readonly IВременнаяЗона время;

        protected КачествоBase(Видеовход видеовход, IВременнаяЗона временная_зона)
            : base(видеовход, 0)
        {
            this.видеовход = видеовход;
            время = временная_зона;
        }

        /// <summary>Key of the compression setting (the zone's index follows).</summary>
        protected abstract string QUALITY { get; }
        /// <summary>Key of the resolution setting (the zone's index follows).</summary>
        protected abstract string RESOLUTION { get; }

        /// <summary>
        /// This object has no setting string of its own.
        /// </summary>
        protected override string строкаНастройки
        {
            get { return String.Empty; }
        }

        protected string ключ(string имя)
        {
            // Appends the zone's ordinal, so "motionquality" in zone 2 becomes
            // "motionquality.[2]".
            return имя + ".[" + время.ПорядковыйНомер + "]";
        }

        [Description("Величина компрессии")]
        [System.ComponentModel.DisplayName("Компрессия")]
        [Editor(typeof(КомпрессияEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(КомпрессияConverter))]
        [ОбъектНастройки(typeof(Компрессия_ОбъектНастройки))]
        public int Компрессия
        {
            // A missing compression setting reads as 0.
            get { return видеовход.получитьНастройкуInt(ключ(QUALITY), 0); }
            set { видеовход.изменитьНастройку(ключ(QUALITY), value); }
        }

        protected int разрешение
        {
            // A missing resolution setting reads as 1; a stored -1 means "do not change".
            get { return видеовход.получитьНастройкуInt(ключ(RESOLUTION), 1); }
            set { видеовход.изменитьНастройку(ключ(RESOLUTION), value); }
        }

        /// <summary>Board inputs name the resolution by fields and frames (768x288, 768x576).</summary>
        [Browsable(false)]
        public bool РазрешениеПолямиКадрами
        {
            // This is true for every input that is not IP.
            get { return !видеовход.IsIP; }
        }

        /// <summary>The condition keeps the resolution it finds (the "do not change" choice).</summary>
        [Browsable(false)]
        public virtual bool РазрешениеНеИзменять
        {
            get { return разрешение == -1; }
        }

        public override string СтрокаПредставления
        {
            get { return видеовход.ToString(); }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // A prefix match on this zone's full key claims the setting and refreshes the input.
            // "motionquality.[2]" does not start with "quality.[2]", so the conditions do not
            // claim each other's keys.
            if (настройка.StartsWith(ключ(QUALITY)) || настройка.StartsWith(ключ(RESOLUTION)))
            {
                видеовход.Refresh();
                return true;
            }
            return false;
        }

        public override ОбъектНастройки найтиОбъектНастройки(string настройка, string _значение)
        {
            int значение = 0;
            // If the text does not parse, значение stays 0.
            int.TryParse(_значение, out значение);
            // This matches the template key with "%i" in place of the zone index, not a concrete
            // key such as "quality.[2]".
            if (настройка == QUALITY + ".[%i]")
                return new Компрессия_ОбъектНастройки(this, значение);
            if (настройка == RESOLUTION + ".[%i]")
                return создатьОбъектРазрешения(значение);
            // Keys of other conditions or objects get no setting object.
            return null;
        }

        protected abstract ОбъектНастройки создатьОбъектРазрешения(int значение);

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// All access rights are those of the owning video input.
        /// </summary>
        int IОбъектСУровнемДоступа.Уровень_доступа { get { return видеовход.Уровень_доступа; } }
        IДоступ IОбъектСУровнемДоступа.Права { get { return видеовход.Права; } }
        IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности { get { return видеовход.ПолитикаБезопасности; } }
        bool IОбъектСУровнемДоступа.МожемПодключиться { get { return видеовход.МожемПодключиться; } }
        bool IОбъектСУровнемДоступа.МожемНастраивать { get { return видеовход.МожемНастраивать; } }
        bool IОбъектСУровнемДоступа.МожемВоспроизводить { get { return видеовход.МожемВоспроизводить; } }
        bool IОбъектСУровнемДоступа.МожемУправлять { get { return видеовход.МожемУправлять; } }
    }
}
