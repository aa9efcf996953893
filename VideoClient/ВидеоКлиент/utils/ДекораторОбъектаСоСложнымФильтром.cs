using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Archive object whose parts are played one by one: all green when all are, red with green
	/// when only the chosen ones are.
	/// </summary>
	public class ДекораторОбъектаСоСложнымФильтром : ArchiveDecorators
	{
		private readonly IОбъектСоСложнымФильтром объект;

		public ДекораторОбъектаСоСложнымФильтром(IОбъектСоСложнымФильтром объект) : this(объект, Empty) { }

		public ДекораторОбъектаСоСложнымФильтром(IОбъектСоСложнымФильтром объект, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.объект = объект;
		}

		public override FilterDecorators FilterDecorators
		{
			get
			{
				var фильтр = объект.ФильтрОбъекта;
				if (фильтр == null)
					return FilterDecorators.Ничего;
				switch ((ФильтрСложныйEnum)фильтр)
				{
					case ФильтрСложныйEnum.Всё:
						return FilterDecorators.ФильтрВсёЗелёное;
					case ФильтрСложныйEnum.Выбранные:
						return FilterDecorators.ФильтрЧастьКрасный | FilterDecorators.ФильтрЧастьЗелёный;
					default:
						return FilterDecorators.Ничего;
				}
			}
		}
	}
}
