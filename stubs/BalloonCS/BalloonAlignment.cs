// Stand-in for BalloonCS.BalloonAlignment (the BalloonCS library is outside code): the side of
// its control where a message balloon points.
namespace BalloonCS
{
	public enum BalloonAlignment
	{
		Left,
		Right,
	}
}
