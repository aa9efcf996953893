/*
 * Four behaviours numbered 0 to 3: disable, enable, hide, show.
 */
namespace vi.ControlsBehavior
{
    public enum SlaveBehaviorType
    {
        Disable = 0,
        Enable = 1,
        Hide = 2,
        Show = 3,
    }
}
