namespace ВидеоКлиент
{
    /// <summary>
    /// Shows the wait cursor over the client during a long operation and the normal one after it.
    /// </summary>
    public interface ICursorManager
    {
        void setWaitCursor();
        void setNormalCursor();
    }
}
