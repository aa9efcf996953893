/*
 * Names the command bytes of the SDK connection by taking each value from the matching
 * commandConsts constant, so the enum follows those constants wherever they change. Because the
 * underlying type is byte, each constant has to fit in 0 to 255.
 */
namespace Clients
{
    /// <summary>
    /// Commands of the SDK connection (byte 0 of a ptSDKCommand packet); the codes of
    /// commandConsts.COMMAND_SDK_*, with 7 for the login.
    /// </summary>
    public enum Command : byte
    {
        Window = packetParser.commandConsts.COMMAND_SDK_WINDOW,
        SwitchCam = packetParser.commandConsts.COMMAND_SDK_CAMERA_SHOW,
        Version = packetParser.commandConsts.COMMAND_SDK_VERSION,
        SetPlayBackSpeed = packetParser.commandConsts.COMMAND_SDK_SET_RECORD_SPEED,
        AddCam = packetParser.commandConsts.COMMAND_SDK_ADD_CAM,
        RemoveCam = packetParser.commandConsts.COMMAND_SDK_REMOVE_CAM,
        OpenView = packetParser.commandConsts.COMMAND_SDK_OPEN_VIEW,
        /// <summary>
        /// The one member given a literal instead of a constant; if any COMMAND_SDK_* constant also
        /// equals 7, its name and Login compare equal.
        /// </summary>
        Login = 7,
        SetPlayTime = packetParser.commandConsts.COMMAND_SDK_SET_PLAY_TIME,
        Play = packetParser.commandConsts.COMMAND_SDK_PLAY,
        GetMacrosList = packetParser.commandConsts.COMMAND_SDK_GET_MACROS_LIST,
        GetUserEvents = packetParser.commandConsts.COMMAND_SDK_GET_USER_EVENTS,
        RaiseUserEvent = packetParser.commandConsts.COMMAND_SDK_RAISE_USER_EVENT,
        GetTime = packetParser.commandConsts.COMMAND_SDK_GET_TIME,
        SetTime = packetParser.commandConsts.COMMAND_SDK_SET_TIME,
        RaiseUserEventByMacrosName = packetParser.commandConsts.COMMAND_SDK_RAISE_USER_EVENT_BY_MACROSNAME,
        PTZPosition = packetParser.commandConsts.COMMAND_SDK_PTZ_POSITION,
    }
}
