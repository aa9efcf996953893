/*
 * Sets up per-time-zone settings for one kind of Dahua input. It builds Dahua-specific
 * recording-mode and detector objects and an always-mode compression object. It also re-exposes
 * IFrameInterval with a default of 25.
 */
using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// IFrameInterval is hidden with `new`, not overridden. Code that holds this object as
    /// РежимРаботыВоВременнойЗонеPRO25 will get the base property, whose default is 6.
    /// </summary>
    public class РежимРаботыВоВременнойЗонеDahuaNew : РежимРаботыВоВременнойЗонеDahua25
    {
        /// <summary>
        /// Тип опорного кадра (IP, GOP1).
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(IFrameIntervalConverter))]
        [System.ComponentModel.DisplayName("Опорные кадры")]
        [Порядок(6)]
        public new int IFrameInterval
        {
            get
            {
                // Uses the same "IFrameInterval.[N]" key as the PRO25 property, so both see one
                // stored value. They differ only in the default returned when it is unset: 25
                // here, 6 there.
                return камера.получитьНастройкуInt(string.Format("{0}.[{1}]",
                                                                  IFrameInterval_PropertyName,
                                                                  временная_зона.ПорядковыйНомер),
                                                   defaultValue: 25);
            }
            set
            {
                // Writes to the key shared with the base class's IFrameInterval.
                камера.изменитьНастройку(string.Format("{0}.[{1}]",
                                        IFrameInterval_PropertyName,
                                        временная_зона.ПорядковыйНомер),
                                        value);
            }
        }

        public РежимРаботыВоВременнойЗонеDahuaNew(КамераСоЗвуком камера, IВременнаяЗона временная_зона) : base(камера, временная_зона)
        {
        }

        /// <summary>
        /// Создать подчиненные объекты.
        /// </summary>
        protected override void создатьПодчинённыеОбъекты()
        {
            //Режим записи.
            настройкиЗаписи = new РежимЗаписиВидеоDahuaNew((КамераСоЗвуком)камера, временная_зона);
            //Детекторы.
            детекторы = new ДваДетектораDahuaNew(камера, временная_зона);
            //Компрессия.
            компрессии = new КомпрессияИРазрешение_Всегда(камера, временная_зона);
        }
    }
}
