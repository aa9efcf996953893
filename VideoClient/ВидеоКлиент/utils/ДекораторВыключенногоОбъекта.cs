/*
 * Tree-node decorator that first runs whatever otherDecorators draw and then draws an X over the
 * node with drawHelper.DrawX. The state object passed to the constructor is not kept.
 */
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	public class ДекораторВыключенногоОбъекта : Decorators
	{
		private Decorators otherDecorators;

		public ДекораторВыключенногоОбъекта(IОбъектССостоянием объектССостоянием, Decorators otherDecorators)
		{
			this.otherDecorators = otherDecorators;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			otherDecorators.Draw(node, g, drawHelper);
			drawHelper.DrawX(node, g);
		}
	}
}
