using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A view name where no name means the virtual view ("[виртуальный]", as
    /// ИмяВидаСВиртуальнымEditor lists it).
    /// </summary>
    public class ИмяВидаСВиртуальнымConverter : ИмяВидаConverter
    {
        protected override string ИмяПоУмолчанию(ITypeDescriptorContext context)
        {
            return ВИРТУАЛЬНЫЙ;
        }
    }
}
