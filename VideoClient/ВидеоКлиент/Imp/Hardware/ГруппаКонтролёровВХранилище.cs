/*
 * Keeps a storage group's controllers in the CollectionBase list. It finds one by ordinal number
 * with a linear scan, and Dispose disposes each one before clearing the list.
 */
using System;
using System.Collections;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
	public class ГруппаКонтролёровВХранилище : CollectionBase, IГруппаКонтроллёров
	{
		private IODevicesВХранилище ioDevicesВХранилище;

		public ГруппаКонтролёровВХранилище(IODevicesВХранилище ioDevicesВХранилище)
		{
			this.ioDevicesВХранилище = ioDevicesВХранилище;
		}

		public void добавитьКонтролёр(НовыйКонтролёр контролёр)
		{
			List.Add(контролёр);
		}

		public IIODevices IODevices
		{
			get { return ioDevicesВХранилище; }
		}

		/// <summary>
		/// Linear search by ordinal number; returns null when absent.
		/// </summary>
		public IКонтроллёр this[int адрес]
		{
			get
			{
				// The first item whose ПорядковыйНомер matches wins, so a duplicate number hides
				// later entries; an empty list gives null.
				foreach (IКонтроллёр el in this.List)
				{
					if (el.ПорядковыйНомер == адрес)
						return el;
				}
				return null;
			}
		}

		public void создатьКонтроллёр(int адрес, vi.ТипИсточникаEnum тип)
		{
		}

		#region IDisposable Members

		public void Dispose()
		{
			// The foreach casts every item to НовыйКонтролёр, which is the only type
			// добавитьКонтролёр puts in the list.
			foreach (НовыйКонтролёр el in this)
				el.Dispose();
			List.Clear();
		}

		#endregion

	}
}
