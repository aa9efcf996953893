/*
 * Reports the all-green filter mark for an archive object while its filter exists and is not
 * empty, and no mark otherwise.
 */
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Archive object with an on/off filter: all green while it is played.
	/// </summary>
	public class ДекораторОбъектаСПростымФильтром : ArchiveDecorators
	{
		private readonly IОбъектСФильтром объект;

		public ДекораторОбъектаСПростымФильтром(IОбъектСФильтром объект) : this(объект, Empty) { }

		public ДекораторОбъектаСПростымФильтром(IОбъектСФильтром объект, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.объект = объект;
		}

		public override FilterDecorators FilterDecorators
		{
			get
			{
				var фильтр = объект.ФильтрОбъекта;
				return фильтр == null || фильтр.IsEmpty ? FilterDecorators.Ничего : FilterDecorators.ФильтрВсёЗелёное;
			}
		}
	}
}
