/*
 * A camera's analytics count as enabled only when its server version supports video analytics and
 * its analytics detector type is plugin.
 */
using ВидеоКлиент.utils;

namespace DominationAnalytics
{
    public static class Extensions
    {
        public static bool IsAnaliticEnabled(this ВидеоКлиент.Imp.IPКамера cam)
        {
            return cam.Сервер.Версия.SupportVideoAnalitics &&
                   (cam.ДетекторSamsungAnalitycs == SamsungAnalitycsDetectorType.plugin);
        }
    }
}
