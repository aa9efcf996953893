using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// An archive camera whose own sound is played too: the green part of its filter marks.
	/// </summary>
	public class ДекораторЗвукаНаКамереВПлеере : ArchiveDecorators
	{
		private readonly IКамераСоЗвуком камера;

		public ДекораторЗвукаНаКамереВПлеере(IКамераСоЗвуком камера) : this(камера, Empty) { }

		public ДекораторЗвукаНаКамереВПлеере(IКамераСоЗвуком камера, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.камера = камера;
		}

		public override FilterDecorators FilterDecorators
		{
			get
			{
				var звук = камера.Аудиовход as IОбъектСФильтром;
				if (звук == null || звук.ФильтрОбъекта == null || звук.ФильтрОбъекта.IsEmpty)
					return FilterDecorators.Ничего;
				return FilterDecorators.ФильтрЗвукаНаКамереЗелёный;
			}
		}
	}
}
