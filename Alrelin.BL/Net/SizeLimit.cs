/*
 * Limit mode: none (0), by time (1) or by size (2); one member shares the enum's name.
 */
namespace Alrelin.BL.Net
{
    public enum SizeLimit
    {
        None = 0,
        TimeLimit = 1,
        SizeLimit = 2
    }
}
