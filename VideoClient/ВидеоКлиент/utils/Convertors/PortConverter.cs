using System.ComponentModel;
using System.IO.Ports;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A serial port name ("COM1"); the list offers the ports this computer has.
    /// </summary>
    public class PortConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(SerialPort.GetPortNames());
        }
    }
}
