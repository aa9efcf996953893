/*
 * Builds EverFocus commands as lowercase hex strings in one fixed frame: header 0xfa, a command
 * byte, the address split into two base-32 bytes, a data byte, a zero pad byte and a 7-bit
 * checksum. Pan/tilt, zoom, focus, presets, menu keys and home-position settings all go through
 * build7ByteCommand with different command and data bytes. parse_command_preset reads the same
 * layout back to recover the address and preset number from a preset string. The camera address is
 * the only state.
 */
using System;

namespace PTZ
{
	/// <summary>
	/// Класс управления PTZ устройством, поддерживающим протокол EverFocus 
	/// </summary>
	public class Everfocus : IPTZ
	{
		#region Поля

        /// <summary>
        /// Адрес управляемой камеры
        /// </summary>
        private int address; 
        public int Address
        {
            get { return address; }
        }

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="address">Адрес управляемой камеры</param>
		public Everfocus(int address)
		{
            this.address = address;
		}

		#endregion
		
		#region Реализация интерфейса IPTZ

        public ProtocolType Type
        {
            get { return ProtocolType.Everfocus; }
        }

        /// <summary>
        /// Indexed by direction 0..9 to give the command byte for pan/tilt.
        /// </summary>
        static byte[] ptz_dir_table = new byte[]
        {
            1,  6,  2,  8,
            3,  1,  4,  5,
            1,  7,
        };

        private static byte ptz_dir(int direction)
        {
            // A direction of 10 or more falls back to entry 0, the same byte as direction 0.
            if(direction < ptz_dir_table.Length)
                return ptz_dir_table[direction];
            return ptz_dir_table[0];
        }

        /// <summary>
        /// Appends the byte as two hex digits and adds it to the running sum; byte addition wraps
        /// modulo 256.
        /// </summary>
        public static void addByteToCommand(ref string command, ref byte checkSum, byte _byte)
        {
			command += _byte.ToString("x2");
			checkSum += _byte;
        }

		public string build7ByteCommand(byte command, byte data)
		{
			string command_line = "fa";
			// The sum starts at the header value, so the header counts toward the checksum.
			byte checkSum = 0xfa;
			addByteToCommand(ref command_line, ref checkSum, command);
			// The address is split base 32: address 70 gives bytes 2 and 6, and
			// parse_command_preset rebuilds it as 2*32+6.
			addByteToCommand(ref command_line, ref checkSum, (byte)(address / 32));
			addByteToCommand(ref command_line, ref checkSum, (byte)(address % 32));
			addByteToCommand(ref command_line, ref checkSum, data);
			addByteToCommand(ref command_line, ref checkSum, 0);	// this byte is meaningless
			// Only the low 7 bits of the sum are sent. For example, address 1, command 0x0c, data
			// 0 gives a sum of 0x107, and the frame is "fa0c0001000007".
			command_line += (checkSum & 0x7f).ToString("x2");
			return command_line;
		}

		public string  command_pantilt(int direction, int speed)
		{
			// Speed is scaled by 15 and capped at 239 (0xef). Speed 16 would give 240, so it is
			// sent as 239.
			return build7ByteCommand(ptz_dir(direction), (byte)Math.Min(speed * 15, 239));
		}

		public string  command_zoom(int direction, int speed)
		{
			// Direction 0 selects command 0x0c; any other direction selects 0x0b.
			return build7ByteCommand(direction == 0 ? (byte)0x0c : (byte)0x0b, (byte)Math.Min(speed * 15, 239));		// 15 is max value (0xef)
		}

		public string  command_focus(int direction, int speed)
		{
			// Direction 0 selects 0x0e; any other direction selects 0x0d.
			return build7ByteCommand(direction == 0 ? (byte)0x0e : (byte)0x0d, (byte)Math.Min(speed * 15, 239));		// 15 is max value (0xef)
		}

		public string  command_autopan(bool on)
		{
            return null;
		}

        public string command_home()
		{
            return null;
		}

		public string  command_preset(int preset_no, bool store)
		{
			// Store uses command 0x75 and recall uses 0x76. The preset number is clamped to
			// 1..192, a wider range than the 1..99 that get_preset_range reports.
			return build7ByteCommand((byte)(store ? 0x75 : 0x76), (byte)Math.Min(192, Math.Max(1, preset_no)));
		}

        public void get_preset_range(out int max, out int min)
        {
            max = 99;
            min = 1;
        }

		public bool  parse_command_preset(string value, ref int address, ref int preset_no)
		{
			if(!value.StartsWith("fa"))
				return false;

			try
			{
				// Characters 4..9 are the address bytes and the data byte. The command byte at
				// characters 2..3 must be a preset store or recall command.
				byte cmd = byte.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
				// Only store or recall frames are accepted, matching the two command bytes that
				// command_preset emits.
				if(cmd != 0x75 && cmd != 0x76)
					return false;
				byte n1 = byte.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber); 
				byte n2 = byte.Parse(value.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
				// Reverses the base-32 split done in build7ByteCommand.
				address = n1 * 32 + n2;
				preset_no = byte.Parse(value.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
				return true;
			}
			catch {}

			// Reached when parsing throws, for example on non-hex characters or a string too short
			// for the substrings.
			return false;
		}
		
        /// <summary>
        /// Формирует команду меню
        /// </summary>
        /// <param name="menu_cmd">команда меню</param>
        /// <returns>строка, содержащая команду, или null, если данная команда в протоколе не предусмотрена.</returns>
        public string command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            // Every listed menu key uses command 0x90 with data 1..8; any other key returns null.
            switch (menu_cmd)
            {
                case PTZProtocolMenuCommands.ON:     return build7ByteCommand(0x90, 1);
                case PTZProtocolMenuCommands.OFF:    return build7ByteCommand(0x90, 2);
                case PTZProtocolMenuCommands.UP:     return build7ByteCommand(0x90, 3);
                case PTZProtocolMenuCommands.DOWN :  return build7ByteCommand(0x90, 4);
                case PTZProtocolMenuCommands.LEFT :  return build7ByteCommand(0x90, 5);
                case PTZProtocolMenuCommands.RIGHT:  return build7ByteCommand(0x90, 6);
                case PTZProtocolMenuCommands.SELECT: return build7ByteCommand(0x90, 7);
                case PTZProtocolMenuCommands.CONFIRM:return build7ByteCommand(0x90, 8);

                default:
                    return null;
            }
        }

        public bool СлатьСтопПриКоммандахМеню
        {
            get { return false; }
        }

        public bool ПоддерживаемУстановкуДомашнейПредпозиции
        {
            // True because the three home-position builders below return real frames.
            get { return true; }
        }

        public string command_setHomePosition()
        {
            return build7ByteCommand(0xA4, 0xAA);
        }

        public string command_setHomePositionEnabled(bool homePosEnabled)
        {
            return build7ByteCommand(0xA6, homePosEnabled ? (byte)1 : (byte)0);
        }

        public string command_setHomePositionWaitMinutes(int waitMinutes)
        {
            // The wait time shares the data byte limit of 239 used for speeds.
            return build7ByteCommand(0xA5, (byte)Math.Min(waitMinutes,239));
        }

        public bool ПоддерживаемПолучениеТекущегоПоложения
        {
            get { return false; }
        }

        ptz.Command[] IPTZ.GetPTZ()
        {
            return new ptz.Command[0];
        }

        ptz.Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom)
        {
 			return new ptz.Command[0];
      }
        
        ptz.Command[] IPTZ.SetPTZ(double pan, double tilt)
        {
 			return new ptz.Command[0];
        }

        ptz.Command[] IPTZ.SetRON(int ron)
        {
            return new ptz.Command[0];
        }

        IЭкстракторКоординат IPTZ.ЭкстракторКоординат
        {
            get { return null; }
        }	
		#endregion    
	}
}
