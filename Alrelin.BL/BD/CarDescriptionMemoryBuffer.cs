/*
 * Keeps an in-memory list of car descriptions whose images are held as encoded streams instead of
 * bitmaps, and rebuilds full descriptions with fresh bitmaps on request. Each entry owns a field
 * copy of the added description, so the caller keeps its own object and images. Lookups and
 * removals by carId scan from the newest entry, so when an id was added twice the latest one wins.
 * Every member locks on the list itself.
 */
using System;
using System.Collections.Generic;

using Alrelin.AppFramework.Core.Lock;

namespace Alrelin.BL.BD
{
	public class CarDescriptionMemoryBuffer
	{
		List<CarDescriptionCompressor> _list;

		class CarDescriptionCompressor
		{
			System.IO.MemoryStream carStream;
			System.IO.MemoryStream carNoStream;
			public CarDescription carDescription;

			/// <summary>
			/// A null image leaves its stream null, and ToCarDescription then leaves that image
			/// null in the rebuilt description.
			/// </summary>
			public CarDescriptionCompressor(CarDescription dsc)
			{
				carDescription = dsc.FieldsCopy();
				
				if (dsc.carImage != null)
					carStream = StoreImagesDispatcher.SaveBitmapToStream(dsc.carImage, false);

				if (dsc.carNoImage != null)
					carNoStream = StoreImagesDispatcher.SaveBitmapToStream(dsc.carNoImage, true);
			}

			public CarDescription ToCarDescription()
			{
				CarDescription res = carDescription.FieldsCopy();
				if (carStream != null)
				{				
					// The decoded bitmap is copied into a new Bitmap before it is disposed, so the
					// returned image does not depend on the stream staying open.
					using (System.Drawing.Image image = new System.Drawing.Bitmap(carStream))
					{
						res.carImage = new System.Drawing.Bitmap(image);
					}
				}

				if (carNoStream != null)
				{
					using (System.Drawing.Image image = new System.Drawing.Bitmap(carNoStream))
					{
						res.carNoImage = new System.Drawing.Bitmap(image);
					}
				}

				return res;
			}

			/// <summary>
			/// Releases the stored copy and closes both streams; call it only when the entry is
			/// removed, since ToCarDescription reads them.
			/// </summary>
			public void Dispose()
			{
				carDescription.Release();

				if (carNoStream != null) carNoStream.Close();
				if (carStream != null) carStream.Close();
			}
		}

		public CarDescriptionMemoryBuffer()
		{
			_list = new List<CarDescriptionCompressor>();
		}

		NamedObject _syncRoot = new NamedObject("синхронизация CarDescriptionMemoryBuffer");

		/// <summary>
		/// Добавить описание машины
		/// </summary>
		/// <param name="car"></param>
		public void AddCar(ref CarDescription car)
		{
			lock (_list)
			{
				var c = new CarDescriptionCompressor(car);
				_list.Add(c);
			}
		}

		public CarDescription GetCarById(ulong carId)
		{
			lock (_list)
			{
				for (int i = _list.Count - 1; i >= 0; i--)
				{
					if (_list[i].carDescription.carId == carId)
					{
						return _list[i].ToCarDescription();
					}
				}
			}
			// When nothing matches, a new description with carId 0 and carNo null is returned,
			// which IsEmpty reports as true; the caller owns the result either way.
			return new CarDescription();
		}
		/// <summary>
		/// Удалить по идентификатору машины и освободить память
		/// </summary>
		/// <param name="carId"></param>
		public void DeleteByIndex(ulong carId)
		{
			lock (_list)
			{
				for(int i = _list.Count-1; i>=0; i--)
				{
					if (_list[i].carDescription.carId == carId)
					{
						_list[i].Dispose();
						_list.RemoveAt(i);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Удаление записей по дате: все, кроме тех, чья дата после указаной
		/// </summary>
		/// <param name="lastTime"></param>
		private void DeleteByDate(DateTime lastTime)
		{
			lock (_list)
			{
				for (int i = _list.Count-1; i >=0 ; i--)
				{
					if (_list[i].carDescription.time < lastTime)
					{
						_list[i].Dispose();
						_list.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Удалить все
		/// </summary>
		public void Clear()
		{
			lock (_list)
			{
				int count = _list.Count;
				for (int i = 0; i < count; i++)
				{
					_list[i].Dispose();
				}
				_list.Clear();
			}
		}
	}
}
