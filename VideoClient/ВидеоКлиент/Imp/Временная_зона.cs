/*
 * Exposes one numbered time zone of a server as editable properties. Each setting key is built
 * from the zone's index prefix, and the start time is stored as whole seconds. Текущая checks
 * whether the server's current-zone setting equals this zone's index.
 */
using System;
using System.ComponentModel;
using Domination.VideoOutput;


namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Временная_зона : ПередатчикКомманды, IВременнаяЗона
    {
        public const string БАЗОВАЯ_СТРОКА_НАСТРОЙКИ = "timezone";
        public const string CURRENTTZ = "currenttz";

        protected override string строкаНастройки
        {
            // For index 2 the prefix is "timezone.[2].".
            get { return "timezone.[" + порядковыйНомер + "]."; }
        }

        public bool Текущая
        {
            // Reads CURRENTTZ through передатчик directly rather than through this zone's own
            // setting helper.
            get { return передатчик.получитьНастройкуInt(CURRENTTZ) == порядковыйНомер; }
        }

        public Временная_зона(Сервер сервер, int порядковыйНомер)
            : base(сервер, порядковыйНомер)
        {
        }

        [Description("Начало временной зоны")]
        [Category("Основные")]
        public TimeSpan Начало
        {
            get { return TimeSpan.FromSeconds(получитьНастройкуInt("start")); }
            // The cast drops fractional seconds, so 90.7 s is stored as 90.
            set { изменитьНастройку("start", (int)value.TotalSeconds); }
        }


        [Description("Состояние")]
        [Category("Основные")]
        public bool Включена
        {
            get { return получитьНастройкуBool("state"); }
            set { изменитьНастройку("state", value); }
        }

        public override string ToString()
        {
            return Начало + " [" + Включена + "]"; 
        }
    }
}
