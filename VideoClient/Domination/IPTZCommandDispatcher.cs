/*
 * COM interfaces for pan-tilt-zoom control. Each command targets one camera by HOST and index and
 * returns an ErrorCodes status. Raw replies come back separately as bytes through
 * PTZAnswerRecieved in IPTZCommandDispatcherEvents.
 */
using System;
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("3A58E743-97B0-497c-A672-2763CD8A7CD3"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IPTZCommandDispatcher
    {
        /// <summary>
        /// The protocol name comes back through the out parameter; the return value carries only
        /// the status.
        /// </summary>
        ErrorCodes GetProtocolName(HOST camHost, Int32 camIndex, out string protocolName);

        ErrorCodes Pantilt(HOST camHost, Int32 camIndex, PtzDirection direction, Int32 speed);

        ErrorCodes Zoom(HOST camHost, Int32 camIndex, Boolean direction, Int32 speed);

        ErrorCodes Focus(HOST camHost, Int32 camIndex, Boolean direction, Int32 speed);

        ErrorCodes Autopan(HOST camHost, Int32 camIndex, Boolean on);

        ErrorCodes Home(HOST camHost, Int32 camIndex);

        ErrorCodes Preset(HOST camHost, Int32 camIndex, Int32 preset_no);

        ErrorCodes StorePreset(HOST camHost, Int32 camIndex, Int32 preset_no);

        ErrorCodes Menu(HOST camHost, Int32 camIndex, PTZProtocolMenuCommands menu_cmd);

        ErrorCodes UnsafePTZCommand(HOST camHost, Int32 camIndex, string command);

        /// <summary>
        /// Unlike the typed commands above, this one sends a caller-built byte array together with
        /// a delay and priority.
        /// </summary>
        ErrorCodes SendPTZCommansPacket(HOST camHost, Int32 camIndex, Int32 delay, Int32 priority, byte[] data);
    }

    [GuidAttribute("2ED614BE-2FAF-4e0e-A777-90D1F3EE1265"),
    ComVisibleAttribute(true)]
    public interface IPTZCommandDispatcherEvents
    {
        void PTZAnswerRecieved(HOST host, Int32 camIndex, byte[] data);
    }
}
