namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The parameters of a Garnelio camera the client reads and writes (the camera's settings
    /// "garnelio.[параметр]" under its input).
    /// </summary>
    public enum GARNELIO_CAM_PARAMETER
    {
        cpWIDTH,
        cpHEIGHT,
        cpAUTO_EXPOSITION,
        cpEXPOSURE_PRIORITY,
        cpSHORT_EXPOSURES,
        cpBLC,
        cpEXPOSURE_WINDOW_LEFT,
        cpEXPOSURE_WINDOW_TOP,
        cpEXPOSURE_WINDOW_WIDTH,
        cpEXPOSURE_WINDOW_HEIGHT,
        cpMD_ZONE_SIZE,
        cpMD_MATRIX,
    }
}
