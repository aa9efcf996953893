/*
 * No-op overlay titles: Draw_NoSignal always returns false and the other draws do nothing.
 */
namespace Cells
{
	public class OverlayTitlesLogicStub : TitleLogicStub, IOverlayTitlesLogic
	{
		public bool Draw_NoSignal()
		{
			return false;
		}

		public void Draw_Rec()
		{
		}

		public void Draw_FrameOnDemand()
		{
		}

		public void Draw_Titles_Time_Date()
		{
		}
	}
}
