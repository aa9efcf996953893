/*
 * COM interfaces for showing or hiding the object inspector. Version 2 repeats Visible with new
 * and adds separate switches for its property grid and close button.
 */
using System;
using System.Runtime.InteropServices;
using vi;

namespace Domination
{
    #region IObjectInspector

    [GuidAttribute("CC5729BE-E44C-454f-A7D3-946AACFF1B18"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IObjectInspector
    {
        Boolean Visible { get; set; }
    }

    [GuidAttribute("1B76D307-E42F-4381-8D72-09C45FA85C71"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IObjectInspector2 : IObjectInspector
    {
        new Boolean Visible { get; set; }

        Boolean PropertyGridVisible { get; set; }

        Boolean CloseButtonVisible { get; set; }

    }

    #endregion
}
