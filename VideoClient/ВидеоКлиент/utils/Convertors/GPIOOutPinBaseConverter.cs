using System;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// An output of an IP camera: its state can be set only where the output can be switched.
    /// </summary>
    public class GPIOOutPinBaseConverter : СложныйОбъектConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var свойства = base.GetProperties(context, value, attributes);
            var pin = value as GPIOOutPinBase;
            if (pin != null && !pin.CanSwitch)
                foreach (PropertyDescriptor pd in свойства)
                {
                    var my = pd as MyPropertyDescriptor;
                    if (my != null && pd.Name == "State")
                        my.ReadOnly = true;
                }
            return свойства;
        }
    }
}
