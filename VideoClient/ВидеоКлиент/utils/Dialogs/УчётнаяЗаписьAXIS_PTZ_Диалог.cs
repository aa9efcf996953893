using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>The account the client's AXIS Media Control uses for the camera's PTZ.</summary>
	public class УчётнаяЗаписьAXIS_PTZ_Диалог : УчётнаяЗаписьДиалогBase
	{
		public УчётнаяЗаписьAXIS_PTZ_Диалог(IPКамера[] камеры, ILogSystem logSystem, IДиалогManager диалогManager)
			: base(камеры, logSystem, диалогManager)
		{
			label_Text.Text = "Учётная запись PTZ (AXIS)";
		}

		protected override УчётнаяЗаписьBase учётнаяЗапись(IPКамера камера)
		{
			return камера.Настройки_AXIS_Media_Control.УчётнаяЗаписьAXIS_PTZ;
		}
	}
}
