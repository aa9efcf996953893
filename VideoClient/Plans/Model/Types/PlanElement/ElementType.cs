/*
 * Kinds of elements that can be placed on a plan.
 */
namespace Plans.Model.Types.PlanElement
{
    public enum ElementType
    {
        Camera,
        PinInput,
        PinOutput,
        PlanTransition,
    }
}
