/*
 * SDK connection result: 0 is Success, 1 WrongPsw, 2 WrongProtocol.
 */
namespace Alrelin.BL.Net.SDK
{
    public enum SDKConnectionErrorCode
    {
        Success = 0,
        WrongPsw = 1,
        WrongProtocol = 2
    }
}
