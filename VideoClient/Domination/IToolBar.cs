/*
 * COM interfaces that control toolbar visibility. Version 2 repeats Visible with new so its COM
 * layout is complete, and adds visibility of the Help menu item.
 */
using System;
using System.Runtime.InteropServices;

namespace Domination
{
    #region IToolBar

    [GuidAttribute("99B7C0F4-EE7D-493a-8BAB-BD4C8FCB225F"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IToolBar
    {
        Boolean Visible { get; set; }
    }

    [GuidAttribute("18D36F6D-F744-45e3-A0CB-C2FC006BC47D"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IToolBar2 : IToolBar
    {
        new Boolean Visible { get; set; }

        Boolean MenuItem_Help_Visible { get; set; }
    }

    #endregion
}
