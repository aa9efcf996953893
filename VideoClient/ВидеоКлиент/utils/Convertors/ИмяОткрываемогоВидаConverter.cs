using System.ComponentModel;
using vi;
using ВидеоКлиент.Imp.События;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The view an event opens: no name is the virtual view when the event's source is the
    /// virtual view, else no view (as ИмяОткрываемогоВидаEditor lists it).
    /// </summary>
    public class ИмяОткрываемогоВидаConverter : ИмяВидаConverter
    {
        protected override string ИмяПоУмолчанию(ITypeDescriptorContext context)
        {
            var событие = context?.Instance as СобытиеОткрытияВида;
            if (событие != null && событие.АргументыСобытия.МаркерИсточника.Тип == ТипИсточникаEnum.virtualView)
                return ВИРТУАЛЬНЫЙ;
            return НЕТ;
        }
    }
}
