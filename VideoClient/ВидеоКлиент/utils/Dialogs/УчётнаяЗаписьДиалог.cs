using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>The account the server uses to reach the IP cameras.</summary>
	public class УчётнаяЗаписьДиалог : УчётнаяЗаписьДиалогBase
	{
		public УчётнаяЗаписьДиалог(IPКамера[] камеры, ILogSystem logSystem, IДиалогManager диалогManager)
			: base(камеры, logSystem, диалогManager)
		{
			label_Text.Text = "Учётная запись на камере";
		}

		protected override УчётнаяЗаписьBase учётнаяЗапись(IPКамера камера)
		{
			return камера.УчётнаяЗапись;
		}
	}
}
