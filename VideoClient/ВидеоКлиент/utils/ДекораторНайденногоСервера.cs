using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A server found in the network and not in the project: the found mark.
	/// </summary>
	public class ДекораторНайденногоСервера : CompositeDecorators
	{
		private readonly НайденныйСервер сервер;

		public ДекораторНайденногоСервера(НайденныйСервер сервер) : this(сервер, Empty) { }

		public ДекораторНайденногоСервера(НайденныйСервер сервер, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.сервер = сервер;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			drawHelper.DrawFound(node, g);
		}
	}
}
