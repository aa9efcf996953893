/*
 * Represents one output contact of a hardware controller, whose state is read from a TAdam's
 * output bits. The user can switch it through the Состояние setter or through a context-menu
 * command. Both paths send command 23 to the controller's server with the address, 1 or 0, and the
 * ordinal. Neither path assigns the stored state field itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
    public class OutPin : Pin, IOutPin
    {
        public OutPin(Pins pins, int порядковыйНомер) : base(pins, порядковыйНомер)
        {
        }

        public const string ИМЯ = "Выход";

        /// <summary>Текущее состояние контакта</summary>
        [System.ComponentModel.Description("Состояние шлейфа")]

        [System.ComponentModel.Category("Общие")]
        [System.ComponentModel.DisplayName("Состояние")]
        [System.ComponentModel.TypeConverter(typeof (СостояниеПинаConvertor))]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Управление, Зависимость = ВидыПрав.Подключение | ВидыПрав.Управление)]
        public bool Состояние
        {
            get { return состояние; }
            set
            {
                // Setting the value it already holds sends nothing to the server.
                if (состояние == value)
                    return;
                if (value)
                    комманда_Замкнуть(this, EventArgs.Empty);
                else
                    комманда_Разомкнуть(this, EventArgs.Empty);
            }
        }

        public override vi.ТипИсточникаEnum Категория
        {
            get { return vi.ТипИсточникаEnum.OutPin; }
        }


        public override IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var icmdlist = new List<КоммандаКонтекстногоМеню>();
            // A toggle is offered only when МожемУправлять is true, and it is always the action
            // opposite to the current state.
            if (МожемУправлять)
            {
                if (состояние)
                    icmdlist.Add(new КоммандаКонтекстногоМеню("Разомкнуть", комманда_Разомкнуть));
                else
                    icmdlist.Add(new КоммандаКонтекстногоМеню("Замкнуть", комманда_Замкнуть));
            }
            // The base class's commands come first, followed by the toggle, if any.
            return base.ПолучитьКомандыДляКонтекстногоМеню().Concat(icmdlist);
        }

        void комманда_Замкнуть(object sender, EventArgs e)
        {
            // The payload is the address, 1 and the ordinal, separated by spaces. For example,
            // address 5 and ordinal 2 give "5 1 2".
            pins.Адам.Сервер.послатьКомманду(23, pins.Адам.Адрес + " " + 1 + " " + ПорядковыйНомер);
        }

        void комманда_Разомкнуть(object sender, EventArgs e)
        {
            // Same as closing, but with 0 as the middle field, so address 5 and ordinal 2 give "5
            // 0 2".
            pins.Адам.Сервер.послатьКомманду(23, pins.Адам.Адрес + " " + 0 + " " + ПорядковыйНомер);
        }

        public override bool определитьСостояние(HWControllers.TAdam adam)
        {
            return adam.GetOut(ПорядковыйНомер);
        }

        protected override string defaultName
        {
            // The ordinal is zero-based, so ordinal 0 is shown as "Выход 1".
            get { return "Выход " + (ПорядковыйНомер + 1); }
        }

        public override PinЗаглушка создатьЗаглушку()
        {
            return new OutPinЗаглушка((Domination.Net.Host)Host, Адрес, порядковыйНомер) {Имя = ToString()};
        }
    }
}
