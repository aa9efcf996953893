/*
 * Holds the three quality objects of one video input in one time zone: one for constant recording,
 * one for motion recording and one for alarm recording. The constructor picks their concrete
 * classes by the kind of board. The property grid reaches them through three properties whose
 * setters do nothing. Lookups by setting name go to each object in turn (constant, then motion,
 * then alarm), and the first object that answers decides the result.
 */
using System.ComponentModel;
using ВидеоКлиент.Imp.ОбъектыНастройки;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The work mode's "Качество": compression and resolution for each recording condition in
    /// one time zone, the variants of the camera's board.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class КомпрессияИРазрешение
    {
        protected КачествоПостоянно постоянно;
        protected КачествоДвижение движение;
        protected КачествоТревога тревога;

        public КомпрессияИРазрешение(Видеовход видеовход, IВременнаяЗона временная_зона)
        {
            // PRO25 and HL/D7 boards are tested before IsIP, so an input that is both takes the
            // PRO variants.
            if (видеовход.IsPRO25 || видеовход.IsHLorD7)
            {
                постоянно = new КачествоПостоянноPRO(видеовход, временная_зона);
                движение = new КачествоДвижениеPRO(видеовход, временная_зона);
                тревога = new КачествоТревогаPRO(видеовход, временная_зона);
            }
            else if (видеовход.IsIP)
            {
                постоянно = new КачествоПостоянно2(видеовход, временная_зона);
                движение = new КачествоДвижение2(видеовход, временная_зона);
                тревога = new КачествоТревога2(видеовход, временная_зона);
            }
            else
            {
                постоянно = new КачествоПостоянно(видеовход, временная_зона);
                движение = new КачествоДвижение(видеовход, временная_зона);
                тревога = new КачествоТревога(видеовход, временная_зона);
            }
        }

        [Description("Качество при постоянной записи")]
        [DisplayName("Всегда")]
        [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
        public КачествоПостоянно Всегда
        {
            get { return постоянно; }
            // The assigned value is dropped, so the object is never replaced; changes reach the
            // settings only through the object the getter returns.
            set { }
        }

        [Description("Качество при записи по движению")]
        [DisplayName("Движение")]
        [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
        public КачествоДвижение Движение
        {
            get { return движение; }
            set { }
        }

        [Description("Качество при записи по тревоге")]
        [DisplayName("Тревога")]
        [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
        public КачествоТревога Тревога
        {
            get { return тревога; }
            set { }
        }

        public bool опознатьНастройку(string настройка, string value)
        {
            // Short-circuits: once one object recognises the setting, the later ones are not
            // asked.
            return постоянно.опознатьНастройку(настройка, value)
                || движение.опознатьНастройку(настройка, value)
                || тревога.опознатьНастройку(настройка, value);
        }

        public ОбъектНастройки найтиОбъектНастройки(string настройка, string значение)
        {
            // Returns the first non-null match in the same order, or null when none of the three
            // owns the setting.
            return постоянно.найтиОбъектНастройки(настройка, значение)
                ?? движение.найтиОбъектНастройки(настройка, значение)
                ?? тревога.найтиОбъектНастройки(настройка, значение);
        }

        public override string ToString()
        {
            // An empty string leaves the grid's value cell blank beside the expandable row.
            return "";
        }
    }
}
