/*
 * COM callback interfaces for two control notifications, service threads starting and a user
 * action described by a string; version 2 repeats StartServiceThreads with new so its COM
 * interface is complete.
 */
using System.Runtime.InteropServices;


namespace Domination
{
    [GuidAttribute("243B85EA-F21E-4a1d-B187-90B2069956EB"),
    ComVisible(true)]
    public interface IDominationControlEvents
    {
        void StartServiceThreads();
    }

    [GuidAttribute("A8827A9E-560F-44F2-A8A5-DB35C6034973"),
    ComVisible(true)]
    public interface IDominationControlEvents2 : IDominationControlEvents
    {
        new void StartServiceThreads();
        void UserAction(string descrioption);
    }
}
