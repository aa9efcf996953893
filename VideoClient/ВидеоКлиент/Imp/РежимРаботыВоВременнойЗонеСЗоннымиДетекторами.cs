using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс, описывающий временную зону со свойствами детекторов.
    /// </summary>
    public class РежимРаботыВоВременнойЗонеСЗоннымиДетекторами : РежимРаботыВоВременнойЗоне
    {
        /// <summary>
        /// Детекторы.
        /// </summary>
        [System.ComponentModel.Editor(typeof(ДваДетектораСЗонамиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(IОбъектСЗонамиConverter))]
        public new ДваДетектора Детекторы
        {
            // Hides the base property only to attach the zone editor and converter; it returns the
            // same object as base.Детекторы.
            get
            {
                return base.Детекторы;
            }
            // The value is ignored, so the grid can edit the returned object but never replace it;
            // the object itself is created in создатьПодчинённыеОбъекты.
            set
            {

            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="камера">Видеовход.</param>
        /// <param name="временная_зона">Временная зона записи видеовхода.</param>
        public РежимРаботыВоВременнойЗонеСЗоннымиДетекторами(Видеовход камера,
                                                           IВременнаяЗона временная_зона)
            : base(камера, временная_зона)
        { }

        /// <summary>
        /// Создать подчиненные объекты.
        /// </summary>
        protected override void создатьПодчинённыеОбъекты()
        {
            //Режим записи.
            настройкиЗаписи = new РежимЗаписиВидео2(камера, временная_зона);
            //Детекторы.
            детекторы = new ДваДетектораСЗонами(камера, временная_зона);
            //Компрессия.
            компрессии = new КомпрессияИРазрешение(камера, временная_зона);
        }



    }
}
