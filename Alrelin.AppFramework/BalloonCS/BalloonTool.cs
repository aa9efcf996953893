/*
 * Derives from NativeWindow and adds nothing beyond a parameterless constructor.
 */
using System.Windows.Forms;
namespace Alrelin.AppFramework.BalloonCS
{
	class BalloonTool : NativeWindow
	{
		public BalloonTool()
			: base()
		{
		}
	}
}
