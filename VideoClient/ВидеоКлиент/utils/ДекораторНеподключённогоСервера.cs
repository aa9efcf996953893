using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A server of the project the client is not connected to: crossed out.
	/// </summary>
	public class ДекораторНеподключённогоСервера : CompositeDecorators
	{
		private readonly НеподключённыйСервер сервер;

		public ДекораторНеподключённогоСервера(НеподключённыйСервер сервер) : this(сервер, Empty) { }

		public ДекораторНеподключённогоСервера(НеподключённыйСервер сервер, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.сервер = сервер;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			drawHelper.DrawX(node, g);
		}
	}
}
