using Alrelin.Common.Video;

namespace Alrelin.Auto.MyVideo
{
	/// <summary>
	/// The plates a recognizing cell of the server remembers from its last results (OnResultCame).
	/// </summary>
	public partial class MyCell
	{
		protected const int MaxLastCars = 10;

		private readonly string[] _lastCar = new string[MaxLastCars];

		public MyCell(ref CellParam param)
			: base(ref param)
		{
		}
	}
}
