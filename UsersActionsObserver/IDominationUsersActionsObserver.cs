/*
 * Declares a COM interface, fixed by its Guid, with a bool-returning Start and a void Stop.
 */
using System;
using System.Runtime.InteropServices;

namespace UsersActionsObserver
{
    [Guid("DBD0888E-3893-4C5B-BE2F-84C1EC6EC616")]
    [ComVisible(true)]
    public interface IDominationUsersActionsObserver
    {
        bool Start();
        void Stop();
    }
}
