/*
 * COM interfaces for miscellaneous server requests: record speed, alarm subscription, user events,
 * raising an event, and server log and IO subscriptions. Each request returns an ErrorCodes
 * status. getUserEvents returns only that status, while the UserEventsRecieved event hands over
 * the server and an enumerator of items.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("DF1C20C8-A08F-462d-B80B-3FF3F77EE632"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IMiscUtils
    {
        ErrorCodes setRecordSpeed(HOST host, Int32 source, UInt32 speed);

        ErrorCodes alarmsSubscribe(HOST host, Int32 source, Boolean receiveEvents);

        ErrorCodes getUserEvents(HOST host);

        ErrorCodes raiseEvent(HOST host, Int32 eventID);

        ErrorCodes subscribeServerLogEvents(HOST host, Boolean receiveEvents);

        ErrorCodes subscribeIOEvents(HOST host, Boolean receiveEvents);

        event UserEventsRecievedHandler UserEventsRecieved;
    }

    /// <summary>
    /// Repeats every IMiscUtils member with new because COM interop exports a managed interface
    /// without its inherited members. CamAlarm and Titles are the only additions.
    /// </summary>
    [GuidAttribute("787B292E-D752-4DBD-B6F2-E9A86888C514"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IMiscUtils2 : IMiscUtils
    {
        new ErrorCodes setRecordSpeed(HOST host, Int32 source, UInt32 speed);

        new ErrorCodes alarmsSubscribe(HOST host, Int32 source, Boolean receiveEvents);

        new ErrorCodes getUserEvents(HOST host);

        new ErrorCodes raiseEvent(HOST host, Int32 eventID);

        new ErrorCodes subscribeServerLogEvents(HOST host, Boolean receiveEvents);

        new ErrorCodes subscribeIOEvents(HOST host, Boolean receiveEvents);

        new event UserEventsRecievedHandler UserEventsRecieved;

        event CamAlarmHandler CamAlarm;

        TitlesType Titles { get; set; }
    }

    [GuidAttribute("A2333189-ED55-474f-9FC4-E4B23D302753"),
    ComVisibleAttribute(true)]
    public interface IMiscUtilsEvents
    {
        /// <summary>
        /// Paired by name with the UserEventsRecieved event; the enumerator is untyped, so this
        /// signature does not fix its item type.
        /// </summary>
        void UserEventsRecieved(HOST server, IEnumerator enumerator);
    }
}
