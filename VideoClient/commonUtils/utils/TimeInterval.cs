using System;

namespace commonUtils
{
	/// <summary>
	/// Closed interval in whole seconds: both ends are included.
	/// </summary>
	public class TimeInterval
	{
		/// <summary>
		/// Минимальная единица измерения - одна секунда
		/// </summary>
		public static readonly TimeSpan СЕКУНДА = TimeSpan.FromSeconds(1);

		/// <summary>
		/// Дата начала
		/// </summary>
		public DateTime начало;

		/// <summary>
		/// Дата конца
		/// </summary>
		public DateTime конец;

		/// <summary>
		/// Возвращает признак того, что данный интервал пустой
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// An interval is empty only when its start is after its end; a one-instant
				// interval holds one second.
				return начало > конец;
			}
		}

		/// <summary>
		/// Создает пустой объект.
		/// </summary>
		public TimeInterval()
		{
			конец = DateTime.MinValue;
			начало = DateTime.MinValue.Add(СЕКУНДА);
		}

		/// <summary>
		/// Создает объект с заданными значениями.
		/// </summary>
		public TimeInterval(DateTime начало, DateTime конец)
		{
			this.начало = начало;
			this.конец = конец;
		}

		public override string ToString()
		{
			return "{ c "
				+ начало
				+ " по "
				+ конец
				+ " }";
		}

		public override bool Equals(object obj)
		{
			TimeInterval другой = obj as TimeInterval;
			if (другой == null)
			{
				return false;
			}
			return другой.начало == начало
				&& другой.конец == конец;
		}

		public override int GetHashCode()
		{
			// XOR of the two hashes, so swapping start and end gives the same hash; Equals still
			// tells them apart.
			return начало.GetHashCode() ^ конец.GetHashCode();
		}


		/// <summary>
		/// Возвращает признак того, что заданная дата 
		/// находится в данном интервале включительно.
		/// </summary>
		public bool Include(DateTime time)
		{
			return time >= начало && time <= конец;
		}

		/// <summary>
		/// Исключает из себя временной интервал excludedInterval
		/// и возвращает массив получившихся после этого временных 
		/// интервалов.
		/// </summary>
		public TimeInterval[] Exclude(TimeInterval excludedInterval)
		{
			if (excludedInterval.IsEmpty)
			{
				TimeInterval[] result = new TimeInterval[1];
				result[0] = this;
				return result;
			}
			if (excludedInterval.начало <= начало && excludedInterval.конец >= конец)
			{
				return new TimeInterval[0];
			}
			TimeInterval i1 = null;
			TimeInterval i2 = null;
			if (Include(excludedInterval.начало))
			{
				// The left piece stops one second before the excluded start, so the boundary
				// instant is left out of the result.
				i1 = new TimeInterval(начало, SafeSubstractSecond(excludedInterval.начало));
			}
			if (Include(excludedInterval.конец))
			{
				i2 = new TimeInterval(SafeAddSecond(excludedInterval.конец), конец);
			}
			// Neither end of the excluded interval falls inside this one, and it does not cover
			// this one, so there is no overlap.
			if (i1 == null && i2 == null)
			{
				TimeInterval[] result = new TimeInterval[1];
				result[0] = this;
				return result;
			}
			if (i1 != null)
			{
				if (!i1.IsEmpty)
				{
					if (i2 != null)
					{
						if (!i2.IsEmpty)
						{
							TimeInterval[] result = new TimeInterval[2];
							result[0] = i1;
							result[1] = i2;
							return result;
						}
						else
						{
							TimeInterval[] result = new TimeInterval[1];
							result[0] = i1;
							return result;
						}
					}
					else
					{
						TimeInterval[] result = new TimeInterval[1];
						result[0] = i1;
						return result;
					}
				}
				else
				{
					if (i2 != null)
					{
						if (!i2.IsEmpty)
						{
							TimeInterval[] result = new TimeInterval[1];
							result[0] = i2;
							return result;
						}
						else
						{
							TimeInterval[] result = new TimeInterval[0];
							return result;
						}
					}
					else
					{
						TimeInterval[] result = new TimeInterval[0];
						return result;
					}
				}
			}
			else
			{
				// Here i1 is null, and since the both-null case has already returned, i2 is set.
				if (!i2.IsEmpty)
				{
					TimeInterval[] result = new TimeInterval[1];
					result[0] = i2;
					return result;
				}
				else
				{
					TimeInterval[] result = new TimeInterval[0];
					return result;
				}
			}
		}

		/// <summary>
		/// Saturates at DateTime.MaxValue instead of throwing on overflow.
		/// </summary>
		private static DateTime SafeAddSecond(DateTime value)
		{
			if (value == DateTime.MaxValue)
			{
				return value;
			}
			return value.Add(СЕКУНДА);
		}

		private static DateTime SafeSubstractSecond(DateTime value)
		{
			if (value == DateTime.MinValue)
			{
				return value;
			}
			return value.Subtract(СЕКУНДА);
		}
	}
}
