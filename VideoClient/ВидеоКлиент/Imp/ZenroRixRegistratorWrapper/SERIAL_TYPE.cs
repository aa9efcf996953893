/*
 * Serial port kind, with RS232 as 0 and RS485 as 1.
 */
namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    public enum SERIAL_TYPE
    {
        RS232 = 0,
        RS485 = 1
    }
}
