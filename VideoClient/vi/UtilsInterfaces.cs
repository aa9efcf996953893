/*
 * Delegate for notifications whose only argument is the changed IServerModel.
 */
namespace vi
{
    public delegate void ServerModelChangedHandler(IServerModel sender);
}
