/*
 * SDK packet codes as uint: 0 and 1 are checks, 300s connection, 310s event data and correction,
 * 320s channel data; MaxVal is 321.
 */
namespace Alrelin.BL.Net.SDK
{
    public enum SDKPacketType : uint
    {
        CheckAnswer = 0,
        CheckAck = 1,
        Connect = 300,
        ConnectAck = 301,
        
        EventData = 310,
        Correction = 311,

        ChanelData=320,
        DescribeChannelsRequest=321,
        MaxVal = DescribeChannelsRequest
    }
}
