using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A server of the project: crossed out while the connection is down, marked as a gateway while
	/// it carries tunnels.
	/// </summary>
	public class ДекораторСервера : CompositeDecorators
	{
		private readonly Сервер сервер;

		public ДекораторСервера(Сервер сервер) : this(сервер, Empty) { }

		public ДекораторСервера(Сервер сервер, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.сервер = сервер;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			if (!сервер.Готов)
				drawHelper.DrawX(node, g);
			else if (сервер.Версия.IsSupportTunneling && сервер.TunnelStatistic.Tunnels > 0)
				drawHelper.DrawTunnel(node, g);
		}
	}
}
