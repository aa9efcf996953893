/*
 * Error codes and callback signatures for NetSocket: one reports a broken connection with its
 * exception, the other a received packet.
 */
using System;

namespace Alrelin.AppFramework.Net
{
    public enum NetSocketExceptionErrorCode
    {
        LostConnect,
        ReadNull,
        WriteError,
        AliveSocketUse,
    }

    public delegate void NetSocketConnectBrokenHandler(NetSocket sender, Exception ex);

    public delegate void NetPacketRecievedHandler(NetSocket socket, NetPacketBase packet);
}
