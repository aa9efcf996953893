/*
 * Two-valued enumeration with the members Start and Stop.
 */
namespace AxisService
{
    public enum GuardCommand
    {
        Start,
        Stop
    }
}
