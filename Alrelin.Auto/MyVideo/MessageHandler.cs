using Alrelin.Auto.Core;

namespace Alrelin.Auto.MyVideo
{
    /// <summary>A text message of a video cell (MyCell.Message).</summary>
    public delegate void MessageHandler(ref RecogResult result);
}
