using Alrelin.BL.BD.AutoOwners;

namespace Alrelin.Auto.Controls.CarNoCorrection
{
	/// <summary>
	/// CarCorrectionPanel.ChannelTimesChanged: the times the corrected car passed the channels (null when cleared).
	/// </summary>
	public delegate void ChannelTimesChangedHandler(ChannelTime[] channelTimes);
}
