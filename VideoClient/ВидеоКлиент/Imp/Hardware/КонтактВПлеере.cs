using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// An I/O contact of the server's switch as the archive view shows it. The switch reports all
    /// its contacts in one state byte; this contact reads its own bit (its ordinal number).
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class КонтактВПлеере : ЛюбойКонтактВПлеере, IКонтакт
    {
        private readonly IКонтакт контактВРеале;

        public КонтактВПлеере(IКонтакт контакт) : base(контакт)
        {
            контактВРеале = контакт;
        }

        public IIODevices IODevices { get { return контактВРеале.IODevices; } }

        public bool isActiv { get { return контактВРеале.isActiv; } }

        public override IODevicesВПлеере IODevicesВПлеере
        {
            get { return (IODevicesВПлеере)контактВРеале.IODevices.ОбъектВПлеере; }
        }

        protected override IОбъектСоСложнымФильтром ХозяинСФильтром { get { return IODevicesВПлеере; } }

        /// <summary>
        /// Takes this contact's bit of the switch's state byte.
        /// </summary>
        public void изменитьСостояние(short состояниеГруппы, DateTime time, int stateHash)
        {
            изменитьСостояние(((состояниеГруппы >> ПорядковыйНомер) & 1) != 0, time, stateHash);
        }

        protected override string Сообщение1Default { get { return "Замыкание на \"" + this + "\" на устройстве \"" + IODevices + "\""; } }

        protected override string Сообщение2Default { get { return "Размыкание на \"" + this + "\" на устройстве \"" + IODevices + "\""; } }

        protected override СобытиеВводаВывода new_СобытиеВводаВывода(DateTime time, int hash)
        {
            return new СобытиеВводаВыводаВПлеере_Контакт(hash, Сообщение, ТипСобытияEnum.Информация, Маркер, IODevicesВПлеере.Сервер, time);
        }
    }
}
