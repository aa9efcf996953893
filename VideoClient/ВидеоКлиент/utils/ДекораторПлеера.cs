using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A server in the archive view: all green while anything of it is played.
	/// </summary>
	public class ДекораторПлеера : ArchiveDecorators
	{
		private readonly Плеер плеер;

		public ДекораторПлеера(Плеер плеер) : this(плеер, Empty) { }

		public ДекораторПлеера(Плеер плеер, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.плеер = плеер;
		}

		public override FilterDecorators FilterDecorators
		{
			get { return плеер.НиНаЧтоНеПодписаны() ? FilterDecorators.Ничего : FilterDecorators.ФильтрВсёЗелёное; }
		}
	}
}
