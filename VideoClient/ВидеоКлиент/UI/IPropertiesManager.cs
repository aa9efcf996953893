/*
 * Registers property extenders and transformers; each registration returns an IDisposable handle.
 */
using System;

namespace ВидеоКлиент.UI
{
    public interface IPropertiesManager
    {
        IDisposable SubscribePropertiesExtender(IPropertiesExtender extender);

        IDisposable SubscribePropertiesTransformer(IPropertiesTransformer extender);
    }
}
