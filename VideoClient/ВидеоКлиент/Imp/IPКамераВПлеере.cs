using System.ComponentModel;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An IP camera as the archive view shows it (the camera with its sound); the analytics plug-in offers its
    /// archive event search on it.
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ВидеоВПлеереConvertor))]
    public class IPКамераВПлеере : КамераСоЗвукомВПлеере
    {
        public IPКамераВПлеере(IPКамера камера, ЗвукВПлеере звукВПлеере)
            : base(камера, звукВПлеере)
        {
        }
    }
}
