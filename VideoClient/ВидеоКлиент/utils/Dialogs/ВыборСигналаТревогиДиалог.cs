using System.Collections;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Choosing the alarm sound (a .wav file) of the selected objects: on OK the file becomes the
	/// alarm signal of each of them.
	/// </summary>
	public class ВыборСигналаТревогиДиалог : ВыборWavФайлаДиалог
	{
		private readonly ArrayList объекты;

		public ВыборСигналаТревогиДиалог(ArrayList объекты, ILogSystem logSystem) : base(logSystem)
		{
			this.объекты = объекты;
		}

		protected override void OnOK()
		{
			foreach (var объект in объекты)
			{
				var оповещатель = объект as IОбъектСОповещением;
				if (оповещатель != null)
					оповещатель.СигналTревоги = FileName;
			}
			base.OnOK();
		}
	}
}
