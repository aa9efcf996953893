/*
 * Holds per-time-zone recording settings for PRO-25 inputs with sound. It exposes the recording
 * mode through a sound-aware converter. It also exposes the I-frame interval and B-frame count,
 * which are stored in the camera's settings under "IFrameInterval.[N]" and "BFrames.[N]", where N
 * is the zone ordinal. создатьПодчинённыеОбъекты fills the three child objects: recording mode,
 * two detectors and compression. Subclasses such as HL, D7MJPEG and Dahua25 hide IFrameInterval or
 * BFrames with `new` to replace them with fixed zeros.
 */
using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс для работы с настройками записи для видеовходов PRO-25.
    /// </summary>
    public class РежимРаботыВоВременнойЗонеPRO25 : РежимРаботыВоВременнойЗоне
    {
        #region Константы
        /// <summary>
        /// Название свойства, которое задает число I-кадров  между опорными кадрами.
        /// </summary>
        public const string IFrameInterval_PropertyName = "IFrameInterval";

        /// <summary>
        /// Название свойства, которое задает число B-кадров  между опорными кадрами.
        /// </summary>
        public const string BFrames_PropertyName = "BFrames";
        #endregion

        #region публичные свойства
        /// <summary>
        /// Режим записи.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(РежимЗаписиВидеоСоЗвукомConverter))]
        public override РежимЗаписиВидео Режим_записи
        {
            // Overridden only to attach РежимЗаписиВидеоСоЗвукомConverter. Storage stays in the
            // base property.
            get { return base.Режим_записи; }
            set { base.Режим_записи = value; }
        }

        /// <summary>
        /// Hides the base property to change its display name. The setter discards assignments, so
        /// the grid cannot replace the detector object, though it can still edit it through the
        /// getter.
        /// </summary>
        [System.ComponentModel.DisplayName("Детектор")]
        public new ДваДетектора Детекторы { get { return base.Детекторы; } set { } }


        /// <summary>
        /// Тип опорного кадра (IP, GOP1).
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(IFrameIntervalConverter))]
        [System.ComponentModel.DisplayName("Опорные кадры")]
        [Порядок(6)]
        public int IFrameInterval
        {
            get
            {
                // For example, zone 3 reads "IFrameInterval.[3]". If it is unset, 6 is returned.
                return камера.получитьНастройкуInt(string.Format("{0}.[{1}]",
                                                                  IFrameInterval_PropertyName,
                                                                  временная_зона.ПорядковыйНомер),
                                                   defaultValue: 6);
            }
            set
            {
                // The key format must match the getter's. DahuaNew builds the same key from this
                // public constant.
                камера.изменитьНастройку(string.Format("{0}.[{1}]",
                                        IFrameInterval_PropertyName,
                                        временная_зона.ПорядковыйНомер),
                                        value);
            }
        }

        /// <summary>
        /// Число B-кадров.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(BFramesConverter))]
        [System.ComponentModel.DisplayName("Число B-кадров")]
        [Порядок(7)]
        public int BFrames
        {
            get
            {
                // Unlike IFrameInterval, no explicit default is passed, so an unset value falls
                // back to the callee's own default.
                return камера.получитьНастройкуInt(string.Format("{0}.[{1}]",
                                                                  BFrames_PropertyName,
                                                                  временная_зона.ПорядковыйНомер));
            }
            set
            {
                // Writes "BFrames.[N]", the same key the getter reads.
                камера.изменитьНастройку(string.Format("{0}.[{1}]",
                                        BFrames_PropertyName,
                                        временная_зона.ПорядковыйНомер),
                                        value);
            }
        }
        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="камера">камера.</param>
        /// <param name="временная_зона">Временная зона записи видеовхода.</param>
        public РежимРаботыВоВременнойЗонеPRO25(КамераСоЗвуком камера,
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
            детекторы = new ДваДетектораPRO(камера, временная_зона);
            //Компрессия.
            компрессии = new КомпрессияИРазрешение(камера, временная_зона);
        }
    }
}
