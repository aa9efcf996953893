/*
 * Base for components that add properties to the GUI property display. Subclasses supply
 * GetProperties, and Init registers the instance with IPropertiesManager, throwing when that
 * service is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.UI;

namespace DominationAnalytics.PluginLogic
{
    /// <summary>
    /// Расширитель свойств в gui
    /// </summary>
    public abstract class PropertiesExtenderBase : IPropertiesExtender, IDisposable
    {
        /// <summary>
        /// Registration handle that Dispose ends; it is null until Init, so Dispose before Init
        /// does nothing.
        /// </summary>
        private IDisposable subscribtion;
        /// <summary>
        /// Получить свойства для отображения
        /// </summary>
        public abstract IEnumerable<PropertyDescriptor> GetProperties(ITypeDescriptorContext context, object value);

        public void Init(IServiceProvider serviceProvider)
        {
            if (!(serviceProvider.GetService(typeof(IPropertiesManager)) is IPropertiesManager propertiesManager))
            {
                throw new Exception("IPropertiesManager service couldn't be found");
            }

            subscribtion = propertiesManager.SubscribePropertiesExtender(this);
        }

        public void Dispose()
        {
            subscribtion?.Dispose();
        }
    }
}
