/*
 * Enumerates connection progress levels and login, version or options-loading failure results.
 */
namespace Alrelin.BL
{
    public enum ConnectingState
    {
        notConnected,
        sqlConnected,
        serverConnected,
        fullConnect,
        userNotExists,
        wrongPassword,
        wrongVersionNumber,
        readOptionsError
    }
}
