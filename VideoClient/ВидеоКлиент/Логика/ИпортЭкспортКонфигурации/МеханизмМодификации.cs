/*
 * Renumbers cameras when configuration settings are imported or exported, using a table whose
 * entry i holds the new number for camera i. перенаправлениеКамеры rewrites a byte camera number
 * in place. модификация rewrites the number after the video.input.[ prefix of a setting name.
 * Numbers outside the table stay unchanged, and отбросить is always false.
 */
using System;

namespace ВидеоКлиент.Логика.ИпортЭкспортКонфигурации
{
	public class МеханизмМодификации
	{
		int[] перенаправлениеКамер;

		public МеханизмМодификации(int[] перенаправлениеКамер)
		{
			this.перенаправлениеКамер = перенаправлениеКамер;
		}


		public void перенаправлениеКамеры(ref byte номерКамеры)
		{
			if (номерКамеры >= 0 && номерКамеры < перенаправлениеКамер.Length)
			{
				if (перенаправлениеКамер[номерКамеры] != номерКамеры)
				{
					номерКамеры = (byte)перенаправлениеКамер[номерКамеры];
				}
			}
		}
		
		
		public void модификация(ref string настройка, ref string значение, out bool отбросить)
		{
			отбросить = false;
			if (настройка.StartsWith("video.input.["))
			{
				string номерКамерыСтрока = string.Empty;
				int i = "video.input.[".Length;
				for ( ; i < настройка.Length; i++)
				{
					char ch = настройка[i];
					if (!Char.IsNumber(ch))
					{
						break;
					}
					номерКамерыСтрока += ch.ToString();
				}
				int номерКамеры = 0;
				try
				{
					// With the table {0, 3}, video.input.[1].x becomes video.input.[3].x. If no
					// digits follow the bracket, Parse throws and the setting is left unchanged.
					номерКамеры = Int32.Parse(номерКамерыСтрока);
				}
				catch(Exception){ return; }
				if (номерКамеры >= 0 && номерКамеры < перенаправлениеКамер.Length)
				{
					if (перенаправлениеКамер[номерКамеры] != номерКамеры)
					{
						настройка = "video.input.[" + перенаправлениеКамер[номерКамеры] + настройка.Substring(i);
					}
				}
			}
		}
	}
}
