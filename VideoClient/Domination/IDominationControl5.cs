/*
 * Main COM entry point of the video client: it starts, stops and re-logs a session with a login
 * and password, and exposes each sub-manager as a read-only property. It also raises
 * StartServiceThreads and UserAction, whose names match the callback methods of
 * IDominationControlEvents2.
 */
using System.Runtime.InteropServices;

namespace Domination
{
    [GuidAttribute("8B6B84A0-405B-4C9E-A007-B023CBC40592"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IDominationControl5 : IDominationControl4, IDominationControl3, IDominationControl2, IDominationControl
    {
        void start(string login, string password);

        void stop();

        void setOEMmode();

        void onMove();

        IViewManager ViewManager { get; }

        ILogControl LogControl { get; }

        IServersManager ServersManager { get; }

        IPlayController PlayController { get; }

        IObjectInspector ObjectInspector { get; }

        IToolBar ToolBar { get; }

        IMiscUtils MiscUtils { get; }

        IProject Project { get; }

        void relogin(string login, string password);

        IImageDispatcher ImageDispatcher { get; }

        IPTZCommandDispatcher PTZCommandDispatcher { get; }

        ILocalSecurityManager LocalSecurityManager { get; }

        void impersonateSettings(string programName);

        bool AutoLogin { get; set; }

        /// <summary>
        /// A COM sink is paired with a managed event by name, so renaming this event or the
        /// IDominationControlEvents method breaks that pairing.
        /// </summary>
        event StartServiceThreadsHandler StartServiceThreads;

        ILoginManager LoginManager { get; }

        IOneSHelper OneSHelper { get; }

        event UserActionHandler UserAction;
    }
}
