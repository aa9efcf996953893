namespace packetParser {
    /// <summary>
    /// No values are given, so the codes depend on declaration order; add new commands only at the
    /// end.
    /// </summary>
    public enum AVCAM_CMD {
        GetParam,
        SetParam,
        SaveAll,
        FactoryDefault
    }
}
