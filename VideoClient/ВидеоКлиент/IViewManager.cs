using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
    /// <summary>
    /// The views of the client as other parts drive them: IМенеджерВидов (current view, switching by
    /// name, the virtual view), with cameras named by their server address rather than by text.
    /// Operations that finish later answer PKTEC_PROCESSING and report through the callback.
    /// </summary>
    public interface IViewManager : IМенеджерВидов
    {
        ErrorCodes добавитьКамеруВВиртуальныйВид(Host host, int номерКамеры, OperationResultHandler результат);

        ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры);

        /// <summary>
        /// Puts the camera into the given cell (null: the first free one).
        /// </summary>
        ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры, IVideoCell ячейка, bool подключатьОтключённую, OperationResultHandler результат);

        ErrorCodes убратьКамеруИзВида(Host host, int номерКамеры);

        /// <summary>
        /// The open view as plug-ins see it (an IPlayerView for an archive view); null when none is open.
        /// </summary>
        CommonControls.Interfaces.IView CurrentView { get; }
    }
}
