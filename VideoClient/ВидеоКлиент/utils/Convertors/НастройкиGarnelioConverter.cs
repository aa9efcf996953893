using System;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Garnelio settings: H264 has a GOV length and no frame rate, Motion Jpeg a frame rate and no
    /// GOV length, so the row the codec does not use is hidden.
    /// </summary>
    public class НастройкиGarnelioConverter : НастройкиIPКамерыConverter<НастройкиGarnelio>
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var свойства = base.GetProperties(context, value, attributes);
            var настройки = value as НастройкиGarnelio;
            if (настройки == null)
                return свойства;
            string скрыть = настройки.StreamType == vi.IPCameraStreamType.H264
                ? НастройкиGarnelio.Скорость_PropertyName
                : НастройкиGarnelio.GovLength_PropertyName;
            var result = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in свойства)
                if (pd.Name != скрыть)
                    result.Add(pd);
            return result;
        }
    }
}
