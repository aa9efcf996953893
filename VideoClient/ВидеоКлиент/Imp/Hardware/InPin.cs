/*
 * Represents one input contact of a hardware controller. Its state is read from a TAdam's input
 * bits at the pin's ordinal, its default name is built from that ordinal, and it can create a
 * placeholder that carries its host, address, ordinal and current display name.
 */
using HWControllers;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
    public class InPin : Pin, IInPin
    {
        public const string ИМЯ = "Вход";


        /// <summary>Текущее состояние контакта</summary>
        [System.ComponentModel.Description("Состояние шлейфа")]

        [System.ComponentModel.Category("Общие")]
        [System.ComponentModel.DisplayName("Состояние")]
        [System.ComponentModel.TypeConverter(typeof (СостояниеПинаConvertor))]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public bool Состояние
        {
            // There is no setter, so the stored state cannot be driven through this property.
            get { return состояние; }
        }

        public InPin(Pins pins, int порядковыйНомер) : base(pins, порядковыйНомер)
        {
        }

        public override vi.ТипИсточникаEnum Категория
        {
            get { return vi.ТипИсточникаEnum.InPin; }
        }

        protected override string defaultName
        {
            // The ordinal is zero-based, so ordinal 0 is shown as "Вход 1".
            get { return "Вход " + (ПорядковыйНомер + 1); }
        }

        public override bool определитьСостояние(TAdam adam)
        {
            // Reads the controller's input bit, not its output bit, at this pin's ordinal.
            return adam.GetIn(ПорядковыйНомер);
        }

        public override PinЗаглушка создатьЗаглушку()
        {
            // The placeholder's Имя is copied from this pin's ToString() text.
            return new InPinЗаглушка((Domination.Net.Host)Host, Адрес, порядковыйНомер) {Имя = ToString()};
        }
    }
}
