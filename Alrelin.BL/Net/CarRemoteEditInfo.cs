/*
 * Plain data carried by a RemoteCarEdit service packet.
 */
namespace Alrelin.BL.Net
{
    public class CarRemoteEditInfo
    {
        public int userId;
        public ulong drivewayEventIndex;
        public int carDirection;
        public string carNo;
    }
}
