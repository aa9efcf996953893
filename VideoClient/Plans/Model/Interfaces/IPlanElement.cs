using System;
using Plans.Model.Types.PlanElement;

namespace Plans.Model.Interfaces
{
    /// <summary>
    /// An object placed on a plan: a camera, an input or output pin, or a passage to another plan,
    /// named by its Uri on a server.
    /// </summary>
    public interface IPlanElement
    {
        string Name { get; }

        ElementType Type { get; }

        Uri Uri { get; set; }

        bool? State { get; set; }
    }
}
