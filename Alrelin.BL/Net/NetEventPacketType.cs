/*
 * Event-channel packet codes as uint: 0 to 2 are check and connect codes, 100 to 105 user and car
 * messages, and MaxVal equals DeleteCar.
 */
namespace Alrelin.BL.Net
{
    public enum NetEventPacketType : uint
    {
        CheckAnswer = 0,
        CheckAck = 1,
        Connect = 2,
        UserConnect = 100,
        UserConnectAck = 101,
        Car = 102,
        NewCar = 103,
        RenameCar = 104,
        DeleteCar = 105,
        MaxVal=DeleteCar
    }
}
