using Alrelin.Auto.Core;
using Alrelin.BL.BD;
using Alrelin.Common.Core;
using Alrelin.Common.Video;
using Alrelin.DominationWrapper;
using Domination;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.Auto.MyVideo
{
	/// <summary>
	/// The state of a recognizing cell: its recognizer, the camera it is subscribed to (RecStart),
	/// the last result and the car that waits for the next frame as its image.
	/// </summary>
	public abstract partial class CellRecognizedBase
	{
		protected Recognizer _recognizer;
		private HOST _subscrHost;
		private int _subscrCamIndex;
		private ISubscriber _subscr;
		private IImageDispatcher6 _imageDisp;
		private bool _correctSubscribe;
		private RecogResultBase _recogResult;
		private CarDescription _waitedImageCarDsc;
		private readonly object _waitedCarLock = new object();
		private readonly Config _config = ConfigManager.Instance.Current;

		protected CellRecognizedBase(ref CellParam param)
			: base(ref param)
		{
		}
	}
}
