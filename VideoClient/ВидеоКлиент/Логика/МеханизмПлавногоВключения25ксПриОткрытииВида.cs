using System;
using ВидеоКлиент.Imp;
using Decoders;
using Domination.Net;
using vi;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Механизм для плавного включения камер 25к при открытии вида реального времени.
	/// 
	/// При открытии вида декодирование идёт только в одном мпег4 декодере, а когда все ожидаемые камеры
	/// присылают сигнал о выключении потока, либо истекает таймаут, декодирование возвращается к декодерам камер.
	/// </summary>
	public class МеханизмПлавногоВключения25ксПриОткрытииВида
	{
		static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		readonly ДиспетчерСерверов диспетчерСерверов;
		readonly DecodersManager decodersManager;

		int startTime;
		static int defaultPause = 5 * 1000;

		/// <summary>
		/// Камеры, от которых ждём информацию, что их 25к поток выключен nvr'ом
		/// </summary>
		System.Collections.ArrayList картаКамер = new System.Collections.ArrayList();
		NamedObject картаКамер_SyncRoot = new NamedObject("картаКамер_SyncRoot");

        public МеханизмПлавногоВключения25ксПриОткрытииВида( ДиспетчерСерверов диспетчерСерверов, DecodersManager decodersManager )
		{
			this.диспетчерСерверов = диспетчерСерверов;
			this.decodersManager = decodersManager;
		}


		/// <summary>
		/// Проверка, что таймаут на включение PRO25 потоков не вышел.
		/// Если вышёл, то делаем выключение опции использования 1го мпег4 декодера - это значит декодер заново создастся.
		/// </summary>
		/// <returns>результат попытки выключения опции</returns>
		public bool ОтработалТаймаут(int now)
			{
			// The timeout only matters while single-decoder mode is on; once it is off, this
			// returns false.
			if (!decodersManager.UseOneMPEGDecoder)
				return false;

			// TickCount wraps around, so the difference is taken as an absolute value; with a 5000
			// ms pause, start at 1000 and now at 6000 is enough.
			if (Math.Abs(now - startTime) >= defaultPause)
				{
				// Пауза на включение видеопотоков выполнена.
				// Выключаем опцию 1го декодера.
				decodersManager.UseOneMPEGDecoder = false;
				return true;
				}
			return false;
			}

		/// <summary>
		/// Нотификация от камеры, что её PRO25 выключен.
		/// Внутри убирается камера из списка, в котором камеры ждут этой нотификации, и если все откликнулись, то
		/// выключается опция 1го декодера.
		/// 
		/// </summary>
		public void сигналОтКамеры( МаркерИсточника камера )
			{
			// если менеджер движка не работает в 1 декодере, то нет смысла отмечать от какой камеры "пришло"

			if (!decodersManager.UseOneMPEGDecoder)
				return;

			bool countZero = false;
			using( TimedLock.Lock( картаКамер_SyncRoot ) )
				{
				// ArrayList.Remove uses Equals, so a marker must compare equal to the stored one;
				// removing an unknown camera does nothing, but it can still drive the count to
				// zero.
				картаКамер.Remove( камера );
				countZero = картаКамер.Count == 0;
				}
			if (countZero)
				{
				// Ожидаемые увиделисигнал - потоки пачки заработали
				decodersManager.UseOneMPEGDecoder = false;
				}
			}

		/// <summary>
		///  Вызывается при открытии вида. Если вид с 25к камерами - делает:
		///  - запоминание камер, для которых требуется задержка вывода изобажения
		///  - включает опцию, что надо использовать один декодер
		///  - запоминает время со старта, чтобы отработать оппи таймаут
		/// </summary>
		public void происходитОткрытиеВида( ВидType вид, TProject project )
			{
			if( вид.вРеальномВремени==false ) 
				return;
			// The list is replaced without taking картаКамер_SyncRoot.
			картаКамер = ПРОкамерыСоСкорость25ксВвиде( вид, project );
			// Single-decoder mode is switched on even when the list is empty; it is then switched
			// off only by the timeout or by a camera signal.
			decodersManager.UseOneMPEGDecoder = true;
			startTime = Environment.TickCount;
			}

		/// <summary>
		///  Имена камер, у которых PRO25 потоком
		/// </summary>
		System.Collections.ArrayList ПРОкамерыСоСкорость25ксВвиде( ВидType вид, TProject project )
		{
			DateTime now = DateTime.Now;

			System.Collections.ArrayList res = new System.Collections.ArrayList();
			for (int i = 0; i < вид.числоЯчеек; ++i)
			{
				CellType cellAttributes;
				if (project.GetCellAttributes(вид.имя, i, out cellAttributes))
				{
					// Only cells with a timegap of 40 or less are taken, which is 25 frames per
					// second if timegap is in milliseconds.
					if (cellAttributes.timegap <= 40)
					{
						NetAddress na = cellAttributes.host as NetAddress;

						if (na != null)
						{
							IСервер сер = (IСервер)диспетчерСерверов.найти(na, СостоянияСерверов.Подключённый);
							if (сер != null)
							{
								Видеовход камера = сер.Видеоустройства[cellAttributes.source] as Видеовход;
								// A source whose device is not a Видеовход is still waited for, as
								// it cannot be shown not to be PRO25.
								if (камера == null || камера.IsPRO25)
								{
									if (камера != null)
	{
										// A camera that reported signal loss less than 10 seconds
										// ago is skipped, because no new notification is expected
										// from it.
										if (now.Subtract(камера.ВремяПолученияИнфцииОПотереСигнала).TotalSeconds < 10)
										{
											continue;	// не успел пропасть и появиться
										}
									}
									res.Add( new vi.МаркерИсточника( cellAttributes.host, cellAttributes.source, ТипИсточникаEnum.ПРО25камера ) );
								}
							}
						}
					}
				}
			}

			return res;
		}
	}
}
