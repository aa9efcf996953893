using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// An IP camera: its sound mark is drawn by the wrapped decorators; this adds the activity mark
	/// while one of the camera's GPIO inputs is closed.
	/// </summary>
	public class ДекораторIPКамеры : CompositeDecorators
	{
		private readonly IPКамера камера;

		public ДекораторIPКамеры(IPКамера камера) : this(камера, Empty) { }

		public ДекораторIPКамеры(IPКамера камера, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.камера = камера;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			var gpio = камера.GPIO;
			if (gpio != null && gpio.InPins != null && System.Linq.Enumerable.Any(gpio.InPins, pin => pin.State == true))
				drawHelper.DrawActivity(node, g);
		}
	}
}
