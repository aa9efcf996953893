/*
 * Extends both view interfaces with a conversion from a video cell to the older ICell2 form.
 */
using Domination.VideoOutput;

namespace Domination
{
    public interface IView3 : IView2, IView
    {
        ICell2 ConvertToOldVersion(IVideoCell cell);
    }
}
