/*
 * Turns a Garnelio macro argument into Russian text for the property grid, chosen by its command
 * code. The parameter commands add a parameter name, and the set command also appends the value.
 */
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Макросы;

namespace ВидеоКлиент.utils.Convertors {
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows an Garnelio command argument as readable text for the command it carries.
    /// </summary>
    public class КомандаGarnelio_ЗначениеConvertor : TypeConverter {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                АргументGarnelio ар = (АргументGarnelio)value;
                switch (ар.cmd) {
                    case packetParser.AVCAM_CMD.COMMAND_RESTORE_FACTORY_SETTINGS:
                        return "Восстановить заводские установки";
                    case packetParser.AVCAM_CMD.COMMAND_SAVE_SETTINGS:
                        return "Сохранить установки";
                    case packetParser.AVCAM_CMD.COMMAND_GET_PARAMETER:
                        return "Получить параметр " + имяПараметра(ар.camParam);
                    case packetParser.AVCAM_CMD.COMMAND_SET_PARAMETER:
                        // For cpWIDTH with value 640 this yields "Установить параметр Ширина =
                        // 640".
                        return "Установить параметр " + имяПараметра(ар.camParam) + " = " + ар.paramValue;
                }
                // Any command code not listed above shows as "?".
                return "?";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// Width and height get Russian names, and every other parameter falls back to its enum
        /// member name.
        /// </summary>
        private static string имяПараметра(GARNELIO_CAM_PARAMETER camParam) {
            if (camParam == GARNELIO_CAM_PARAMETER.cpWIDTH) return "Ширина";
            if (camParam == GARNELIO_CAM_PARAMETER.cpHEIGHT) return "Высота";
            return camParam.ToString();
        }
    }
}
