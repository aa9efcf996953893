using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>The picture settings the client's decoder applies to the cameras.</summary>
	public class НастройкиДекодераДиалог : ДиалогСГистограммой
	{
		public НастройкиДекодераДиалог(НастройкаИзображенияКамеры[] настройки) : base(настройки)
		{
			label_Text.Text = "Настройки декодера";
		}
	}
}
