using System.ComponentModel;
using MyMenu;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// What a camera's archive plays: the filters the camera's menu in the archive offers (all,
    /// motion, alarm, nothing), by the enum's names and descriptions; plug-ins narrow or widen
    /// the list (GetStandardValues).
    /// </summary>
    public class ФильтрКамерыConverter : myEnumConverter
    {
        public ФильтрКамерыConverter()
            : base(typeof(ФильтрКамерыEnum))
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new[]
                {
                    ФильтрКамерыEnum.Всё, ФильтрКамерыEnum.Движение, ФильтрКамерыEnum.Тревога, ФильтрКамерыEnum.Ничего
                });
        }
    }
}
