using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс для работы с настройками записи для видеовходов Dahua (тюндер 25 кадров).
    /// </summary>
    public class РежимРаботыВоВременнойЗонеDahua25 : РежимРаботыВоВременнойЗонеPRO25
    {
        #region публичные свойства

        /// <summary>
        /// Число B-кадров.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new int BFrames
        {
            // Only BFrames is hidden here; IFrameInterval stays editable with the PRO25 key and
            // default 6. Through a PRO25-typed reference the stored value is still used.
            get { return 0; }
            // Assignments through this type are ignored and nothing is stored.
            set { }
        }
        #endregion


        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="камера">Видеовход.</param>
        /// <param name="временная_зона">Временная зона записи видеовхода.</param>
        public РежимРаботыВоВременнойЗонеDahua25(КамераСоЗвуком камера,
                                                 IВременнаяЗона временная_зона)
            : base(камера, временная_зона)
        { }

        /// <summary>
        /// Создать подчиненные объекты.
        /// </summary>
        protected override void создатьПодчинённыеОбъекты()
        {
            //Режим записи.
            настройкиЗаписи = new РежимЗаписиВидеоPRO25((КамераСоЗвуком)камера, временная_зона);
            //Детекторы.
            детекторы = new ДваДетектораDahua(камера, временная_зона);
            //Компрессия.
            компрессии = new КомпрессияИРазрешение_Всегда(камера, временная_зона);
        }

    }
}
