namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// How an I/O device group is shown in the object tree: the full device picture (the one
    /// controllers and device lists show).
    /// </summary>
    public enum DisplayingVariants
    {
        Полное = 12,
    }
}
