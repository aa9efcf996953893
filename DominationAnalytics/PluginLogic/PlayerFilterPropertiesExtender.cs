/*
 * Replaces the type converter of a player's ФильтрКамеры property with AnalyticIPCamFilter when
 * the shown video belongs to an IP camera, so the property grid offers only those filter choices.
 * Init registers the instance with IPropertiesManager, and Dispose ends that registration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using commonUtils;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace DominationAnalytics.PluginLogic
{
    public class PlayerFilterPropertiesExtender : IPropertiesTransformer, IDisposable
    {
        private IDisposable subscribtion;

        public void Init(IServiceProvider serviceProvider)
        {
            if (!(serviceProvider.GetService(typeof(IPropertiesManager)) is IPropertiesManager propertiesManager))
            {
                throw new Exception("IPropertiesManager service couldn't be found");
            }

            subscribtion = propertiesManager.SubscribePropertiesTransformer(this);
        }

        public void Dispose()
        {
            subscribtion?.Dispose();
        }

        public MyPropertyDescriptor TransformProperty(PropertyDescriptor pd, ITypeDescriptorContext context, object value)
        {
            // Every other property is wrapped unchanged.
            if (pd.Name != "ФильтрКамеры")
                return new MyPropertyDescriptor(pd);

            var cam = (value as ВидеоВПлеере)?.ОбъектВРеале as IPКамера;
            // An array instance keeps the original converter, and so does any source that is not
            // an IPКамера.
            if (context.Instance is Array || cam == null)
                return new MyPropertyDescriptor(pd);

            // All original attributes except TypeConverterAttribute are kept and one naming
            // AnalyticIPCamFilter is appended, so exactly one converter remains.
            var customAttrs = pd.Attributes.Cast<Attribute>()
                .Where(attr => !(attr is TypeConverterAttribute));
            customAttrs = customAttrs.Concat(new TypeConverterAttribute(
                        typeof(AnalyticIPCamFilter)).AsEnumerable());
            return new MyPropertyDescriptor(pd, customAttrs.ToArray());
        }
    }
}
