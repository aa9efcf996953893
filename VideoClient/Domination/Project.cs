/*
 * COM interfaces for the project: version 1 only exposes whether it can be saved, and version 2
 * repeats that flag and adds an explicit Save call.
 */
using System;
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("2860EEA1-1896-4f90-93FE-DAF73B47E1AD"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IProject
    {
        Boolean Savable { get; set; }
    }

    [GuidAttribute("8F030F5E-1F6E-4715-8A68-22AEB6A36015"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IProject2 : IProject
    {
        new Boolean Savable { get; set; }

        void Save();
    }
}
