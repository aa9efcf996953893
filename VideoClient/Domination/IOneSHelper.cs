/*
 * COM interface that shows archive video of one camera at a host and port, starting at a given
 * time, for a given number of seconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("6A2E8214-ECBF-46D1-B3D6-E544260F42F5"),
    ComVisibleAttribute(true)]
    public interface IOneSHelper
    {
        ErrorCodes ShowArchive(string host, int port, int camIndex, DateTime time, int playSeconds);
    }
}
