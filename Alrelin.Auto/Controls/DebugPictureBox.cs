/*
 * A PictureBox that logs and swallows any ArgumentException thrown while painting, while other
 * exceptions still propagate.
 */
using System;

namespace Alrelin.Auto.Controls
{
	public class DebugPictureBox : System.Windows.Forms.PictureBox
	{
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				base.OnPaint(e);
			}
			catch (ArgumentException er)
			{
				Alrelin.Extentions.Loging.Log.AddLog(er);
			}
		}
	}
}
