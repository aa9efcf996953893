using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс для работы с настройками записи для видеовходов Дженерал D7, кодек MJPEG.
    /// </summary>
    public class РежимРаботыВоВременнойЗонеD7MJPEG : РежимРаботыВоВременнойЗонеPRO25
    {
        #region публичные свойства

        /// <summary>
        /// Число B-кадров.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new int BFrames
        {
            // Both frame settings are hidden and fixed at 0 for this model; writes through this
            // type store nothing.
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Тип опорного кадра (IP, GOP1).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new int IFrameInterval
        {
            // Hides rather than overrides, so a reference typed as РежимРаботыВоВременнойЗонеPRO25
            // still reads and writes the stored "IFrameInterval.[N]" value.
            get { return 0; }
            set { }
        }
        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="камера">Видеовход.</param>
        /// <param name="временная_зона">Временная зона записи видеовхода.</param>
        public РежимРаботыВоВременнойЗонеD7MJPEG(КамераСоЗвуком камера,
                                               IВременнаяЗона временная_зона)
            : base(камера, временная_зона)
        { }

        /// <summary>
        /// Создать подчиненные объекты.
        /// </summary>
        protected override void создатьПодчинённыеОбъекты()
        {
            //Режим записи.
            настройкиЗаписи = new РежимЗаписиВидеоD7MJPEG((КамераСоЗвуком)камера, временная_зона);
            //Детекторы.
            детекторы = new ДваДетектораDahua(камера, временная_зона);
            //Компрессия.
            компрессии = new КомпрессияИРазрешение(камера, временная_зона);
        }



    }
}
