/*
 * COM callback interface for log notifications: client and server log entries, and state changes
 * reported by device sources, each tagged with a HOST and a long time stamp.
 */
using System;
using System.Runtime.InteropServices;

namespace Domination
{
    [
        GuidAttribute("353F5234-AFAD-4941-9635-60921DCFE2C6"),
        ComVisibleAttribute(true),
    ]
    public interface ILogEvents
    {
        void ClientLogEvent(HOST host, int index, ObjectType type, long timeStamp, EventType eventType, string message);

        void ServerLogEvent(HOST host, string login, string userIP, long timeStamp, EventType eventType, string message);

        void AdamEvent(HOST host, int sourceIndex, int deviceAddr, long timeStamp, bool state, bool isOut);

        void VersEvent(HOST host, int sourceIndex, int deviceAddr, long timeStamp, int state, bool isDuty, bool isFire);

        /// <summary>
        /// Int32, Int64 and Boolean are the same types as the int, long and bool used by the other
        /// methods.
        /// </summary>
        void ContactsEvent(HOST host, Int32 sourceIndex, Int64 timeStamp, Boolean state);
    }
}
