// Stand-in of the video server: the command codes of packetParser.commandConsts (033 Serialize_and_Deserialize.cs),
// until that file is in the client's build.
namespace VideoServer
{
    static class commandConsts
    {
        public const byte COMMAND_GET = 0;
        public const byte COMMAND_SET = 1;
        public const byte COMMAND_TEMPSET = 2;
        public const byte COMMAND_UNSET = 3;
        public const byte COMMAND_LOGIN = 7;
        public const byte COMMAND_GETIMAGE = 10;
        public const byte COMMAND_SUBSCRIBE = 11;
        public const byte COMMAND_UNSUBSCRIBE = 12;
        public const byte COMMAND_LOGIN2 = 36;
        public const byte COMMAND_PLAYER_DAYSLIST = 0;
        public const byte COMMAND_PLAYER_DAYLIST = 1;
        public const byte COMMAND_PLAYER_FILTER = 2;
        public const byte COMMAND_PLAYER_REWIND = 3;
        public const byte COMMAND_PLAYER_PLAY = 4;
        public const byte COMMAND_RT_FILTER = 23;
    }
}
