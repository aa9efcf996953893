using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
    /// <summary>
    /// Puts an object into the object tree under its owner, and takes it out again, through the
    /// display factory that shows the owner.
    /// </summary>
    public static class ОбъектВДеревеHelper
    {
        /// <summary>
        /// Nothing happens while the owner itself is not shown.
        /// </summary>
        public static void добавитьСебяВДерево(IОбъектВДереве хозяин, IОбъектВДереве объект)
        {
            var управление = хозяин.управлениеОтображением;
            if (управление == null)
                return;
            управление.фабрикаОтображений.создатьОтображение(объект);
            управление.фабрикаОтображений.добавитьОбъектВДерево(хозяин, объект);
        }

        public static void убратьСебяИзДерева(IОбъектВДереве объект)
        {
            var управление = объект.управлениеОтображением;
            if (управление != null)
                управление.фабрикаОтображений.убратьОтображение(объект);
        }
    }
}
