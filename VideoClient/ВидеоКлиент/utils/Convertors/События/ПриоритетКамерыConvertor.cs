/*
 * An integer converter that offers the fixed choices 1 to 10 in property grids.
 */
using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors.События
{
    public class ПриоритетКамерыConvertor : Int32Converter
    {
        public const int ЧислоПриоритетов = 10;

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var numbers = new int[ЧислоПриоритетов];
            // Slot i gets i + 1, so the list starts at 1, not 0, and ends at ЧислоПриоритетов.
            for(var i = 0; i < ЧислоПриоритетов; i++)
                numbers[i] = 1 + i;
            return new StandardValuesCollection(numbers);
        }
    }
}
