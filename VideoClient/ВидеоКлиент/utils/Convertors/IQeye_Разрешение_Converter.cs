using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Downsampling ("ds") of an IQeye camera: 1..100, 0 (left out of the URL) is the full
    /// picture; the list offers the usual divisors.
    /// </summary>
    public class IQeye_Разрешение_Converter : Garnelio_Компрессия_Converter
    {
        static readonly int[] делители = { 0, 1, 2, 4, 8 };

        protected override int Максимум
        {
            get { return 100; }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(делители);
        }
    }
}
