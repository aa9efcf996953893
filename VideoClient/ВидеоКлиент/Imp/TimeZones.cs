using System;
using System.Collections.Generic;
using System.Linq;
using commonUtils;
using System.Xml;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Представляет коллекция перечислителя для сервера.
    /// <para>Перечислитель создается для того, чтобы перечислить 4 списка:</para>
    /// <list type="table">
    /// <item><description>Видеоустройств</description></item>
    /// <item><description>Аудиоустройств</description></item>
    /// <item><description>Журнала</description></item>
    /// <item><description>IOустройств</description></item>
    /// </list>
    /// <para>
    /// Дело в том, что класс <see cref="Сервер"/> может перечислить только видеоустройства и аудиоустройства, т.к. является
    /// вложенным списком из этих двух подсписков. Поэтому журнал и IO устройства перечисляются отдельно, если
    /// они есть у данного сервера (они создаются не на каждом сервере).
    /// </para>
    /// </summary>
    public class СерверEnumerator : System.Collections.IEnumerator
    {
        /// <summary>
        /// The server is read live on every step, so a journal or IO object added or removed during
        /// enumeration changes what is yielded.
        /// </summary>
        IСервер сервер;
        System.Collections.IEnumerator currentEnumerator;
        /// <summary>
        /// Stage marker; нет means either "before the first list" or "finished", and Current throws
        /// in that stage.
        /// </summary>
        ТипИсточникаEnum перчисляемыйОбъект = ТипИсточникаEnum.нет;



        #region constructor
        /// <summary>
        /// Конструктор для объекта <see cref="СерверEnumerator"/>
        /// </summary>
        /// <param name="сервер">Объект клиента, который будет обходится перечилителем</param>
        public СерверEnumerator(IСервер сервер)
        {
            this.сервер = сервер;
        }


        #endregion



        #region IEnumerator Members
        /// <summary>
        /// Сбрасывает перечислитель в начальное состояние.
        /// </summary>
        public void Reset()
        {
            перчисляемыйОбъект = ТипИсточникаEnum.нет;
            currentEnumerator = null;
        }

        /// <summary>
        /// Возвращает текущий объект в перечислителе.
        /// </summary>
        public object Current
        {
            get
            {
                switch (перчисляемыйОбъект)
                {
                    case ТипИсточникаEnum.видеоРегистратор:
                        // Valid only after MoveNext returned true; before that the inner
                        // enumerator is null or not yet positioned.
                        return currentEnumerator.Current;
					case ТипИсточникаEnum.аудио:
                        return currentEnumerator.Current;
                    case ТипИсточникаEnum.журнал:
                        return сервер.Журнал;
                    case ТипИсточникаEnum.IOустройства:
                        return сервер.IODevices;
                    default: throw new System.InvalidOperationException();
                }
            }
        }
        /// <summary>
        /// Выполняет операцию, полезную при итерировании коллекций
        /// <see cref="Сервер"/>
        /// <para>Итерируемая коллекция - коллекция, объявленная при конструе перечислителя 
        /// (см. также <see cref="СерверEnumerator(IСервер)"/>),
        /// при исчезновении элементов, перечисляемых в итерируемой 
        /// коллекции, вызывается следующий элемент, отличный от ранее перечисляемых
        /// и отвечающий за задачу перечислителя.</para>
        /// 
        /// </summary>
        /// <returns>
        /// <c>True</c>, если перечислитель перешел ко вновому объекту, или <c>False</c>, если элементов для перечисления больше нет.
        /// </returns>
        public bool MoveNext()
        {
			// Resumes the list already being walked; on the first call, or after the lists ran out
			// and Reset was not called, there is none, so the loop below picks the first list.
			var moveNext = currentEnumerator != null ? currentEnumerator.MoveNext() : false;
			while (!moveNext)
			{
				// When a video or audio list is empty, its MoveNext fails at once and the loop
				// moves on to the next list, so empty lists are skipped without yielding anything.
				if (!перейтиКСледующемуПеречислителю())
					return false;
                // The journal and IO stages have no inner enumerator, so reaching one counts as a
                // single step and Current returns the whole object.
                moveNext = currentEnumerator != null ? currentEnumerator.MoveNext() : true;
			}
			return true;
        }
        /// <summary>
        /// Выполняет переход перечислителя к следующему списку.
        /// </summary>
        /// <returns><c>True</c> - перешли к следующему списку, <c>False</c> - списки кончились.</returns>
        private bool перейтиКСледующемуПеречислителю()
        {
            switch (перчисляемыйОбъект)
            {
                case ТипИсточникаEnum.нет:
                    // Order of stages is fixed: video, audio, then journal and IO only if present.
                    currentEnumerator = сервер.Видеоустройства.GetEnumerator();
                    перчисляемыйОбъект = ТипИсточникаEnum.видеоРегистратор;
                    return true;
                case ТипИсточникаEnum.видеоРегистратор:
                    currentEnumerator = сервер.Аудиоустройства.GetEnumerator();
                    перчисляемыйОбъект = ТипИсточникаEnum.аудио;
                    return true;
                case ТипИсточникаEnum.аудио:
                    // A missing journal skips straight to the IO stage check.
                    if (сервер.Журнал != null)
                    {
                        currentEnumerator = null;
                        перчисляемыйОбъект = ТипИсточникаEnum.журнал;
                        return true;
                    }
                    goto case ТипИсточникаEnum.журнал;
                case ТипИсточникаEnum.журнал:
                    if (сервер.IODevices != null)
                    {
                        currentEnumerator = null;
                        перчисляемыйОбъект = ТипИсточникаEnum.IOустройства;
                        return true;
                    }
					break;
            }
            // Falling through resets to нет, so a further MoveNext call starts the whole walk
            // again from the video list.
            currentEnumerator = null;
            перчисляемыйОбъект = ТипИсточникаEnum.нет;
            return false;
        }

        #endregion
    }


	public class ЛокальнаяВременнаяЗона : IВременнаяЗона
	{
		private int порядковыйНомер;
		private TimeSpan начало;
		private Boolean включена;

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
		}

		public TimeSpan Начало
		{
			get
			{
				return начало;
			}
			set
			{
				начало = value;
			}
		}

		public bool Включена
		{
			get
			{
				return включена;
			}
			set
			{
				включена = value;
			}
		}

		/// <summary>
		/// Local zones never report themselves as current.
		/// </summary>
		bool IВременнаяЗона.Текущая
		{
			get
			{
				// ЛокальнаяВременнаяЗона не является текущей зоной
				return false;
			}
		}

		public ЛокальнаяВременнаяЗона(int порядковыйНомер, TimeSpan начало, bool включена)
		{
			this.порядковыйНомер = порядковыйНомер;
			this.начало = начало;
			this.включена = включена;
		}

		public override String ToString()
		{
			return порядковыйНомер.ToString() + (включена ? " вкл - " : " выкл - ") + начало.ToString();
		}

		/// <summary>
		/// Builds a detached copy so edits to the result do not touch the zones it came from;
		/// numbers, start times and flags are copied by value.
		/// </summary>
		public static ВременныеЗоныCollection Clone(ВременныеЗоныCollection зоны)
		{
			IВременнаяЗона[] clonedZones = new IВременнаяЗона[зоны.Length];

			for (Int32 i = 0; i < зоны.Length; i++)
			{
				IВременнаяЗона зона = зоны[i];
				clonedZones[i] = new ЛокальнаяВременнаяЗона(зона.ПорядковыйНомер, зона.Начало, зона.Включена);
			}

			return new ВременныеЗоныCollection(clonedZones);
		}

		/// <summary>
		/// Counts only enabled zones; for example, zones 0 and 2 enabled out of four gives 2.
		/// </summary>
		static public Int32 ВычислитьЧислоАктивныхЗон(ВременныеЗоныCollection зоны)
		{
			return зоны.Count(зона => зона.Включена);
		}
	}

	/// <summary>
	/// Сериализует и десериализует информацию о расписании архивирования, 
	/// содержащуюся в формализованном объекте <see cref="ВременныеЗоныCollection"/>.
	/// </summary>
	public class TimeZonesSerializer
	{
		/// <summary>
		/// Сохраняет информацию о расписании архивирования в конфигурационный файл.
		/// </summary>
		/// <param name="project">Файл конфигурации.</param>
		/// <param name="timeZones">Объект с информацией о расписании.</param>
		static public void Serialize(XMLProject project, ВременныеЗоныCollection timeZones)
		{
			XmlDocument xmlDoc = project.Document;
			XmlNode rootNode = project.GetNode("TimeZones");
			// Clears the old children first, so the file holds exactly the zones passed in, with
			// no duplicates left from earlier saves.
			rootNode.RemoveAll();

			foreach (IВременнаяЗона timeZone in timeZones)
			{
				XmlNode timeZoneNode = xmlDoc.CreateElement("TimeZone");
				XmlSerializeHelper.serializeValue(timeZone.ПорядковыйНомер, "No", timeZoneNode, xmlDoc);
                XmlSerializeHelper.serializeValue(timeZone.Включена, "Enable", timeZoneNode, xmlDoc);
                XmlSerializeHelper.serializeValue(timeZone.Начало, "StartTime", timeZoneNode, xmlDoc);

				rootNode.AppendChild(timeZoneNode);
			}

            // Writes the whole configuration file on each call.
            project.Save();
		}

		/// <summary>
		/// Читает информацию о расписании архивирования из конфигурационного файла
		/// </summary>
		/// <param name="project">Файл конфигурации.</param>
		static public ВременныеЗоныCollection Deserialize(XMLProject project)
		{
			// The schedule always has exactly four zones, whatever the file contains.
			const Int32 numberOfZones = 4;
			IВременнаяЗона[] timeZonesArray = new ЛокальнаяВременнаяЗона[numberOfZones];
			{
				// Every slot gets a disabled zone starting at zero, so zones missing from the file
				// still exist and keep their index as their number.
				for (Int32 i = 0; i < timeZonesArray.Length; i++)
					timeZonesArray[i] = new ЛокальнаяВременнаяЗона(i, TimeSpan.Zero, false);
			}

			XmlDocument xmlDoc = project.Document;
			XmlNode rootNode = project.GetNode("TimeZones");

			// A zone whose number repeats in the file overwrites the earlier one; the last one
			// read wins.
			foreach (XmlNode timeZoneNode in rootNode.ChildNodes)
			{
				Int32 no = XmlDeserializeHelper.deserializeValue(0, "No", timeZoneNode);
				// Numbers outside 0..3 are dropped quietly, as out-of-range entries would index
				// past the array.
				if (no >= 0 && no < timeZonesArray.Length)
				{
					timeZonesArray[no].Включена = XmlDeserializeHelper.deserializeValue(false, "Enable", timeZoneNode);
					timeZonesArray[no].Начало = XmlDeserializeHelper.deserializeValue(TimeSpan.Zero, "StartTime", timeZoneNode);
				}
			}

			return new ВременныеЗоныCollection(timeZonesArray);
		}
	}
}
