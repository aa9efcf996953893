/*
 * Presents one Сервер as a single object for a property grid. Server-level properties pass
 * straight through to the server. Camera and sound properties stand for all inputs at once. A
 * getter asks every video or audio input for its value through a small accessor method. It returns
 * the shared value, or null when the inputs disagree. A setter pushes one value into every input.
 * Camera accessors touch only the first operating mode, РежимыРаботы[0]. The attached converter
 * decides which of these properties are shown, and with which labels.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MyMenu;
using ВидеоКлиент.utils.Convertors;
using commonUtils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using System.Drawing.Design;
using ВидеоКлиент.utils.Editors;
using ListViewEx;
using vi;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// The grid takes this type's properties from ОписательСервераДляОТКConverter.GetProperties,
    /// not from plain reflection.
    /// </summary>
    [TypeConverter(typeof(ОписательСервераДляОТКConverter))]
    public class ОписательСервераДляОТК
    {
        /// <summary>
        /// The numeric prefixes keep the three categories in this order when the grid sorts
        /// category names alphabetically.
        /// </summary>
        public const string Сервер_Category = "1_Сервер";
        public const string Камеры_Category = "2_Камеры";
        public const string Звуки_Category = "3_Звуки";

        /// <summary>
        /// Every property dereferences this field, and the constructor does not check it for null.
        /// </summary>
        Сервер сервер;

        public Сервер Сервер
        {
            get { return сервер; }
        }

        public ОписательСервераДляОТК(Сервер сервер)
        {
            this.сервер = сервер;
        }

        /// <summary>
        /// Порядок numbers follow a scheme: 0–9 are pass-throughs to the server, 10 is the zone
        /// count, 20–32 are camera settings and 40 is sounds.
        /// </summary>
        [Порядок(0)]
        public DateTime Дата { get { return сервер.Дата; } }
        [Порядок(1)]
        public TimeSpan Время { get { return сервер.Время; } }
        [Порядок(2)]
        public ВерсияСервера Версия { get { return сервер.Версия; } }
        [Порядок(3)]
        public int PTZBaudrate { get { return сервер.PTZBaudrate; } set { сервер.PTZBaudrate = value; } }
        [Порядок(4)]
        public System.Net.IPAddress IP_reg { get { return сервер.IP_reg; } set { сервер.IP_reg = value; } }
        [Порядок(5)]
        public System.Net.IPAddress Маска { get { return сервер.Маска; } set { сервер.Маска = value; } }
        [Порядок(6)]
        public int Порт_reg { get { return сервер.Порт_reg; } set { сервер.Порт_reg = value; } }
        [Порядок(7)]
        public System.Net.IPAddress Шлюз { get { return сервер.Шлюз; } set { сервер.Шлюз = value; } }
        [Порядок(8)]
        public ВидеоКлиент.utils.ОтладочныйМониторType Отладочный_монитор { get { return сервер.Отладочный_монитор; } set { сервер.Отладочный_монитор = value; } }
        [Порядок(9)]
        public ВидеоКлиент.utils.ОтладочныйМониторType Архивный_монитор { get { return сервер.Архивный_монитор; } set { сервер.Архивный_монитор = value; } }

        /// <summary>
        /// Read-only and recomputed on every read from the server's Временные_зоны.
        /// </summary>
        [DisplayName("Число временных зон")]
        [Category(Сервер_Category)]
        [Порядок(10)]
        public int ЧислоВременныхЗон { get { return ЛокальнаяВременнаяЗона.ВычислитьЧислоАктивныхЗон(сервер.Временные_зоны); } }

        /// <summary>
        /// Typed as object so that null can mean "cameras differ". The converter and editor must
        /// cope with that value.
        /// </summary>
        [DisplayName("Компрессия.Всегда")]
        [Category(Камеры_Category)]
        [Порядок(20)]
        [TypeConverter(typeof(КомпрессияConverter))]
        [Editor(typeof(КомпрессияEditor), typeof(UITypeEditor))]
        public object КомпрессияВсегда
        {
            get { return получитьОбщееЗначение(получитьКомпрессияВсегда); }
            set { установитьОбщееЗначение(установитьКомпрессияВсегда, value); }
        }

        /// <summary>
        /// Reads only the first operating mode, so it throws if a camera has an empty РежимыРаботы.
        /// </summary>
        object получитьКомпрессияВсегда(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Качество.Всегда.Компрессия;
        }

        void установитьКомпрессияВсегда(Видеовход камера, object value)
        {
            // A null value, as produced by a mixed reading, leaves the camera unchanged. Any other
            // value must unbox to int or the cast throws.
            if (value != null)
                камера.РежимыРаботы[0].Качество.Всегда.Компрессия = (int)value;
        }

        [DisplayName("Компрессия.Движение")]
        [Category(Камеры_Category)]
        [Порядок(21)]
        [TypeConverter(typeof(КомпрессияConverter))]
        [Editor(typeof(КомпрессияPROEditor), typeof(UITypeEditor))]
        public object КомпрессияДвижение
        {
            get { return получитьОбщееЗначение(получитьКомпрессияДвижение); }
            set { установитьОбщееЗначение(установитьКомпрессияДвижение, value); }
        }

        object получитьКомпрессияДвижение(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Качество.Движение.Компрессия;
        }

        void установитьКомпрессияДвижение(Видеовход камера, object value)
        {
            if (value != null)
                камера.РежимыРаботы[0].Качество.Движение.Компрессия = (int)value;
        }

        [DisplayName("Компрессия.Тревога")]
        [Category(Камеры_Category)]
        [Порядок(22)]
        [TypeConverter(typeof(КомпрессияConverter))]
        [Editor(typeof(КомпрессияPROEditor), typeof(UITypeEditor))]
        public object КомпрессияТревога
        {
            get { return получитьОбщееЗначение(получитьКомпрессияТревога); }
            set { установитьОбщееЗначение(установитьКомпрессияТревога, value); }
        }

        object получитьКомпрессияТревога(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Качество.Тревога.Компрессия;
        }

        void установитьКомпрессияТревога(Видеовход камера, object value)
        {
            if (value != null)
                камера.РежимыРаботы[0].Качество.Тревога.Компрессия = (int)value;
        }

        [DisplayName("Разрешение.Всегда")]
        [Category(Камеры_Category)]
        [Порядок(23)]
        [TypeConverter(typeof(MyMenu.myEnumConverter))]
        public ВидеоКлиент.utils.КачествоПостоянноеType РазрешениеВсегда
        {
            // A mixed or empty reading is shown as enum value 0, so it cannot be told apart from a
            // real value 0.
            get 
            {
                object значениеОписателя = получитьОбщееЗначение(получитьРазрешениеВсегда);
                if (значениеОписателя == null) return (ВидеоКлиент.utils.КачествоПостоянноеType)0;
                else return (ВидеоКлиент.utils.КачествоПостоянноеType)значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьРазрешениеВсегда, value); }
        }

        object получитьРазрешениеВсегда(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Качество.Всегда.Разрешение;
        }

        void установитьРазрешениеВсегда(Видеовход камера, object value)
        {
            // The boxed enum is first unboxed to int and then converted back to the enum type.
            if (value != null)
                камера.РежимыРаботы[0].Качество.Всегда.Разрешение = (ВидеоКлиент.utils.КачествоПостоянноеType)(int)value;
        }

        [DisplayName("Разрешение.Движение")]
        [Category(Камеры_Category)]
        [Порядок(24)]
        [TypeConverter(typeof(MyMenu.myEnumConverter))]
        public ВидеоКлиент.utils.КачествоДвижениеType РазрешениеДвижение
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьРазрешениеДвижение);
                if (значениеОписателя == null) return (ВидеоКлиент.utils.КачествоДвижениеType)0;
                else return (ВидеоКлиент.utils.КачествоДвижениеType)значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьРазрешениеДвижение, value); }
        }

        /// <summary>
        /// The converter uses this name to hide the property for PRO/HL servers.
        /// РазрешениеТревога_PropertyName serves the same purpose.
        /// </summary>
        public const string РазрешениеДвижение_PropertyName = "РазрешениеДвижение";

        object получитьРазрешениеДвижение(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Качество.Движение.Разрешение;
        }

        void установитьРазрешениеДвижение(Видеовход камера, object value)
        {
            if (value != null)
                камера.РежимыРаботы[0].Качество.Движение.Разрешение = (ВидеоКлиент.utils.КачествоДвижениеType)value;
        }

        [DisplayName("Разрешение.Тревога")]
        [Category(Камеры_Category)]
        [Порядок(25)]
        [TypeConverter(typeof(MyMenu.myEnumConverter))]
        public ВидеоКлиент.utils.КачествоТревогаType РазрешениеТревога
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьРазрешениеТревога);
                if (значениеОписателя == null) return (ВидеоКлиент.utils.КачествоТревогаType)0;
                else return (ВидеоКлиент.utils.КачествоТревогаType)значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьРазрешениеТревога, value); }
        }
        public const string РазрешениеТревога_PropertyName = "РазрешениеТревога";

        object получитьРазрешениеТревога(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Качество.Тревога.Разрешение;
        }

        void установитьРазрешениеТревога(Видеовход камера, object value)
        {
            if (value != null) 
                камера.РежимыРаботы[0].Качество.Тревога.Разрешение = (ВидеоКлиент.utils.КачествоТревогаType)value;
        }

        [DisplayName("Скорость записи.Всегда")]
        [Category(Камеры_Category)]
        [Порядок(26)]
        [Editor(typeof(СкоростьЗаписиEditor2), typeof(UITypeEditor))]
        [TypeConverter(typeof(СкоростьЗаписиConverter2))]
        public object СкоростьЗаписиВсегда
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьСкоростьЗаписиВсегда);
                // A mixed reading is shown as empty text instead of null. The same pattern is used
                // by the recording, buffer, hold and frame properties below.
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set { установитьОбщееЗначение(установитьСкоростьЗаписиВсегда, value); }
        }

        object получитьСкоростьЗаписиВсегда(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Режим_записи.Всегда;
        }

        void установитьСкоростьЗаписиВсегда(Видеовход камера, object value)
        {
            if (value != null) 
                камера.РежимыРаботы[0].Режим_записи.Всегда = (int)value;
        }

        [DisplayName("Скорость записи.Движение")]
        [Category(Камеры_Category)]
        [Порядок(27)]
        [Editor(typeof(СкоростьЗаписиEditor2), typeof(UITypeEditor))]
        [TypeConverter(typeof(СкоростьЗаписиConverter2))]
        public object СкоростьЗаписиДвижение
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьСкоростьЗаписиДвижение);
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьСкоростьЗаписиДвижение, value); }
        }

        object получитьСкоростьЗаписиДвижение(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Режим_записи.Движение;
        }

        void установитьСкоростьЗаписиДвижение(Видеовход камера, object value)
        {
            if (value != null) 
                камера.РежимыРаботы[0].Режим_записи.Движение = (int)value;
        }

        [DisplayName("Скорость записи.Тревога")]
        [Category(Камеры_Category)]
        [Порядок(28)]
        [Editor(typeof(СкоростьЗаписиEditor2), typeof(UITypeEditor))]
        [TypeConverter(typeof(СкоростьЗаписиConverter2))]
        public object СкоростьЗаписиТревога
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьСкоростьЗаписиТревога);
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьСкоростьЗаписиТревога, value); }
        }

        object получитьСкоростьЗаписиТревога(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Режим_записи.Тревога;
        }

        void установитьСкоростьЗаписиТревога(Видеовход камера, object value)
        {
            if (value != null) 
                камера.РежимыРаботы[0].Режим_записи.Тревога = (int)value;
        }

        [DisplayName("Буфер предзаписи")]
        [Category(Камеры_Category)]
        [Порядок(29)]
        [Editor(typeof(БуферПредзаписиДляОписателяСервераДляОТКEditor), typeof(UITypeEditor))]
        public object БуферПредзаписи
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьБуферПредзаписи);
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьБуферПредзаписи, value); }
        }

        object получитьБуферПредзаписи(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Буфер_предзаписи;
        }

        void установитьБуферПредзаписи(Видеовход камера, object value)
        {
            if (value != null) 
                камера.РежимыРаботы[0].Буфер_предзаписи = (int)value;
        }

        [DisplayName("Удержание_в_режиме_тревоги")]
        [Category(Камеры_Category)]
        [Порядок(30)]
        [Editor(typeof(УдержаниеВРежимеТревогиEditor), typeof(UITypeEditor))]
        public object Удержание_в_режиме_тревоги
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьУдержание_в_режиме_тревоги);
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьУдержание_в_режиме_тревоги, value); }
        }

        object получитьУдержание_в_режиме_тревоги(Видеовход камера)
        {
            return камера.РежимыРаботы[0].Удержание_в_режиме_тревоги;
        }

        void установитьУдержание_в_режиме_тревоги(Видеовход камера, object value)
        {
            if (value != null) 
                камера.РежимыРаботы[0].Удержание_в_режиме_тревоги = (int)value;
        }

        [DisplayName("Опорные кадры")]
        [Category(Камеры_Category)]
        [Порядок(31)]
        [TypeConverter(typeof(IFrameIntervalConverter))]
        public object ОпорныеКадры
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьОпорныеКадры);
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set { установитьОбщееЗначение(установитьОпорныеКадры, value); }
        }
        /// <summary>
        /// The converter uses this name to hide the property on servers that are not PRO/HL.
        /// ЧислоВкадров_PropertyName serves the same purpose.
        /// </summary>
        public const string ОпорныеКадры_PropertyName = "ОпорныеКадры";

        /// <summary>
        /// A mode that is not PRO25 reports -1. Cameras that are all non-PRO25 therefore read as
        /// -1, while a mix with PRO25 cameras reads as null, shown as empty text.
        /// </summary>
        object получитьОпорныеКадры(Видеовход камера)
        {
            if (!(камера.РежимыРаботы[0] is РежимРаботыВоВременнойЗонеPRO25))
                return -1;
            return (камера.РежимыРаботы[0] as РежимРаботыВоВременнойЗонеPRO25).IFrameInterval;
        }

        void установитьОпорныеКадры(Видеовход камера, object value)
        {
            // Cameras whose first mode is not PRO25 are skipped silently, so writing here changes
            // only the PRO25 cameras.
            var режимРаботы = камера.РежимыРаботы[0] as РежимРаботыВоВременнойЗонеPRO25;
            if (value != null && режимРаботы != null)
                режимРаботы.IFrameInterval = (int)value;
        }

        [DisplayName("Число В кадров")]
        [Category(Камеры_Category)]
        [Порядок(32)]
        [TypeConverter(typeof(BFramesConverter))]
        public object ЧислоВкадров
        {
            get
            {
                object значениеОписателя = получитьОбщееЗначение(получитьЧислоВкадров);
                if (значениеОписателя == null) return string.Empty;
                else return значениеОписателя;
            }
            set  { установитьОбщееЗначение(установитьЧислоВкадров, value); }
        }
        public const string ЧислоВкадров_PropertyName = "ЧислоВкадров";

        object получитьЧислоВкадров(Видеовход камера)
        {
            if (!(камера.РежимыРаботы[0] is РежимРаботыВоВременнойЗонеPRO25))
                return -1;
            return (камера.РежимыРаботы[0] as РежимРаботыВоВременнойЗонеPRO25).BFrames;
        }

        void установитьЧислоВкадров(Видеовход камера, object value)
        {
            var режимРаботы = камера.РежимыРаботы[0] as РежимРаботыВоВременнойЗонеPRO25;
            if (value != null && режимРаботы != null) 
                режимРаботы.BFrames = (int)value;
        }

        [DisplayName("Состояние звуков")]
        [Category(Звуки_Category)]
        [Порядок(40)]
        [TypeConverter(typeof(MyMenu.myEnumConverter))]
        public ВклВыклType СостояниеЗвуков
        {
            get
            {
                object resOtvet = получитьОбщееЗначение(получитьСостояниеЗвука);
                // Differing or absent audio inputs read as UNKNOW.
                if (resOtvet == null) return ВклВыклType.UNKNOW;
                else return (ВклВыклType)resOtvet;
            }
            set { установитьОбщееЗначение(установитьСостояниеЗвука, (object)value); }
        }

        /// <summary>
        /// The camera and sound delegate types differ. This lets the compiler pick the matching
        /// получитьОбщееЗначение or установитьОбщееЗначение overload from the accessor method group
        /// passed in.
        /// </summary>
        delegate object получитьСвойствоКамерыHandler(Видеовход камера);
        delegate object получитьСвойствоЗвукаHandler(Аудиовход звук);

        delegate void установитьСвойствоКамерыHandler(Видеовход камера, object value);
        delegate void установитьСвойствоЗвукаHandler(Аудиовход звук, object value);

        object получитьСостояниеЗвука(Аудиовход звук)
        {
            return звук.Состояние;
        }

        void установитьСостояниеЗвука(Аудиовход звук, object value)
        {
            // The property setter always passes a boxed ВклВыклType, which this cast relies on.
            // Unlike the camera setters, it has no null guard.
            звук.Состояние = (ВклВыклType)value;
        }

        /// <summary>
        /// Compares each camera's value with the first non-null one using Equals on the boxed
        /// values. For values 3, 3, 3 it returns 3. For values 3, 5 it returns null at the second
        /// camera. With no cameras it returns null. A camera that yields null is skipped as a
        /// candidate, so it never causes a mismatch.
        /// </summary>
        object получитьОбщееЗначение(получитьСвойствоКамерыHandler получитьСвойствоКамеры)
        {
            object resOtvet = null;
            // The collection's SyncRoot is read-locked for the whole loop. The using block
            // releases it on the early return as well.
            using (ReadLock readLock = ReadLock.Lock(сервер.Видеоустройства.SyncRoot))
            {
                foreach (Видеовход camera in сервер.Видеоустройства)
                {
                    object tmp = получитьСвойствоКамеры(camera);
                    if (resOtvet == null) resOtvet = tmp;
                    else
                    {
                        if (!resOtvet.Equals(tmp))
                        {
                            return null;
                        }
                    }
                }
            }
            return resOtvet;
        }

        /// <summary>
        /// Applies the value to every camera while holding the same read lock on the collection as
        /// the getter. Each accessor decides whether a null or unsuitable value is ignored.
        /// </summary>
        void установитьОбщееЗначение(установитьСвойствоКамерыHandler установитьСвойствоКамеры, object value)
        {
            using (ReadLock readLock = ReadLock.Lock(сервер.Видеоустройства.SyncRoot))
            {
                foreach (Видеовход camera in сервер.Видеоустройства)
                {
                    установитьСвойствоКамеры(camera, value);
                }
            }
        }

        /// <summary>
        /// Same aggregation as the camera overload, run over the audio inputs under the audio
        /// collection's lock.
        /// </summary>
        object получитьОбщееЗначение(получитьСвойствоЗвукаHandler получитьСвойствоЗвука)
        {
            object resOtvet = null;
            using (ReadLock readLock = ReadLock.Lock(сервер.Аудиоустройства.SyncRoot))
            {
                foreach (Аудиовход sound in сервер.Аудиоустройства)
                {
                    object tmp = получитьСвойствоЗвука(sound);
                    if (resOtvet == null) resOtvet = tmp;
                    else
                    {
                        if (!resOtvet.Equals(tmp))
                        {
                            return null;
                        }
                    }
                }
            }
            return resOtvet;
        }

        void установитьОбщееЗначение(установитьСвойствоЗвукаHandler установитьСвойствоЗвука, object value)
        {
            using (ReadLock readLock = ReadLock.Lock(сервер.Аудиоустройства.SyncRoot))
            {
                foreach (Аудиовход sound in сервер.Аудиоустройства)
                {
                    установитьСвойствоЗвука(sound, value);
                }
            }
        }

    }
}
