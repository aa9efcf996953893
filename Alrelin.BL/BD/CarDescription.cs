using System;
using System.Drawing;

using Alrelin.BL.Global;
using Alrelin.BL.BD.Users;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.Groups;
using Alrelin.Extentions.Loging;
using Alrelin.BL.Exeptions;

namespace Alrelin.BL.BD
{
	/// <summary>
	/// Эта структура используется для передачи данносей от сервера к клиенту
	/// </summary>
	public class CarDescription : IDisposable
	{
		public delegate void CarDescriptionHandler(ref CarDescription description);

		/// <summary>
		/// Уникальны номер машины для программ, собирающих статистику по загруженным изображениям 
		/// </summary>
		public UInt64 carId;
		public string carNo;
		public DateTime time;
		public DateTime timeOnLocalComputer;

		public int carDirection;
		/// <summary>
		/// Upward travel is -1 and downward +1; DirectionError (100) lies outside that range so it
		/// cannot be mistaken for a real direction.
		/// </summary>
		public const int DirectionUp = -1;
		public const int DirectionDown = 1;
		public const int DirectionNone = 0;
		public const int DirectionError = 100;		// Ошибка при корректировке, машина не найдена, но номер то сохранился

		public string channelName;
		public Bitmap carImage;
		public Bitmap carNoImage;
		public Access access;
		public string carInfo;
		public int recognitionWeight;

		public int channelIndex;
		public int speed;
		public bool alert;
		public bool flag;

		private int _counter;
		private NamedObject _sync;

	    public GroupDescription groupDescription;
				
		/// <summary>
		/// Stored plates have the form "number|region"; an unrecognised plate is just the
		/// separator, which splits into two empty parts.
		/// </summary>
		public const char CarNoSeparator = '|';
		public const string CarNoSeparatorInString = "|";
		public const char CarNoUnknownSymbol = '*';

		/// <summary>
		/// Иказывается, если машину не удалось распознать
		/// Это в БД
		/// </summary>
		public const string unknownCarNo = "|";
		/// <summary>
		/// Иказывается, если машину не удалось распознать
		/// Это в обертке
		/// </summary>
		public const string unkPrintableName = "неопознан";

		public const string EmptyStr = "_empty_!";
		public const int UserAckCar = 1;
		public const int MinCarNoLenght = 5;
		public const int MinCarNoRegionLenght = 2;
		public const int MinCarNoFullLenght = 8;
		public const int MinCarNoFullLenghtSquared = 6;

		public string CarNo
		{
			// An empty first part is shown as the unknown name; a null carNo throws inside and
			// falls back to PrintableName.
			get
			{
				try
				{
					string res = carNo.Split(CarNoSeparator)[0];
					if (res == "")
						return unkPrintableName;
					else
						return res;
				}
				catch { return this.PrintableName; }
			}
		}
		public bool IsAddedToDatabase
		{
			get
			{
				return carId != 0;
			}
		}
		public string Region
		{
			get
			{
				try
				{
					string[] strs = carNo.Split(CarNoSeparator);
					return strs[1];
				}
				catch { return null; }
			}
		}
		/// <summary>
		/// true, если машина не распознана
		/// </summary>
		public bool IsUnidentified
		{
			get
			{
				if (this.carNo == unknownCarNo)
					return true;

				return false;
			}
		}

		public bool IsUncorrect
		{
			get
			{
				// Order matters: the null check comes before any Split, and Region must be
				// non-null before its Length is read.
				return this.carNo == null
					|| this.carNo.IndexOf(CarNoUnknownSymbol) != -1
					|| this.IsUnidentified
					|| this.Region == null
					|| this.CarNo.Length < 5
					|| this.Region.Length < 2;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return carNo == null && carId == 0;
			}
		}

		public bool IsEmptyDate
		{
			get
			{
				return carNo == null && time == DateTime.MinValue && timeOnLocalComputer == DateTime.MinValue;
			}
		}

		public string PrintableName
		{
			get
			{
				if (this.IsUnidentified)
					return unkPrintableName;
				return this.carNo;
			}
		}

		public string PrintableDirection
		{
			get
			{
				return DataBaseConverter.DirectionToRus(this.carDirection);
			}
		}

		#region Ref Counter
		/// <summary>
		/// A count of zero means the object has already been released; reviving it is refused.
		/// </summary>
		public void AddRef()
		{
			using (TimedLock.Lock(this._sync))
			{
				if (this.disposed || this._counter == 0)
					throw new Exception("Недопустимый AddRef");
				this._counter++;
			}
		}

		public void Release()
		{
			using (TimedLock.Lock(this._sync))
			{
				// The last Release disposes the images; extra Release calls push the counter below
				// zero and call Dispose again, which has no further effect.
				this._counter--;
				if (this._counter < 1)
					this.Dispose();
			}
		}
		#endregion
		public void ReleaseOrigin()
		{
			Release();
		}

		public bool Disposed
		{
			get { return disposed; }
		}

		#region Конструкторы

		/// <summary>
		/// The constructor takes the first reference, so the creator owns one Release.
		/// </summary>
		public CarDescription()
		{
			_counter = 1;
			_sync = new NamedObject("Синхронизация CarDescription");
			leakDetector = new Sentinel(this);
		}

		/// <summary>
		/// Получение копии только необходимых полей CarDesctiption
		/// </summary>
		/// <returns></returns>
		public CarDescription FieldsCopy()
		{
			// The copy starts with its own counter of 1 and no images; the caller becomes
			// responsible for releasing it.
			CarDescription res = new CarDescription();
			// carImage carNoImage не копируются, так как их можно получить из хранилища изображений по carId
			res.access = this.access;
			res.carDirection = this.carDirection;
			res.carId = this.carId;
			res.carNo = this.carNo;
			res.channelName = this.channelName;
			res.time = this.time;
			res.timeOnLocalComputer = this.timeOnLocalComputer;
			res.carInfo = this.carInfo;
			res.channelIndex = this.channelIndex;
			res.recognitionWeight = this.recognitionWeight;
			res.speed = this.speed;
			res.groupDescription = this.groupDescription;
			res.alert = this.alert;

			res.disposed = false;

			return res;
		}


		/// <summary>
		/// Проверяет, что номер машины содержит обе части: "номер" и "регион" достаточной длины
		/// </summary>
		/// <param name="carNo">Номер машины. Вида: "14тя17*12".</param>
		/// <returns></returns>
		/// <remarks>Используется, если в программе какие-либо действия с номером машины.</remarks>
		public static bool IsNumberFull(string carNo)
		{
			if (carNo == null)
				return false;
			int index = carNo.IndexOf(CarNoSeparator);
			if (index == -1)
				return false;

			try
			{
				string firstPart = carNo.Substring(0, index);
				string secondPart = carNo.Substring(index + 1);
				// Example: "14тя17|12" has a 6-symbol first part and a 2-symbol region, so it is
				// full; "ab|12" has only 2 symbols before the separator and fails.
				return firstPart.Length >= Constants.CarNoMinSymbols && firstPart != unkPrintableName
					&& secondPart.Length >= Constants.CarNoRegionMinSymbols;
			}
			catch { return false; }
		}

		/// <summary>
		/// Разваливает номер машины на две части: "номер" и "регион"
		/// </summary>
		/// <param name="carNo">Номер машины. Вида: "14тя17*12".</param>
		/// <returns>Первая часть 
		///	или null, если номер не распознается</returns>
		/// <remarks>Используется, если в программе какие-либо действия с номером машины.</remarks>
		public static string GetCarNoFirstPart(string carNo)
		{
			if (carNo == null) return null;

			int index = carNo.IndexOf(CarNoSeparator);
			// With no separator the whole string counts as the first part, while the second part
			// is null.
			if (index == -1) return carNo;

			try { return carNo.Substring(0, index); }
			catch { return null; }
		}

		/// <summary>
		/// Разваливает номер машины на две части: "номер" и "регион"
		/// </summary>
		/// <param name="carNo">Номер машины. Вида: "14тя17*12".</param>
		/// <returns>Вторая часть или null, если номер не распознается</returns>
		/// <remarks>Используется, если в программе какие-либо действия с номером машины.</remarks>
		public static string GetCarNoSecondPart(string carNo)
		{
			if (carNo == null) return null;

			int index = carNo.IndexOf(CarNoSeparator);
			if (index == -1) return null;

			try { return carNo.Substring(index + 1); }
			catch { return null; }
		}

		/// <summary>
		/// Проверяет, распознан ли номер полностью. True, если распознан
		/// </summary>
		/// <param name="carNo"></param>
		/// <returns></returns>
		public static bool IsNumberCorrect(string carNo)
		{
			bool isFull = IsNumberFull(carNo);
			bool noStars = carNo != null && carNo.IndexOf('*') == -1;

			return isFull && noStars;
		}

		/// <summary>
		/// Возвращает TRUE, если машина нераспознана
		/// </summary>
		/// <param name="carNo"></param>
		/// <returns></returns>
		public static bool IsNumberUnknown(string carNo)
		{
			return carNo == unknownCarNo || carNo == unkPrintableName;
		}

		#endregion
		private class Sentinel
		{
			CarDescription _owner;
			public Sentinel(CarDescription owner)
			{
				_owner = owner;
			}
			/// <summary>
			/// The finalizer logs only when both images were still attached, meaning Dispose was
			/// never reached for this object.
			/// </summary>
			~Sentinel()
			{
				if (_owner.carImage != null && _owner.carNoImage != null)
					Log.AddString("Undisposed CarDescription");
			}
		}
		
		private bool disposed = false;
		private Sentinel leakDetector;

		public void Dispose()
		{
			// Images are nulled after disposal so that repeated Dispose calls are harmless.
			if (carImage != null)
			{
				carImage.Dispose();
				carImage = null;
			}

			if (carNoImage != null)
			{
				carNoImage.Dispose();
				carNoImage = null;
			}
			leakDetector = null;

			disposed = true;
		}
	}
}
