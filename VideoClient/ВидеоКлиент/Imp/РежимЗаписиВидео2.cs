/*
 * Maps the three frame-skip settings of a video input's recording mode onto per-time-zone keys in
 * the input's settings store. "Всегда" uses "motionskip", "Движение" uses "preddetskip" and
 * "Тревога" uses "detskip". Each key is the prefix followed by the zone's ordinal in brackets, so
 * for zone 2 "Тревога" uses "detskip.[2]". Each property's getter and setter build the same key.
 * The Editor and TypeConverter attributes make a property grid edit these values through
 * СкоростьЗаписиEditor2 and СкоростьЗаписиConverter2.
 */
using System;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс для работы с настройками записи для видеовходов в сервостате.
    /// </summary>
    public class РежимЗаписиВидео2 : РежимЗаписиВидео
    {
        #region публичные свойства
        /// <summary>
        /// Пропускать кадры.
        /// </summary>
        [System.ComponentModel.Editor(typeof(СкоростьЗаписиEditor2), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(СкоростьЗаписиConverter2))]
        [ОбъектНастройки(typeof(РежимЗаписиВидео_Всегда))]
        [System.ComponentModel.DisplayName("Всегда")]

        public override Int32 Всегда
        {
            get
            {
                // Reads "motionskip.[N]" for the current zone, passing -1 as the default value.
                return получитьНастройкуInt(string.Format("motionskip.[{0}]",
                                                   временнаяЗона.ПорядковыйНомер),
                                                   - 1);

            }
            // Writes to the same key the getter reads. If one key string is changed without the
            // other, the grid will show a value other than the one stored.
            set
            {
                    изменитьНастройку(string.Format("motionskip.[{0}]",
                                                    временнаяЗона.ПорядковыйНомер),
                                                    value);
            }
        }

        /// <summary>
        /// Пропускать кадры.
        /// </summary>
        [System.ComponentModel.Editor(typeof(СкоростьЗаписиEditor2), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(СкоростьЗаписиConverter2))]
        [ОбъектНастройки(typeof(РежимЗаписиВидео_Движение))]
        [System.ComponentModel.DisplayName("Движение")]
        public override Int32 Движение
        {
            get
            {
                    // The "Движение" value is stored under the "preddetskip" prefix, not a
                    // motion-named key. The default is again -1.
                    return получитьНастройкуInt(string.Format("preddetskip.[{0}]",
                                                   временнаяЗона.ПорядковыйНомер),
                                                   -1); 
            }
            set
            {
                    // Must stay in step with the getter's "preddetskip.[N]" key.
                    изменитьНастройку(string.Format("preddetskip.[{0}]",
                                                    временнаяЗона.ПорядковыйНомер),
                                                    value);
            }
        }

        /// <summary>
        /// Пропускать кадры.
        /// </summary>
        [System.ComponentModel.Editor(typeof(СкоростьЗаписиEditor2), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(СкоростьЗаписиConverter2))]
        [ОбъектНастройки(typeof(РежимЗаписиВидео_Тревога))]
        [System.ComponentModel.DisplayName("Тревога")]
        public override Int32 Тревога
        {
            get
            {
                    // Reads "detskip.[N]", with -1 as the default value.
                    return получитьНастройкуInt(string.Format("detskip.[{0}]",
                                                   временнаяЗона.ПорядковыйНомер),
                                                   -1);
            }
            set
            {
                    // Writes the alarm frame skip under the same "detskip.[N]" key the getter
                    // reads.
                    изменитьНастройку(string.Format("detskip.[{0}]",
                                                    временнаяЗона.ПорядковыйНомер),
                                                    value);
            }
        }
        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="видеовход">Видеовход.</param>
        /// <param name="временнаяЗона">Временная зона записи видеовхода.</param>
        public РежимЗаписиВидео2(Видеовход видеовход, IВременнаяЗона временнаяЗона)
            : base(видеовход, временнаяЗона)
        { }
    }
}
