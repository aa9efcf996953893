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

        /// <summary>
        /// An object made while an archive view was open is shown as its player's object (PresentersManager.создатьОтображение): that one leaves the tree.
        /// </summary>
        public static void убратьСебяИзДерева(IОбъектВДереве объект)
        {
            if (объект.управлениеОтображением == null && объект.ОбъектВПлеере != null)
                объект = объект.ОбъектВПлеере;
            var управление = объект.управлениеОтображением;
            if (управление != null)
                управление.фабрикаОтображений.убратьОтображение(объект);
        }
    }
}
