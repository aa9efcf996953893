/*
 * Draws extra marks on tree nodes through a decorator chain. Empty is the do-nothing end of the
 * chain. CompositeDecorators passes drawing to the decorators it wraps. ArchiveDecorators first
 * lets the wrapped chain draw, then has DecoratorsDrawHelper draw its filter marks.
 */
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using System.Drawing;

namespace ВидеоКлиент.utils
{
	public class Decorators
	{
		public static readonly Decorators Empty = new Decorators();

		/// <summary>
		/// The constructor is protected, so instances come only from Empty or from subclasses.
		/// </summary>
		protected Decorators()
		{
		}

		public virtual void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
		}
	}

	public class CompositeDecorators : Decorators
	{
		/// <summary>
		/// The wrapped chain is used unchecked by Draw, so Empty rather than null ends a chain.
		/// </summary>
		private Decorators otherDecorators;

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			otherDecorators.Draw(node, g, drawHelper);
		}

		protected CompositeDecorators(Decorators otherDecorators)
		{
			this.otherDecorators = otherDecorators;
		}
	}

	public abstract class ArchiveDecorators : CompositeDecorators
	{
		public ArchiveDecorators(Decorators otherDecorators)
			: base(otherDecorators)
		{
		}

		public abstract FilterDecorators FilterDecorators { get; }

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			base.Draw(node, g, drawHelper);
			drawHelper.DrawFilters(node, g, FilterDecorators);
		}
	}
}
