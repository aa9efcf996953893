/*
 * COM interface exposing a single read-only Name string for the login manager.
 */
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("E6C7A2BC-DB27-4ae1-8F05-27601E823CC0"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface ILoginManager
    {
        string Name { get; }
    }
}
