/*
 * COM interface through which a host applies local security settings for records, profile and
 * login, and toggles the local security menu item.
 */
using System;
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("3EE94F88-F64D-4146-A01F-08CE1A9D5A16"),
   ComVisibleAttribute(true),
   InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface ILocalSecurityManager
    {
        void applySecuritySettings(Boolean records, Boolean profile, Boolean login);

        bool LocalSecurityMenuItemEnabled { get; set; }
    }
}
