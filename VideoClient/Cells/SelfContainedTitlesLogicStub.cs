/*
 * No-op self-contained titles: Draw does nothing, GetTitleObjectAt returns null, and
 * CaptionSurfaceRect_Height just stores its value.
 */
using DirectDrawUtils;
using Domination.Drawing;
using vi.VideoPanel;
using Surface=DirectDrawUtils.Surface;


namespace Cells
{
	public class SelfContainedTitlesLogicStub : TitleLogicStub, ISelfContainedTitlesLogic
	{
		public void Draw(Surface surface)
		{
		}

		public int CaptionSurfaceRect_Height { get; set; }

		public object GetTitleObjectAt(LocalScreenCoords point)
		{
			return null;
		}
	}
}
