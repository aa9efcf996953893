using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A server reached through another server's tunnel: the found mark and the tunnel mark.
	/// </summary>
	public class TunneledServerDecorator : ДекораторНайденногоСервера
	{
		public TunneledServerDecorator(TunneledServer server) : base(server) { }

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			drawHelper.DrawTunnel(node, g);
		}
	}
}
