/*
 * Service-channel packet codes as uint: 0 to 2 repeat the event enum's check and connect codes,
 * while 200 to 207 cover car requests and answers, realtime port, server link checks and remote
 * car changes; MaxVal equals RemoteCarEdit.
 */
namespace Alrelin.BL.Net
{
    public enum NetServicePacketType : uint
    {
        CheckAnswer = 0,
        CheckAck = 1,
        Connect = 2,
        // Запрос на получение списка автомобилей
        CarRequest = 200,
        // Результат запроса
        CarAnswer = 201,
        RTPortRequest = 202,
        RTPortAnswer = 203,
        ServerLinkCheck = 204,
        ServerLinkAck = 205,
        RemoteCarRegistry = 206,
        RemoteCarEdit = 207,
        MaxVal = RemoteCarEdit
    }
}
