using Alrelin.Common.Core;
using Domination;

namespace Alrelin.Auto.Core
{
    /// <summary>
    /// A recognised frame and its result, as Recognizer.ResultCame hands them to the cells.
    /// </summary>
    public delegate void ImageAndResultDelegate(ref ImageInfo2 imageInfo, RecogResultBase result);
}
