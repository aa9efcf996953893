/*
 * Builds DTRX control commands as lowercase hex text: a one-byte address prefix with its top bit
 * set, followed by a two-digit operation code for pan/tilt, zoom, focus or autopan. Every builder
 * starts from common_prefix, so the camera address is the only state. Operations without a DTRX
 * code return null, and the position-related interface members return empty command arrays or a
 * null extractor.
 */
using System;

namespace PTZ
{
	/// <summary>
	/// Класс управления PTZ устройством, поддерживающим протокол DTRX
	/// </summary>
	public class DTRX : IPTZ
	{
		#region Поля и свойства класса

        /// <summary>
        /// Адрес управляемой камеры
        /// </summary>
        private int address; 
        public int Address
        {
            get { return address; }
        }

        /// <summary>
        /// Maps a value 0..15 to its lowercase hex digit, so common_prefix can write a byte as two
        /// characters.
        /// </summary>
        private const string hextable = "0123456789abcdef";

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="address">Адрес управляемой камеры</param>
		public DTRX(int address)
		{
            this.address = address;
		}

		#endregion
		
		#region Реализация интерфейса IPTZ

        public ProtocolType Type
        {
            get { return ProtocolType.DTRX; }
        }

        private static string common_prefix(int address)
        {
            // The set top bit is what separates the address byte from the operation code that
            // follows. For example, address 5 becomes 0x85 and renders as "85".
            address |= 0x80;
            return string.Format("{0}{1}",
                hextable[address >> 4],
                hextable[address & 0xf]);
        }

        /// <summary>
        /// Directions 0, 5 and any unlisted value fall through to the default, which returns the
        /// stop code "19".
        /// </summary>
        private static string ptz_dir(int direction)
        {
            string val;
            switch (direction)
            {
                case 1: val = "16"; break;             //  вверх = 0x16;
                case 2: val = "15"; break;             //  нижняя серединка = 0x15;
                case 3: val = "14"; break;             //  вниз и вправо = 0x14;
                case 4: val = "17"; break;             //  влево = 0x17;

                case 6: val = "13"; break;             //  вправо = 0x13;
                case 7: val = "18"; break;             //  вниз и влево = 0x18;
                case 8: val = "11"; break;             //  верхняя серединка = 0x11;
                case 9: val = "12"; break;             //  вверх и вправо = 0x12;
                default: val = "19"; break;            //  не двигаться = 0x19;
            }
            return val;
        }

		public string  command_pantilt(int direction, int speed)
		{
            // With zero speed the direction is forced to 0, so ptz_dir returns the stop code. For
            // example, command_pantilt(4, 0) at address 5 yields "8519", not a left move.
            if(speed == 0)
                direction = 0;
            return string.Format("{0}{1}", common_prefix(address), ptz_dir(direction));
		}

		public string  command_zoom(int direction, int speed)
		{
			// Zoom and focus share the same stop code "30".
			if (speed == 0)
            {
                return string.Format("{0}30", common_prefix(address)); 
			}

			// Any nonzero direction selects "09", not only 1; direction 0 selects "0a".
			if (direction != 0)// zoom wide
			{
                return string.Format("{0}09", common_prefix(address)); 
			}

            return string.Format("{0}0a", common_prefix(address)); 
		}

		public string  command_focus(int direction, int speed)
		{
			if (speed == 0)
			{
                return string.Format("{0}30", common_prefix(address)); 
			}

			if (direction != 0) // focus far
			{
                return string.Format("{0}0c", common_prefix(address)); 
			}

            return string.Format("{0}0b", common_prefix(address)); 
		}

		public string  command_autopan(bool on)
		{
			// The on flag is ignored, so switching on and switching off produce the same string.
			return string.Format("{0}0e", common_prefix(address));
		}

		public string  command_home()
		{
            // A null result tells the caller that the protocol has no such command.
            return null;
		}

		public string  command_preset(int preset_no, bool store)
		{
            return null;
		}

        public void get_preset_range(out int max, out int min)
        {
            // Reports 1..99 even though command_preset returns null for every preset.
            max = 99;
            min = 1;                
        }

		public bool  parse_command_preset(string value, ref int address, ref int preset_no)
		{
			// DTRX has no preset strings to parse, so this always reports no match.
			return false;
		}
		
        /// <summary>
        /// Формирует команду меню
        /// </summary>
        /// <param name="menu_cmd">команда меню</param>
        /// <returns>строка, содержащая команду, или null, если данная команда в протоколе не предусмотрена.</returns>
        public string command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            return null;
        }

        public bool СлатьСтопПриКоммандахМеню
        {
            get { return false; }
        }

        public bool ПоддерживаемУстановкуДомашнейПредпозиции
        {
            get { return false; }
        }

        public bool ПоддерживаемПолучениеТекущегоПоложения
        {
            get { return false; }
        }

        public string command_setHomePosition()
        {
            return null;
        }

        public string command_setHomePositionEnabled(bool homePosEnabled)
        {
            return null;
        }

        public string command_setHomePositionWaitMinutes(int waitMinutes)
        {
            return null;
        }


        /// <summary>
        /// An empty array means no absolute-position exchange is sent.
        /// </summary>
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

        /// <summary>
        /// Null because GetPTZ sends nothing, so there is no reply to decode.
        /// </summary>
        IЭкстракторКоординат IPTZ.ЭкстракторКоординат
        {
            get { return null; }
        }	
		#endregion    
	}
}
