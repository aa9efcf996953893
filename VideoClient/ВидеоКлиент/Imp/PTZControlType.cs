/*
 * Enumerates PTZ control modes, with Вкл as zero and Выкл as 2.
 */
namespace ВидеоКлиент.Imp
{
    public enum PTZControlType
    {
        Вкл = 0,
        PTZOnvif = 1,
        Выкл = 2
    }
}
