/*
 * Values run 0 to 3 by position. The COMMAND_ names are aliases, and AVCAM_CMD_GARNELIO equals
 * SetParam (1).
 */
namespace packetParser {
    public enum AVCAM_CMD {
        GetParam,
        SetParam,
        SaveAll,
        FactoryDefault,
        COMMAND_GET_PARAMETER = GetParam,
        COMMAND_SET_PARAMETER = SetParam,
        COMMAND_SAVE_SETTINGS = SaveAll,
        COMMAND_RESTORE_FACTORY_SETTINGS = FactoryDefault,
        AVCAM_CMD_GARNELIO = SetParam,
    }
}
