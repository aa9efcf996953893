using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс для работы с настройками записи для IP камер.
    /// </summary>
    public class РежимРаботыВоВременнойIPКамер : РежимРаботыВоВременнойЗоне
    {
        /// <summary>
        /// Режим записи.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(РежимЗаписиВидеоIPКамерыConverter))]
        public override РежимЗаписиВидео Режим_записи
        {
            // Overridden only to attach the IP-camera TypeConverter; the value is still stored and
            // read by the base class.
            get { return base.Режим_записи; }
            set { base.Режим_записи = value; } 
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="камера">Камера.</param>
        /// <param name="временная_зона">Временная зона записи.</param>
        public РежимРаботыВоВременнойIPКамер(IPКамера камера, IВременнаяЗона временная_зона)
            : base(камера, временная_зона)
        { }

        /// <summary>
        /// Создать подчиненные объекты.
        /// </summary>
        protected override void создатьПодчинённыеОбъекты()
        {
            // The H264 flag picks the recording-mode class. Both casts hold because the
            // constructor only accepts an IPКамера.
            настройкиЗаписи = камера.IsH264 ? 
                                new РежимЗаписиВидеоIPH264Камеры((IPКамера)камера, временная_зона) : 
                                new РежимЗаписиВидеоIPКамеры((IPКамера)камера, временная_зона);

            // Detectors without zones are used here, unlike the zoned variant.
            детекторы = new ДваДетектораБезЗон(камера, временная_зона);
            компрессии = new КомпрессияИРазрешение(камера, временная_зона);
        }


    }


}
