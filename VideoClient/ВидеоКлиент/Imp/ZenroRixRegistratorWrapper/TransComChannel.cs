/*
 * Serial channel settings: the port type plus baud rate, data bits, stop bits and parity, each
 * held as a 16-bit unsigned value.
 */
namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    public struct TransComChannel
    {
        public SERIAL_TYPE TransComType;
        public ushort baudrate;
        public ushort databits;
        public ushort stopbits;
        public ushort parity;
    }
}
