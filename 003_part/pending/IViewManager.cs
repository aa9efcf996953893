using System;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;

namespace ВидеоКлиент
{
    /// <summary>
    /// The views of the client as other parts drive them: the current view, switching by name,
    /// a temporary (virtual) view, and cameras put into or taken out of the view. Operations that
    /// finish later answer PKTEC_PROCESSING and report through the callback.
    /// </summary>
    public interface IViewManager
    {
        ВидType Вид { get; }

        /// <summary>
        /// Switches to the named view of the project and leaves the open dialogs as they are.
        /// </summary>
        void сменаВидаНезакрываяДиалоги(string имяВида);

        void открытьВиртуальныйВид(ВидType вид);

        /// <summary>
        /// Opens an empty virtual view.
        /// </summary>
        void открытьВиртуальныйВид();

        void закрытьВиртуальныйВид();

        ErrorCodes добавитьКамеруВВиртуальныйВид(Host host, int номерКамеры, Action<ErrorCodes> результат);

        ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры);

        /// <summary>
        /// Puts the camera into the given cell (null: the first free one).
        /// </summary>
        ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры, IVideoCell ячейка, bool заменить, Action<ErrorCodes> результат);

        ErrorCodes убратьКамеруИзВида(Host host, int номерКамеры);
    }
}
