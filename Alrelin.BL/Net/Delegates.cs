/*
 * Network callback types; CarDescriptionExHandler gets CarDescription by ref, so a handler can
 * reassign the caller's variable.
 */
using System;
using Alrelin.BL.BD;

namespace Alrelin.BL.Net
{
    public delegate void MyEventHandler();
    public delegate void ConnectionLostHandler();
    public delegate void CarDescriptionExHandler(ref CarDescription dsc, Boolean realAdeed);
}
