/*
 * Presents the recording setup of one video input within one time zone as three speeds (always,
 * motion and alarm), each kept under its own zone-indexed key beside a shared bit mask stored
 * under "recorded.[N]". Each speed getter tests its bit in that mask first and reports -1 when the
 * bit is clear. Each setter adjusts the mask through скорректироватьУсловие before storing the
 * speed, so the mask follows the speeds. Access-level questions are answered by the wrapped video
 * input. Incoming settings whose keys belong to this zone make the input refresh, and template
 * keys ending in "[%i]" are mapped to the matching settings objects.
 */
using System;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using commonUtils;


namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Recording speeds for one video input and zone; the recorded value is a bit mask of always
    /// (1), motion (2) and alarm (4).
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(РежимЗаписиВидеоConverter))]
    public class РежимЗаписиВидео : ПередатчикКомманды, IОбъектСУровнемДоступа
    {
        private const int маскаТревога = 4;
        private const int маскаДвижение = 2;
        private const int маскаПостоянно = 1;

        
        /// <summary>
        /// Assigned in the constructor. Every access-level answer and every refresh below goes
        /// through this input.
        /// </summary>
        protected Видеовход видеовход;
        public IВременнаяЗона временнаяЗона { get; protected set; }
        public Видеовход Видеовход { get { return видеовход; } }
        
        //IОбъектСУровнемДоступа
        int IОбъектСУровнемДоступа.Уровень_доступа { get { return видеовход.Уровень_доступа; } }
        /// <summary>
        /// Rights, policy and the four capability checks all come from the wrapped input, so this
        /// mode grants what its camera grants.
        /// </summary>
        IДоступ IОбъектСУровнемДоступа.Права { get { return видеовход.Права; } }
        IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности { get { return видеовход.ПолитикаБезопасности; } }
        bool IОбъектСУровнемДоступа.МожемПодключиться { get { return видеовход.МожемПодключиться; } }
        bool IОбъектСУровнемДоступа.МожемНастраивать { get { return видеовход.МожемНастраивать; } }
        bool IОбъектСУровнемДоступа.МожемВоспроизводить { get { return видеовход.МожемВоспроизводить; } }
        bool IОбъектСУровнемДоступа.МожемУправлять { get { return видеовход.МожемУправлять; } }

        /// <summary>
        /// There is no key prefix of its own. Each property below spells out its full key with the
        /// zone's ordinal appended.
        /// </summary>
        protected override string строкаНастройки { get { return String.Empty; } }

        /// <summary>
        /// Raw bit mask for this zone; the speed properties read and update it.
        /// </summary>
        public int Условие_записи
        {
            // The key is rebuilt from the zone's ordinal on every access; for example, zone 3
            // reads "recorded.[3]".
            get
            {
                return получитьНастройкуInt("recorded.[" + временнаяЗона.ПорядковыйНомер + "]");
            }
            set
            {
                // Writing replaces the whole mask. The speed setters therefore read it, combine
                // one bit and write it back through скорректироватьУсловие.
                изменитьНастройку("recorded.[" + временнаяЗона.ПорядковыйНомер + "]", value);
            }
        }

        /// <summary>
        /// Key prefixes and display names of the three speeds. The keys actually used below are
        /// written out in full with the zone index.
        /// </summary>
        public const string MOTIONSKIP = "motionskip";
        public const string ВСЕГДА = "Всегда";
        [System.ComponentModel.Description("Скорость постоянной записи")]
        [System.ComponentModel.Category("Основные")]
        [System.ComponentModel.Editor(typeof(СкоростьЗаписиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(СкоростьЗаписиConverter))]
        [ОбъектНастройки(typeof(РежимЗаписиВидео_Всегда))]
        [System.ComponentModel.DisplayName("Всегда")]
        [Порядок(0)]
        public virtual int Всегда
        {
            // A cleared bit shows as -1, whatever speed is stored.
            get
            {
                // Example: mask 6 (motion and alarm) has bit 1 clear, so Всегда reads -1 even if
                // "motionskip.[N]" holds a speed.
                if (!маскаУстановлена(маскаПостоянно))
                    return -1;
                return получитьНастройкуInt("motionskip.[" + временнаяЗона.ПорядковыйНомер + "]");
            }
            set
            {
                // The mask is corrected from the old value before the speed is written; reading
                // Всегда here returns the old speed or -1.
                скорректироватьУсловие(Всегда, value, маскаПостоянно);
                // The speed is stored even when it is -1, so a cleared mode keeps -1 under its own
                // key as well.
                изменитьНастройку("motionskip.[" + временнаяЗона.ПорядковыйНомер + "]", value);
            }
        }
        public const string PREDDETSKIP = "preddetskip";
        public const string ДВИЖЕНИЕ = "Движение";
        [System.ComponentModel.Description("Скорость записи по сигналу")]
        [System.ComponentModel.Category("Основные")]
        [System.ComponentModel.Editor(typeof(СкоростьЗаписиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(СкоростьЗаписиConverter))]
        [ОбъектНастройки(typeof(РежимЗаписиВидео_Движение))]
        [System.ComponentModel.DisplayName("Движение")]
        [Порядок(1)]
        public virtual int Движение
        {
            get
            {
                // Example: mask 1 has bit 2 clear, so Движение reads -1 whatever "preddetskip.[N]"
                // holds.
                if (!маскаУстановлена(маскаДвижение))
                    return -1;
                return получитьНастройкуInt("preddetskip.[" + временнаяЗона.ПорядковыйНомер + "]");
            }
            set
            {
                // Same order as for Всегда: mask first, then speed.
                скорректироватьУсловие(Движение, value, маскаДвижение);
                изменитьНастройку("preddetskip.[" + временнаяЗона.ПорядковыйНомер + "]", value);
            }
        }

        public const string DETSKIP = "detskip";
        public const string ТРЕВОГА = "Тревога";
        [System.ComponentModel.Description("Скорость записи по тревоге")]
        [System.ComponentModel.Category("Основные")]
        [System.ComponentModel.Editor(typeof(СкоростьЗаписиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(СкоростьЗаписиConverter))]
        [ОбъектНастройки(typeof(РежимЗаписиВидео_Тревога))]
        [System.ComponentModel.DisplayName("Тревога")]
        [Порядок(2)]
        public virtual int Тревога
        {
            get
            {
                if (!маскаУстановлена(маскаТревога))
                    return -1;
                // Reads "detskip.[N]" only when bit 4 is set in the zone's mask.
                return получитьНастройкуInt("detskip.[" + временнаяЗона.ПорядковыйНомер + "]");
            }
            set
            {
                // Same order as for Всегда: mask first, then speed.
                скорректироватьУсловие(Тревога, value, маскаТревога);
                изменитьНастройку("detskip.[" + временнаяЗона.ПорядковыйНомер + "]", value);
            }
        }

        /// <summary>
        /// True when the bit of маска is set in the current mask. Each call reads the setting
        /// afresh, so it reflects any write made just before.
        /// </summary>
        private bool маскаУстановлена(int маска)
        {
            return (Условие_записи & маска) != 0;
        }

        /// <summary>
        /// Old values come from the getters, which give -1 when the bit is clear, so turning a mode
        /// on reaches the second branch. Clearing example: mask 7 with Тревога set to -1 gives 7
        /// &amp; ~4 = 3. Changing one real speed to another leaves the mask as it was.
        /// </summary>
        private void скорректироватьУсловие(int староеЗначение, int новоеЗначение, int маска)
        {
            // Setting -1 clears the bit. Setting a speed sets the bit only when the old value was
            // -1 or int.MaxValue; e.g. mask 3 and Движение from -1 to 5 give 3 | 2 = 3.
            if (
                (староеЗначение != int.MaxValue || староеЗначение != -1) &&
                (новоеЗначение == -1)
                )
                Условие_записи = Условие_записи & ~маска;
            else if (
                (староеЗначение == int.MaxValue || староеЗначение == -1) &&
                (новоеЗначение != -1)
                )
                Условие_записи = Условие_записи | маска;
        }

        /// <summary>
        /// Passes 0 to the base alongside the input. The zone decides which "[N]" keys this object
        /// reads and writes.
        /// </summary>
        public РежимЗаписиВидео(Видеовход видеовход, IВременнаяЗона временнаяЗона)
            : base(видеовход, 0)
        {
            this.видеовход = видеовход;
            this.временнаяЗона = временнаяЗона;
        }
        /// <summary>
        /// Labels the mode with its camera's text.
        /// </summary>
        public override string СтрокаПредставления
        {
            get { return видеовход.ToString(); }
        }
        public override string ToString()
        {
            // Empty text so the nested object shows no value of its own in the grid.
            return "";
        }
        /// <summary>
        /// Matching is by prefix with the closing bracket included. Zone 1 therefore catches
        /// "detskip.[1]" but not "detskip.[10]", and a match returns true to mark the setting as
        /// handled.
        /// </summary>
        public override bool опознатьНастройку(string настройка, string value)
        {
            // Any of the four per-zone keys refreshes the input.
            if (настройка.StartsWith("motionskip.[" + временнаяЗона.ПорядковыйНомер + "]") ||
                настройка.StartsWith("preddetskip.[" + временнаяЗона.ПорядковыйНомер + "]") ||
                настройка.StartsWith("detskip.[" + временнаяЗона.ПорядковыйНомер + "]") ||
                настройка.StartsWith("recorded.[" + временнаяЗона.ПорядковыйНомер + "]")
                )
            {
                // The refresh goes to the input, not to this mode object.
                видеовход.Refresh();
                return true;
            }
            return false;
        }

        public override ОбъектНастройки найтиОбъектНастройки(string настройка, string _значение)
        {
            int значение = 0;
            // An unparsable value leaves 0.
            try { значение = int.Parse(_значение); }
            catch { }
            // Template keys with the literal %i choose the settings-object type.
            if (настройка == "motionskip.[%i]")
                return new РежимЗаписиВидео_Всегда(this, значение);
            // Zone-specific keys such as "motionskip.[2]" do not match here; only the literal
            // template forms do.
            if (настройка == "preddetskip.[%i]")
                return new РежимЗаписиВидео_Движение(this, значение);
            if (настройка == "detskip.[%i]")
                return new РежимЗаписиВидео_Тревога(this, значение);
            // Any other key, including "recorded.[%i]", has no settings object here and gives
            // null.
            return null;
        }
    }
}
