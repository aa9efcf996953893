using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>The picture settings of the cameras (property "picture settings" of a camera).</summary>
	public class НастройкиКамерыДиалог : ДиалогСГистограммой
	{
		public НастройкиКамерыДиалог(НастройкаИзображенияКамеры[] настройки) : base(настройки)
		{
			label_Text.Text = "Настройки изображения";
		}
	}
}
