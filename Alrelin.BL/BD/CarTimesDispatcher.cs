using System;
using System.Collections;
using System.Threading;

using Alrelin.BL.Global;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.Exeptions;

namespace Alrelin.BL.BD
{
	/// <summary>
	/// Карты номерам машин для обработки дубликатов времени
	/// </summary>
	public class CarTimesDispatcher
	{
		/// <summary>
		/// Holds CarDescription entries, each holding one reference from AddRef; removing an entry
		/// means calling Release once.
		/// </summary>
		private IList m_list;					// Список объектов, его обрабатывает этот класс

		public NamedObject SyncRoot 
		{ 
			get { return _lockObj; } 
		}
		private NamedObject _lockObj = new NamedObject("Внутренняя синхронизация CarTimesDispatcher");	// Синхронизация доступа к списку

		#region Конструктор

		public CarTimesDispatcher()
		{
			this.m_list = new ArrayList();
		}

		#endregion

		/// <summary>
		/// Linear search that must be called while _lockObj is held; it returns the first match, so
		/// unidentified cars with the same number give the oldest.
		/// </summary>
		private int GetIndex(string carNumber)
		{
			int count = this.m_list.Count;
			for (int i = 0; i < count; i++)
			{
				if (((CarDescription)this.m_list[i]).carNo == carNumber)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Если заезд с таким номером есть, то возвращается TRUE
		/// </summary>
		/// <param name="carNo"></param>
		/// <returns></returns>
		public bool Exists(string carNo)
		{
			using (TimedLock.Lock(this._lockObj))
				return this.GetIndex(carNo) != -1;
		}

		/// <summary>
		/// Обновить время на выезд
		/// </summary>
		/// <param name="carNumber"></param>
		/// <returns></returns>
		internal bool UpdateTime(string carNumber)
		{
			using (TimedLock.Lock(this._lockObj))
			{
				int ind = this.GetIndex(carNumber);
				if (ind != -1)
				{
					// The entry is written back into the list although CarDescription is a class.
					CarDescription dsc = (CarDescription)this.m_list[ind];
					dsc.timeOnLocalComputer = DateTime.Now;
					this.m_list[ind] = dsc;
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// Вставить характеристики машины
		/// </summary>
		/// <param name="carTime">Характеристики машины</param>
		/// <returns></returns>
		public bool InsertCarNumber(ref CarDescription carTime)
		{
			// Unidentified plates are always added, because their shared placeholder number would
			// otherwise merge different cars.
			using (TimedLock.Lock(this._lockObj))		// Синхронные методы
			{
				if (carTime.IsUnidentified)
				{
					carTime.AddRef();
					this.m_list.Add(carTime);
					return true;
				}

				int index = this.GetIndex(carTime.carNo);
				if (index == -1)
				{
					carTime.AddRef();
					this.m_list.Add(carTime);
					return true;
				}

				// A duplicate is rejected, but a user acknowledgement (speed 1) on it is carried
				// to the stored entry.
				if (carTime.speed == 1)
					((CarDescription)this.m_list[index]).speed = 1;

				return false;
			}
		}

		/// <summary>
		/// Получить время, когда машина заехала
		/// </summary>
		/// <param name="carNumber"></param>
		/// <returns></returns>
		public DateTime GetEnterTime(string carNumber)
		{
			using (TimedLock.Lock(this._lockObj))
			{
				int index = this.GetIndex(carNumber);
				if (index == -1)
					throw new CarNotFoundException();
				return ((CarDescription)this.m_list[index]).time;
			}
		}

		public void ClearFromWastedNumbers(int seconds)
		{
			DateTime curTime = DateTime.Now;
			TimeSpan span = new TimeSpan(0, 0, seconds);

			using (TimedLock.Lock(this._lockObj))
			{
				// An entry expires once more than `seconds` have passed since its last local
				// timestamp; for example, with 30, an entry updated 31 s ago is dropped.
				for (int i = m_list.Count - 1; i >= 0; i--)
				{
					CarDescription numTimes = (CarDescription)m_list[i];
					if (curTime - numTimes.timeOnLocalComputer > span)
					{
						this.m_list.RemoveAt(i);
						numTimes.Release();
					}
				}
			}
		}


		/// <summary>
		/// Вытаскивает из списка машину, которая уже выехала и время на которую сохранения истекло
		/// </summary>
		/// <param name="seconds"></param>
		/// <returns></returns>
		/// <remarks>
		/// Это нужно, чтобы спонтанная запись не появилась, когда нету определенности с
		/// направением машины
		/// </remarks>
		public bool ExtractCar(out CarDescription carTimes, int seconds)
		{
			DateTime curTime = DateTime.Now;
			TimeSpan span = new TimeSpan(0, 0, seconds);
			carTimes = null;

			using (TimedLock.Lock(this._lockObj))
			{
				int count = this.m_list.Count;
				for (int i = 0; i < count; i++)
				{
					CarDescription numTimes = (CarDescription)this.m_list[i];
					
					// Время, когда машина уже выехала
					if (curTime - numTimes.timeOnLocalComputer > span)	// Если заезд закончен
					{
						carTimes = numTimes;

						this.m_list.RemoveAt(i);						// Удалить элемент из кучи

						return true; //ATTENTION! carTimes must be released, else it wont be removed from memory !!!!
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Очистить объект
		/// </summary>
		public void Clear()
		{
			using (TimedLock.Lock(this._lockObj))
			{
				int count = m_list.Count;
				for (int i = count - 1; i >= 0; i--)
					((CarDescription)this.m_list[i]).Release();

				this.m_list.Clear();
			}
		}
	}

}
