/*
 * Wraps the camera quality settings for constant, motion and alarm recording in subclasses that
 * change how they appear in a property grid. The "2" and "PRO" variants redeclare Разрешение with
 * new in order to attach a different type converter. The motion and alarm PRO variants also fold
 * resolution into the compression value: -5 marks Не_изменять, and the resolution property itself
 * is hidden. КомпрессияИРазрешение_Всегда hides the three per-mode objects, exposes the
 * constant-mode compression and resolution as top-level properties, and takes its setting-string
 * identity from that same object.
 */
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using System.ComponentModel;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using NLog;
using ВидеоКлиент.utils.Editors;
using System.Drawing.Design;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    public class КачествоПостоянно2 : КачествоПостоянно
    {
        /// <summary>
        /// Because the property is redeclared with new, this converter applies only when the object
        /// is seen as КачествоПостоянно2; a КачествоПостоянно reference reaches the same stored
        /// value without it.
        /// </summary>
        [TypeConverter(typeof(РежимРаботы_РазрешениеConvertor))]
        public new КачествоПостоянноеType Разрешение { get { return base.Разрешение; } set { base.Разрешение = value; } }
        public КачествоПостоянно2(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }
    }
    public class КачествоДвижение2 : КачествоДвижение
    {
        [TypeConverter(typeof(РежимРаботы_РазрешениеConvertor))]
        public new КачествоДвижениеType Разрешение { get { return base.Разрешение; } set { base.Разрешение = value; } }
        public КачествоДвижение2(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }
    }
    public class КачествоТревога2 : КачествоТревога
    {
        [TypeConverter(typeof(РежимРаботы_РазрешениеConvertor))]
        public new КачествоТревогаType Разрешение { get { return base.Разрешение; } set { base.Разрешение = value; } }
        public КачествоТревога2(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }
    }
    public class КачествоПостоянноPRO : КачествоПостоянно
    {
        /// <summary>
        /// Uses the PRO resolution converter rather than the one attached in the "2" classes.
        /// </summary>
        [TypeConverter(typeof(РежимРаботы_РазрешениеPROConvertor))]
        public new КачествоПостоянноеType Разрешение { get { return base.Разрешение; } set { base.Разрешение = value; } }
        public КачествоПостоянноPRO(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }
    }
    public class КачествоДвижениеPRO : КачествоДвижение, ЗависимыеКомпрессияИРазрешение
    {
        /// <summary>
        /// Combined value for the editor: -5 stands for resolution Не_изменять, and any other
        /// number is a real compression.
        /// </summary>
        [Editor(typeof(КомпрессияPROEditor), typeof(UITypeEditor))]
        public int Компрессия
        {
            get
            {
                if (Разрешение == КачествоДвижениеType.Не_изменять)
                    return -5;
                // Reads the stored setting keyed by QUALITY and the time zone's ordinal, e.g.
                // QUALITY.[2] for ordinal 2, returning 0 when it is absent.
                return видеовход.получитьНастройкуInt(QUALITY + ".[" + время.ПорядковыйНомер + "]", 0);
            }
            set
            {
                // Choosing -5 changes only the resolution; the stored compression is left as it
                // was.
                if (value == -5)
                {
                    Разрешение = КачествоДвижениеType.Не_изменять;
                    return;
                }
                // Choosing a real compression while resolution is Не_изменять first moves
                // resolution to Низкое, so the getter stops returning -5; setting 30 from the -5
                // state gives Низкое with compression 30.
                if (Разрешение == КачествоДвижениеType.Не_изменять)
                    Разрешение = КачествоДвижениеType.Низкое;
                base.Компрессия = value;
            }
        }
        /// <summary>
        /// Hidden and read-only in the grid because Компрессия already carries the Не_изменять
        /// choice.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new КачествоДвижениеType Разрешение { get { return base.Разрешение; } set { base.Разрешение = value; } }
        public КачествоДвижениеPRO(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }
    }
    public class КачествоТревогаPRO : КачествоТревога, ЗависимыеКомпрессияИРазрешение
    {
        /// <summary>
        /// Same combined compression and resolution scheme as the motion PRO class, applied to
        /// alarm mode.
        /// </summary>
        [Editor(typeof(КомпрессияPROEditor), typeof(UITypeEditor))]
        public int Компрессия
        {
            get
            {
                if (Разрешение == КачествоТревогаType.Не_изменять)
                    return -5;
                return видеовход.получитьНастройкуInt(QUALITY + ".[" + время.ПорядковыйНомер + "]", 0);
            }
            set
            {
                if (value == -5)
                {
                    Разрешение = КачествоТревогаType.Не_изменять;
                    return;
                }
                // Leaves the Не_изменять state by switching to Низкое before storing the
                // compression, as in the motion variant.
                if (Разрешение == КачествоТревогаType.Не_изменять)
                    Разрешение = КачествоТревогаType.Низкое;
                base.Компрессия = value;
            }
        }
        [Browsable(false)]
        [ReadOnly(true)]
        public new КачествоТревогаType Разрешение { get { return base.Разрешение; } set { base.Разрешение = value; } }
        public КачествоТревогаPRO(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }
    }

    /// <summary>
    /// Flat view of a single constant-mode setting: the grid shows only the compression and
    /// resolution taken from постоянно.
    /// </summary>
    public class КомпрессияИРазрешение_Всегда : КомпрессияИРазрешение, IОбъектСоСтрокойНастройки
    {
        /// <summary>
        /// The per-mode objects are hidden so that the grid does not show them next to the
        /// flattened properties.
        /// </summary>
        [Browsable(false)]
        public new КачествоПостоянно Всегда { get { return base.Всегда; } set { base.Всегда = value; } }
        [Browsable(false)]
        public new КачествоДвижение Движение { get { return base.Движение; } set { base.Движение = value; } }
        [Browsable(false)]
        public new КачествоТревога Тревога { get { return base.Тревога; } set { base.Тревога = value; } }
        [DisplayName("Компрессия")]
        [Description("Величина компрессии в обычном режиме")]
        [Editor(typeof(КомпрессияEditor), typeof(UITypeEditor))]
        [ОбъектНастройки(typeof(Компрессия_ОбъектНастройки))]
        [TypeConverter(typeof(КомпрессияConverter))]
        public int Компрессия { get { return постоянно.Компрессия; } set { постоянно.Компрессия = value; } }
        [DisplayName("Разрешение")]
        [Description("Разрешение в обычном режиме")]
        [ОбъектНастройки(typeof(РазрешениеПостоянно_ОбъектНастройки))]
        [TypeConverter(typeof(РежимРаботы_РазрешениеPROConvertor))]
        public КачествоПостоянноеType Разрешение { get { return постоянно.Разрешение; } set { постоянно.Разрешение = value; } }

        public КомпрессияИРазрешение_Всегда(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона) { }

        /// <summary>
        /// Setting string, display string and parent all come from постоянно, so this wrapper is
        /// identified by the constant-mode object.
        /// </summary>
        string IОбъектСоСтрокойНастройки.ПолнаяСтрокаНастройки
        {
            get { return ((IОбъектСоСтрокойНастройки)постоянно).ПолнаяСтрокаНастройки; }
        }

        string IОбъектСоСтрокойНастройки.СтрокаПредставления { get { return ((IОбъектСоСтрокойНастройки)постоянно).СтрокаПредставления; } }
        IОбъектСоСтрокойНастройки IОбъектСоСтрокойНастройки.Parent { get { return ((IОбъектСоСтрокойНастройки)постоянно).Parent; } }
    }
}
