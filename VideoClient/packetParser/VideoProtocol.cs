namespace packetParser
{
    /// <summary>
    /// Command bytes of the settings exchange with the video server as the configuration import
    /// names them: read a setting (GET) and write "name=value" (SET).
    /// </summary>
    public static class VideoProtocol
    {
        public const byte GetConfig = commandConsts.COMMAND_GET;
        public const byte SetConfig = commandConsts.COMMAND_SET;
    }
}
