using System;
using HWControllers;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// An alarm loop of a ВЭРС controller as the archive view shows it: the loop state (fire, duty,
    /// line state) played back from the archive; a change of any part of it is a change.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class ШлейфВПлеере : ЛюбойКонтактВПлеере, IШлейф
    {
        private readonly IШлейф шлейф;
        private SVersShlafe состояниеШлейфа = SVersShlafe.Empty;

        public ШлейфВПлеере(IШлейф шлейф) : base(шлейф)
        {
            this.шлейф = шлейф;
        }

        private ГруппаШлейфовВПлеере группа
        {
            get { return (ГруппаШлейфовВПлеере)((ГруппаШлейфов)шлейф.ГруппаШлейфов).ОбъектВПлеере; }
        }

        public IГруппаШлейфов ГруппаШлейфов { get { return группа; } }

        public override IODevicesВПлеере IODevicesВПлеере { get { return группа.ВэрсВПлеере.IODevicesВПлеере; } }

        protected override IОбъектСоСложнымФильтром ХозяинСФильтром { get { return группа.ВэрсВПлеере; } }

        public IIODevices IODevices { get { return шлейф.IODevices; } }

        public int Адрес { get { return шлейф.Адрес; } }

        public ШлейфЗаглушка создатьЗаглушку() { return шлейф.создатьЗаглушку(); }

        SVersShlafe IШлейф.Состояние { get { return состояниеШлейфа; } }

        /// <summary>
        /// The loop is "closed" (Состояние) while it reports fire; the event hash is the loop state.
        /// </summary>
        public void изменитьСостояние(SVersShlafe новоеСостояние, DateTime time)
        {
            bool изменилось = новоеСостояние.CompareTo(состояниеШлейфа) != 0;
            состояниеШлейфа = новоеСостояние;
            состояние = новоеСостояние.isFire;
            int hash = (int)новоеСостояние.state | (новоеСостояние.isFire ? 0x100 : 0) | (новоеСостояние.isDuty ? 0x200 : 0);
            принятьСостояние(изменилось, time, hash);
        }

        public void настроитьФильтры(TProject активныйПроект, string view)
        {
            Фильтр = (ВидеоКлиент.utils.ФильтрПростойEnum)активныйПроект.GetFilter(view, Маркер);
            состояниеНеопределено = true;
        }

        protected override string Сообщение1Default { get { return "Тревога на шлейфе \"" + this + "\""; } }

        protected override string Сообщение2Default { get { return "Норма на шлейфе \"" + this + "\""; } }

        protected override СобытиеВводаВывода new_СобытиеВводаВывода(DateTime time, int hash)
        {
            return new СобытиеВводаВыводаВПлеере_Шлейф(hash, Сообщение, ТипСобытияEnum.Информация, Маркер, IODevicesВПлеере.Сервер, time);
        }
    }
}
