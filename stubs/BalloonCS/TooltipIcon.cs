// Stand-in for BalloonCS.TooltipIcon (the BalloonCS library is outside code): the icon in a balloon's title.
namespace BalloonCS
{
	public enum TooltipIcon
	{
		None = 0,
		Info = 1,
		Warning = 2,
		Error = 3,
	}
}
