/*
 * Draws the activity mark on an audio input's tree node when that object is the sound manager's
 * active channel. The wrapped decorators draw first.
 */
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Marks the audio input whose sound is played now (the sound manager's active channel).
	/// </summary>
	public class ДекораторАктивностиАудиоустройства : CompositeDecorators
	{
		private readonly IАудиоустройство звук;

		public ДекораторАктивностиАудиоустройства(IАудиоустройство звук) : this(звук, Empty) { }

		public ДекораторАктивностиАудиоустройства(IАудиоустройство звук, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.звук = звук;
		}

		/// <summary>
		/// A missing server, system objects or sound manager counts as inactive. Only the same
		/// instance matches, not an equal one.
		/// </summary>
		internal static bool Активен(IАудиоустройство звук)
		{
			if (звук == null || звук.Сервер == null || звук.Сервер.СистемныеОбъекты == null)
				return false;
			var менеджер = звук.Сервер.СистемныеОбъекты.SoundManager;
			return менеджер != null && ReferenceEquals(менеджер.АктивныйАудиоКанал, звук);
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			if (Активен(звук))
				drawHelper.DrawActivity(node, g);
		}
	}
}
