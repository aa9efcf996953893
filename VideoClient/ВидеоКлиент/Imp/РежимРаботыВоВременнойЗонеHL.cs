using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс для работы с настройками записи для видеовходов HL.
    /// </summary>
    public class РежимРаботыВоВременнойЗонеHL : РежимРаботыВоВременнойЗонеPRO25
    {

        #region публичные свойства

        /// <summary>
        /// Тип опорного кадра (IP, GOP1).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new int IFrameInterval
        {
            // Hidden from the grid and fixed at 0. Because this hides rather than overrides, a
            // reference typed as РежимРаботыВоВременнойЗонеPRO25 still reads the stored per-zone
            // value.
            get { return 0; }
            // Assignments through this type are dropped and nothing is stored.
            set { }
        }

        /// <summary>
        /// Число B-кадров.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new int BFrames
        {
            // Same as IFrameInterval: hidden, reads 0, and writes through this type are dropped.
            get { return 0; }
            set { }
        }
        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="камера">Видеовход.</param>
        /// <param name="временная_зона">Временная зона записи видеовхода.</param>
        public РежимРаботыВоВременнойЗонеHL(КамераСоЗвуком камера,
                                               IВременнаяЗона временная_зона)
            : base(камера, временная_зона)
        { }

        /// <summary>
        /// Создать подчиненные объекты.
        /// </summary>
        protected override void создатьПодчинённыеОбъекты()
        {
            //Режим записи.
            настройкиЗаписи = new РежимЗаписиВидеоHL((КамераСоЗвуком)камера, временная_зона);
            //Детекторы.
            детекторы = new ДваДетектораPRO(камера, временная_зона);
            //Компрессия.
            компрессии = new КомпрессияИРазрешение(камера, временная_зона);
        }



    }
}
