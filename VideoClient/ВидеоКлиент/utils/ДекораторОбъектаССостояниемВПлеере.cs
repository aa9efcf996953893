/*
 * Crosses out an archive object's tree node while its live counterpart is off. The wrapped
 * decorators draw first.
 */
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// An archive object crossed out while its live twin is off.
	/// </summary>
	public class ДекораторОбъектаССостояниемВПлеере : CompositeDecorators
	{
		private readonly IОбъектВДереве объектВРеале;

		public ДекораторОбъектаССостояниемВПлеере(IОбъектВДереве объектВРеале) : this(объектВРеале, Empty) { }

		public ДекораторОбъектаССостояниемВПлеере(IОбъектВДереве объектВРеале, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.объектВРеале = объектВРеале;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			// If the live object has no on/off state, the cast gives null and no cross is drawn.
			var объект = объектВРеале as IОбъектССостоянием;
			if (объект != null && объект.Состояние == ВклВыклType.Выкл)
				drawHelper.DrawX(node, g);
		}
	}
}
