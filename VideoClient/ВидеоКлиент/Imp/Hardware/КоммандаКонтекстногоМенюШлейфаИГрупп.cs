using System;
using System.Collections;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// An arm/disarm command of a loop or a group of loops. It carries the number of its loop or
	/// group; композиция, when set, holds the numbers of several groups of one panel, which then
	/// get the command at once.
	/// </summary>
	public class КоммандаКонтекстногоМенюШлейфаИГрупп : КоммандаКонтекстногоМеню
	{
		public readonly int номер;
		public ArrayList композиция;

		public КоммандаКонтекстногоМенюШлейфаИГрупп(string название, EventHandler обработчик, int index, int номер)
			: base(название, обработчик, index)
		{
			this.номер = номер;
		}

	}
}
