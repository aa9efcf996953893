/*
 * Stands in for a ВЭРС controller by host and ordinal number, and can later create a НовыйВэрс
 * that keeps the same number and name.
 */
using Domination.Net;
using HWControllers;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    public class ВэрсЗаглушка : КонтролёрЗаглушка
    {
        public ВэрсЗаглушка()
            : base(null, 0) { }
        public ВэрсЗаглушка(Host host, int порядковыйНомер)
            : base(host, порядковыйНомер) { }
        public override string ToString()
        {
            // With no name set, the fallback has the form "ВЭРС " plus the number, the same form
            // as Вэрс.defaultName.
            return Имя ?? ("ВЭРС " + порядковыйНомер);
        }

        public override ТипИсточникаEnum Категория
        {
            get
            {
                return ТипИсточникаEnum.Вэрс;
            }
        }
        public override НовыйКонтролёр создатьОбъект(IIODevices ioDevices)
        {
            return new НовыйВэрс(ioDevices, порядковыйНомер) { Имя = имя };
        }
    }
}
