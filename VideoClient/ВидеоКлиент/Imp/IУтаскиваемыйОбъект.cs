namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A tree object that can be dragged out of the object tree (onto a view cell, a list of a
    /// dialog).
    /// </summary>
    public interface IУтаскиваемыйОбъект
    {
    }

    /// <summary>
    /// A tree object that, dropped on a view, is shown there (a camera, a sound).
    /// </summary>
    public interface IУтаскиваемыйВВидОбъект : IУтаскиваемыйОбъект
    {
    }

    /// <summary>
    /// A video source as the object tree shows it.
    /// </summary>
    public interface IИсточникВидеоСигналаВДереве : IИсточникВидеоСигнала, IОбъектВДереве
    {
    }

    /// <summary>
    /// A sound source as the object tree shows it.
    /// </summary>
    public interface IИсточникАудиоСигналаВДереве : IИсточникАудиоСигнала, IОбъектВДереве
    {
    }
}

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A tree object that can be dropped on the event lists (a contact as the source of an event).
    /// </summary>
    public interface IУтаскиваемыйВСобытияОбъект : IУтаскиваемыйОбъект
    {
    }

    /// <summary>
    /// A tree object whose place among its siblings the user may change by dragging it in the tree.
    /// </summary>
    public interface IПеретаскиваемыйВДеревеОбъект : IОбъектВДереве
    {
    }
}
