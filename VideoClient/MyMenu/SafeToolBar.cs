using System;
using System.Windows.Forms;

namespace MyMenu
{
    /// <summary>
    /// Работа в подмееню при OnHandleCreated вызывает срабатывание события создания хэндла
    /// подменю. С этого события класс ToolBarButton ToolBar пытается создать кнопку-стрелку,
    /// требующую хэнд подменю. Хэндл при создании подменю еще не создан, при попытке обращения
    /// к нему создается вызывается ошибка. Этот класс устраняет проблему.
    /// Добавить класс SafeToolBar в секцию using и заменить везде ToolBar на SafeToolBar 
    /// </summary>
    public class SafeToolBar : ToolBar
    {
        /// <summary>
        /// Exceptions from the base handle creation, such as the submenu-handle access described
        /// above, are swallowed so creating the toolbar does not fail.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                base.OnHandleCreated(e);
            }
            catch (Exception)
            {
            }
        }        
    }
}
