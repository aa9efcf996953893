using System;
using System.Collections.Generic;
using vi;
using vi.VideoPanel.Titles;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A contact (input or relay output) of an IP camera, shown under the camera in the tree.
    /// </summary>
    public interface IGPIOPin : IИсточникСигнала, IОбъектВДереве
    {
        IIPCameraGPIO GPIO { get; }

        /// <summary>
        /// The pin's number on the camera, from 0.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Closed (true), open (false) or not known yet (null).
        /// </summary>
        bool? State { get; }

        string Title { get; }
    }

    public interface IGPIOInPin : IGPIOPin
    {
    }

    public interface IGPIOOutPin : IGPIOPin
    {
    }

    /// <summary>
    /// The inputs and relay outputs of one IP camera.
    /// </summary>
    public interface IIPCameraGPIO
    {
        IIPКамера Camera { get; }
        IList<IGPIOInPin> InPins { get; }
        IList<IGPIOOutPin> OutPins { get; }
        int NumInPins { get; }
        int NumOutPins { get; }
        bool InPinsEnabled { get; }
        bool OutPinsEnabled { get; }
        void ProcessEvent(Clients.IPCameraGPIOEvent evnt);
        void ResetStates();
    }

    /// <summary>
    /// An IP camera as its contacts and tree decorators see it.
    /// </summary>
    public interface IIPКамера : IВидеовход
    {
        IIPCameraGPIO GPIO { get; }
        bool ПоддерживаемЗвук { get; }
        Аудиовход Аудиовход { get; }
    }

    /// <summary>
    /// A contact whose state can be shown in the titles of a camera's cell (its presenter) with an
    /// icon for each state.
    /// </summary>
    public interface IBindableToPresenterPin : IОбъектСМаркером, IDisposable
    {
        int ПорядковыйНомер { get; }
        string Title { get; }
        bool? State { get; }
        МаркерИсточника Presenter { get; set; }
        IconKey ConnectedImagePath { get; set; }
        IconKey DisconnectedImagePath { get; set; }
        IconKey UnknowedImagePath { get; set; }
        event Action<IDisposable> Disposed;
        event Action<IBindableToPresenterPin> TitleChanged;
        event Action<IBindableToPresenterPin> StateChanged;
        event Action<IBindableToPresenterPin, МаркерИсточника, МаркерИсточника> PresenterChanged;
        event Action<IBindableToPresenterPin, IconKey, IconKey> IconsChanged;
    }
}
