/*
 * COM interfaces for a view made of cells. A view lists its cells, reports the selected one, and
 * places or finds a camera by host and source index. Version 2 repeats those members with new and
 * adds checks for emptiness, cameras and sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using vi;


namespace Domination
{
    [ComVisible(true), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual),
     GuidAttribute("27079EF1-2F60-4170-B8EF-946B90C5AE76")]
    public interface IView
    {
        ViewType Description { get; }

        IEnumerator Cells { get; }

        ICell SelectedCell { get; }

        /// <summary>
        /// The cell comes back through the ref parameter rather than a return value, unlike
        /// findCam.
        /// </summary>
        void addCam(HOST host, Int32 source, ref ICell cell);
        ICell findCam(HOST host, Int32 source);
    }
    [ComVisible(true), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual),
     GuidAttribute("403CC928-A134-4c9d-8F21-472841B62A6E")]
    public interface IView2 : IView
    {
        new ViewType Description { get; }


        new IEnumerator Cells { get; }


        new ICell SelectedCell { get; }


        new void addCam(HOST host, Int32 source, ref ICell cell);

        new ICell findCam(HOST host, Int32 source);

        bool IsEmpty { get; }

        bool HasCameras { get; }

        bool HasSounds { get; }

    }

}
