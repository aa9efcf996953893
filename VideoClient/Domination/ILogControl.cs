/*
 * COM interface that shows or hides the log window and raises client, server and device log
 * events. Each event's name matches a method of ILogEvents, which defines the data each one
 * carries.
 */
using System.Runtime.InteropServices;


namespace Domination
{
    [GuidAttribute("56E9DFC4-0F71-40d8-B9E5-5A2769D02181"),
    ComVisible(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface ILogControl
    {
        void show();

        void hide();

        bool KeepInvisible { get; set; }

        event ClientLogEventHandler ClientLogEvent;
        event ServerLogEventHandler ServerLogEvent;
        event AdamEventHandler AdamEvent;
        event VersEventHandler VersEvent;
        event ContactsEventHandler ContactsEvent;
    }
}
