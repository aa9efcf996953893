/*
 * Stands in for an ADAM controller by host and ordinal number, and can later create a НовыйАдам
 * that keeps the same number and name.
 */
using HWControllers;
using Domination.Net;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    public class АдамЗаглушка : КонтролёрЗаглушка
    {
        public АдамЗаглушка()
            : base(null, 0) { }
        public АдамЗаглушка(Host host, int порядковыйНомер)
            : base(host, порядковыйНомер) { }
        public override string ToString()
        {
            // With no name set, the fallback has the form "ADAM " plus the number, the same form
            // as Адам.defaultName.
            return Имя ?? ("ADAM " + порядковыйНомер);
        }

        public override ТипИсточникаEnum Категория
        {
            get
            {
                return ТипИсточникаEnum.Адам;
            }
        }
        public override НовыйКонтролёр создатьОбъект(IIODevices ioDevices)
        {
            return new НовыйАдам(ioDevices, порядковыйНомер) { Имя = имя };
        }
    }
}
