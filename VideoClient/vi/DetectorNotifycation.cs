/*
 * Three modes numbered 0 to 2; default(DetectorNotifycation) is Выкл.
 */
namespace vi
{
    public enum DetectorNotifycation
    {
        Выкл,
        UDP,
        TCP,
    }
}
