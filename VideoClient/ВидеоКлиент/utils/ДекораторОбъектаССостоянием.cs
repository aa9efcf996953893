using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Crosses out an object that is off; draws the decorators it wraps first.
	/// </summary>
	public class ДекораторОбъектаССостоянием : CompositeDecorators
	{
		private readonly IОбъектССостоянием объект;

		public ДекораторОбъектаССостоянием(IОбъектССостоянием объект) : this(объект, Empty) { }

		public ДекораторОбъектаССостоянием(IОбъектССостоянием объект, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.объект = объект;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			if (объект.Состояние == ВклВыклType.Выкл)
				drawHelper.DrawX(node, g);
		}
	}
}
