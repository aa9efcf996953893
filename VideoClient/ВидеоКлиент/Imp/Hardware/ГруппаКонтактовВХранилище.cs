/*
 * Holds the contacts of a stored device as a CollectionBase of НовыйКонтакт and exposes them by
 * index and as a bitmask with one bit per contact number; Dispose disposes each contact and
 * empties the list.
 */
using System;
using System.Collections;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
	public class ГруппаКонтактовВХранилище : CollectionBase, IDisposable, IГруппаКонтактов
	{
		private IODevicesВХранилище ioDevices;

		public ГруппаКонтактовВХранилище(IODevicesВХранилище ioDevices)
		{
			this.ioDevices = ioDevices;
		}

		public IКонтакт this[int index]
		{
			get { return (НовыйКонтакт)List[index]; }
		}

		public uint МаскаКонтактов
		{
			get
			{
				uint маска = 0;
				foreach (НовыйКонтакт el in this)
					маска |= (1u << el.ПорядковыйНомер);
				return маска;
			}
		}

		public void добавитьКонтакт(НовыйКонтакт контакт)
		{
			List.Add(контакт);
		}

		#region IDisposable Members

		public void Dispose()
		{
			foreach (НовыйКонтакт el in this)
				el.Dispose();
			List.Clear();
		}

		#endregion

	}
}
