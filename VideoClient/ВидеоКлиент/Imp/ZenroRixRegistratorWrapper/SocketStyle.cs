/*
 * Socket kind, with TCP as 0 and UDP as 1.
 */
namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    public enum SocketStyle
    {
        TCPSOCKET = 0,
        UDPSOCKET = 1
    }
}
