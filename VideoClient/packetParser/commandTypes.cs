/*
 * Gives the SDK command bytes names whose values come from commandConsts, so a byte cast to
 * commandTypes prints as its SDK command name, and changing a constant in commandConsts changes
 * the value here too.
 */
namespace packetParser
{
    /// <summary>
    /// SDK command codes as the client's SDK link names them in its replies ("sdk command=N");
    /// the numbers are those of commandConsts.COMMAND_SDK_*.
    /// </summary>
    public enum commandTypes : byte
    {
        /// <summary>
        /// If two members took the same commandConsts value they would become aliases, and ToString
        /// could show either name for that code.
        /// </summary>
        SDK_COMMAND_SHOWFORM = commandConsts.COMMAND_SDK_WINDOW,
        SDK_COMMAND_ADDREMOVECAMERA = commandConsts.COMMAND_SDK_CAMERA_SHOW,
        SDK_COMMAND_SETRECORDSPEED = commandConsts.COMMAND_SDK_SET_RECORD_SPEED,
        SDK_COMMAND_ADDCAM = commandConsts.COMMAND_SDK_ADD_CAM,
        SDK_COMMAND_REMOVECAM = commandConsts.COMMAND_SDK_REMOVE_CAM,
        SDK_COMMAND_OPENVIEW = commandConsts.COMMAND_SDK_OPEN_VIEW,
        SDK_COMMAND_SETPLAYDATE = commandConsts.COMMAND_SDK_SET_PLAY_TIME,
        SDK_COMMAND_PLAY = commandConsts.COMMAND_SDK_PLAY,
        SDK_COMMAND_GETMACROSLIST = commandConsts.COMMAND_SDK_GET_MACROS_LIST,
        SDK_COMMAND_GETUSEREVENTS = commandConsts.COMMAND_SDK_GET_USER_EVENTS,
        SDK_COMMAND_RAISEUSEREVENT = commandConsts.COMMAND_SDK_RAISE_USER_EVENT,
        SDK_COMMAND_GETTIME = commandConsts.COMMAND_SDK_GET_TIME,
        SDK_COMMAND_SETTIME = commandConsts.COMMAND_SDK_SET_TIME,
        SDK_COMMAND_RAISEUSEREVENTBYMACROSNAME = commandConsts.COMMAND_SDK_RAISE_USER_EVENT_BY_MACROSNAME,
        SDK_COMMAND_SETPTZPOSITION = commandConsts.COMMAND_SDK_PTZ_POSITION,
    }
}
