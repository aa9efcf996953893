/*
 * Results of starting the SDK server; 0 is Success, and 1 to 4 name the reason otherwise.
 */
namespace Alrelin.BL.Net
{
    public enum SDKServerStartErrorCode
    {
        Success = 0,
        WrongIp = 1,
        WrongPort = 2,
        CannotStart = 3,
        StartedAlready = 4
    }
}
