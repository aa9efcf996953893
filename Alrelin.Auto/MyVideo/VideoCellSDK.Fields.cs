using Alrelin.Auto.Controls;

namespace Alrelin.Auto.MyVideo
{
  /// <summary>
  /// The SDK channel control shown in the cell (SetControl) and the working mode kept while it is attached.
  /// </summary>
  public partial class VideoCellSDK
  {
    private SDKChannelInterfaceControl _channelControl;
    private bool _workingMode;
  }
}
