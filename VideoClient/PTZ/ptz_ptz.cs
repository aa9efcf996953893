using System;
using System.Collections;

namespace ptz
{
	/// <summary>
	/// Класс команды PTZ
	/// </summary>
	public class Command
	{
        const int m_minWaitTime = 50000;	// in mcs 
        byte[] m_cmd;
        byte[] m_mask;
        int m_tryCount = 2;				// quantity of repetitions
        int m_repeatCount = 1;
        int m_time;						// wait for the response after it, mcs
        int m_totalSleep = -1;			// minimum sleep after sending command

        public byte[] Cmd
        {
            set { m_cmd = value; }
            get { return m_cmd; }
        }
        public byte[] Mask
        {
            set { m_mask = value; }
            get { return m_mask; }
        }

        public int Time
        {
            set
            {
                // Wait times below 50000 mcs are raised to that minimum, and TotalSleep is pushed
                // up so it never falls below Time.
                if (value < m_minWaitTime) m_time = m_minWaitTime;
                else m_time = value;
                if (m_totalSleep < m_time) m_totalSleep = m_time;
            }
            get { return m_time; }
        }
        public int TryCount
        {
            set { if (value > 0) m_tryCount = value; }
            get { return m_tryCount; }
        }

        public int RepeatCount
        {
            set
            {
                if (value > 0) m_repeatCount = value;
                // TryCount is raised to at least RepeatCount, so every repeat gets a try.
                if (m_tryCount < m_repeatCount) m_tryCount = m_repeatCount;
            }
            get { return m_repeatCount; }
        }

        public int TotalSleep
        {
            set
            {
                // that is not a mistake! Not here consider m_minWaitTime !
                if (value >= m_time) m_totalSleep = value;
            }
            get { return m_totalSleep; }
        }

        public Command(byte[] cmd, int time, int tryCount)
        {
            Cmd = cmd; Time = time; TryCount = tryCount;
        }

        public Command(byte[] cmd, byte[] mask, int time, int tryCount)
            : this(cmd, time, tryCount)
        {
            Mask = mask;
        }

        public Command(byte[] cmd, byte[] mask, int time, int tryCount, int repeatCount, double multiplier)
            : this(cmd, mask, time, tryCount)
        {
            RepeatCount = repeatCount;
            // Time has already been clamped by this point, so the multiplier scales the clamped
            // value.
            TotalSleep = (int)(multiplier * Time);
        }
	}

	/// <summary>
	/// Класс пакета команд
	/// </summary>
	public class CommandPackage
	{
        private int m_sleepTime = 0;
        ArrayList m_pack = new ArrayList();			// one pack contains several commands; this is one physical action
        private int m_repeatCount = 1;

		/// <summary>
		/// Конструктор, предоставляющий пакет команд, отсылаемых от имени одного действия
		/// </summary>
		public CommandPackage()
		{
		}

		/// <summary>
		/// Добавляет в пакет одну команду
		/// </summary>
		/// <param name="cmd">Объект команды</param>
        public void AddCommand(Command cmd)
        {
            if (cmd != null) m_pack.Add(cmd);
        }

		/// <summary>
		/// Добавляет в пакет несколько команд
		/// </summary>
		/// <param name="cmd">Массив объектов команд</param>
		public void AddCommand(Command[] cmd)
		{
			for(int i=0; i<cmd.Length; i++)
			{
				Command comm = cmd[i];
                if(comm != null)
                    m_pack.Add(comm);
			}
		}

        public int SleepTime
        {
            set { if (value >= 0) m_sleepTime = value; }
            get { return m_sleepTime; }
        }

        public int RepeatCount
        {
            set { if (value > 0) m_repeatCount = value; }
            get { return m_repeatCount; }
        }

		/// <summary>
		/// Возвращает команду, расположенную в пакете под номером index
		/// </summary>
		/// <param name="index">Номер команды в пакете</param>
		/// <returns>Объект команды</returns>
        public Command GetCommand(int index)
        {
			if(index < CommandCountInPackage)
				return (Command)m_pack[index];
			else
				return null;
		}

        #region Indexers

        public Command this[int i]
        {
            get { return GetCommand(i); }
        }
        #endregion

		/// <summary>
		/// Количество команд в пакете, отсылаемых от имени одного действия
		/// </summary>
        public int CommandCountInPackage
        {
            get { return m_pack.Count; }
        }

		/// <summary>
		/// Возвращает входной поток данных, на основании данных созданный пакет
		/// </summary>
		/// <returns>Входной поток данных</returns>
		public byte[] GetBytes()
		{
			return CommandPackage.ToBytes.GetData(this);
		}

		/// <summary>
		/// Конструктор создающий объект пакета на основании данных, пришедших от удаленного источника
		/// </summary>
		/// <param name="data">Данные от удаленного источника</param>
		public CommandPackage(byte[] data)
		{
			// 32 bytes is the package header (8 bytes) plus one command header (24 bytes). Each
			// command needs at least this much.
			if(data.Length < 32)
				throw new ApplicationException("data size is wrong");

			m_pack = new ArrayList(4);
			int index = 0;

			m_sleepTime = Convertor.GetInt(data, ref index);
			m_repeatCount = Convertor.GetInt(data, ref index);

			do
			{
				// The field order must match ToBytes.GetData: cmd length, mask length, time,
				// tries, repeats, total sleep, then the cmd and mask bytes.
				int cmdCount = Convertor.GetInt(data, ref index);
				int cmdCount2 = Convertor.GetInt(data, ref index);
				int cmdTime = Convertor.GetInt(data, ref index);
				int cmdTryCount = Convertor.GetInt(data, ref index);
				int cmdRepeatCount = Convertor.GetInt(data, ref index);
                int totalSleep = Convertor.GetInt(data, ref index);
				byte[] cmd = Convertor.GetString(data, ref index, cmdCount);
                byte[] mask = Convertor.GetString(data, ref index, cmdCount2);

                Command c; 
                // TotalSleep is rebuilt as a ratio to cmdTime. If cmdTime is 0, the ratio is
                // infinite or NaN, and the cast to int gives an undefined value.
                double multiplier = (double)totalSleep / (double)cmdTime;
                c = new Command(cmd, mask, cmdTime, cmdTryCount, cmdRepeatCount, multiplier);

				AddCommand(c);
			} while(index <= data.Length - 2);
		}

		/// <summary>
		/// Класс создающий входной поток данных пакетов команд
		/// </summary>
		private class ToBytes
		{
			static System.Text.ASCIIEncoding m_ascii;
			static ToBytes()
			{
				m_ascii = new System.Text.ASCIIEncoding();
			}

			public static byte[] GetData(CommandPackage pck)
			{
				// calculate the size of array, that we will return
				int counter = 8 + pck.CommandCountInPackage * 6*4;		// 2 ints at the header and 6 ints for each command
				for(int i=0; i<pck.CommandCountInPackage; i++)
				{
					Command cmd = pck.GetCommand(i);
					if(cmd.Cmd != null)
						counter += cmd.Cmd.Length;
                    if (cmd.Mask != null)
                        counter += cmd.Mask.Length;
				}

				ArrayList arr = new ArrayList(counter);
				AddBytes(pck.SleepTime, ref arr);	// include repetitions
				AddBytes(pck.RepeatCount, ref arr);	// include repetitions

				for(int i=0; i<pck.CommandCountInPackage; i++)
				{
					Command cmd = pck.GetCommand(i);

                    int len;
                    if (cmd.Cmd != null)    len = cmd.Cmd.Length;
                    else len = 0;

                    AddBytes(len, ref arr);
                    int len2;
                    if (cmd.Mask != null)   len2 = cmd.Mask.Length;
                    else len2 = 0;
                    AddBytes(len2, ref arr);

					AddBytes(cmd.Time, ref arr);
					AddBytes(cmd.TryCount, ref arr);
					AddBytes(cmd.RepeatCount, ref arr);
                    AddBytes(cmd.TotalSleep, ref arr);
                    if(cmd.Cmd != null)
                        AddBytes(cmd.Cmd, ref arr);
                    if (cmd.Mask != null)
                        AddBytes(cmd.Mask, ref arr);
				}

				// Pass this ArrayList as a byte[] array
				int count = arr.Count;
				byte[] res = new byte[count];
				for(int i=0; i<count; i++)
					res[i] = (byte)arr[i];

				return res;
			}

			private static void AddBytes(byte[] bytes, ref ArrayList arr)
			{
				for(int i=0; i<bytes.Length; i++)
					arr.Add(bytes[i]);
			}

			private static void AddBytes(int number, ref ArrayList arr)
			{
				AddBytes(GetBytes(number), ref arr);
			}

			private static byte[] GetBytes(int number)
			{
				// Big Endian is not used
				return BitConverter.GetBytes(number);
			}
		}


		/// <summary>
		/// Класс-вспомогательный для создания пакета команд
		/// </summary>
		private class Convertor
		{
			static System.Text.ASCIIEncoding m_ascii;
			static Convertor()
			{
				m_ascii = new System.Text.ASCIIEncoding();
			}

            public static int GetInt(byte[] data, ref int index)
            {
                // The check is written as index > Length - 4 instead of index + 4 > Length, so it
                // cannot overflow.
                if (index < 0 || index > data.Length - 4)
                    throw new ApplicationException("data size is wrong");
                index += 4;
                return BitConverter.ToInt32(data, index - 4);
            }

			public static byte[] GetString(byte[] data, ref int index, int count)
			{
				// A negative length or one that runs past the end of the buffer is rejected before
				// anything is allocated.
				if (count < 0 || index < 0 || count > data.Length - index)
					throw new ApplicationException("data size is wrong");
				byte[] dest = new byte[count];
				for(int i=0; i<count; i++)
					dest[i] = data[index + i];

				index += count;
				return dest;
			}
		}
	}
}
