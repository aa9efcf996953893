/*
 * Draws the activity mark on a camera's tree node when the camera's audio input is the active
 * sound channel. It reuses the audio decorator's Активен check, which returns false when the
 * camera has no audio input.
 */
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Marks the camera whose own sound is played now.
	/// </summary>
	public class ДекораторАктивностиЗвукаНаКамере : CompositeDecorators
	{
		private readonly IКамераСоЗвуком камера;

		public ДекораторАктивностиЗвукаНаКамере(IКамераСоЗвуком камера) : this(камера, Empty) { }

		public ДекораторАктивностиЗвукаНаКамере(IКамераСоЗвуком камера, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.камера = камера;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			if (ДекораторАктивностиАудиоустройства.Активен(камера.Аудиовход))
				drawHelper.DrawActivity(node, g);
		}
	}
}
