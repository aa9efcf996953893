using System.Collections;
using System.Windows.Forms;
using Domination.Net;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Choosing the export folder of the selected objects (servers, players): on OK the folder
	/// becomes the export path of each of them.
	/// </summary>
	public class ВыборПутиЭкспортаДиалог : ВыборКаталогаДиалог
	{
		private readonly ArrayList объекты;

		public ВыборПутиЭкспортаДиалог(ArrayList объекты, ILogSystem logSystem) : base(logSystem)
		{
			this.объекты = объекты;
			Text = "Папка для экспорта.";
		}

		public override bool Закрыть()
		{
			if (dialogResult == DialogResult.OK)
				foreach (var объект in объекты)
				{
					var сПутём = объект as IОбъектСПутёмЭкспорта;
					if (сПутём != null)
						сПутём.ПутьЭкспорта = new PathString(Путь);
				}
			return base.Закрыть();
		}
	}
}
