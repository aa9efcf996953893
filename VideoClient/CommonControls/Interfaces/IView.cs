using System;
using ВидеоКлиент.Imp;

namespace CommonControls.Interfaces
{
    /// <summary>
    /// The view open in the client, as plug-ins see it (IViewManager.CurrentView): it tells when it
    /// closes and when a camera leaves it.
    /// </summary>
    public interface IView
    {
        event Action<IВидеовход> CameraRemoved;

        event Action<IView> Closing;
    }
}
