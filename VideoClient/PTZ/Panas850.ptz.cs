/*
 * Turns user camera actions into wire messages for one device at the address given to the
 * constructor. Move, zoom, focus, preset, home, auto-pan and menu requests become hex-digit-pair
 * strings, each built from common_prefix followed by an opcode and nibble-encoded parameters.
 * Coordinate writes, coordinate queries, one-shot autofocus and RON are raw ASCII frames between
 * STX and ETX, wrapped in Command objects with the reply patterns declared at the end. The SetPTZ
 * overloads read and then overwrite the previous targets to order axis moves.
 * АнализаторОтветаКамеры rebuilds pan and tilt from the query replies.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Runtime.ConstrainedExecution;

namespace ptz
{
	public class Panas850: IPTZ
	{
		#region прочее
		const char STX = '\u0002';
		const char ETX = '\u0003';
		const char ACK = '\u0006';

		public Panas850(int address)
		{
			this.address = address;
		} // Panas850

		#endregion


		/// <summary>
		/// Goes into every message as two decimal digits, so addresses above 99 do not fit the two
		/// slots.
		/// </summary>
		int address;
		/// <summary>
		/// These are the targets of the last SetPTZ call. The two-argument overload does not update
		/// prevZoom.
		/// </summary>
		double prevPan = 0, prevTilt = 0, prevZoom = 0;
		public ProtocolType Type
		{
			get
			{
				return ProtocolType.Panasonic_850;
			}
		}

		/// <summary>
		/// For example, 3 gives "3033" and 45 gives "3435": each digit becomes "3" plus the digit.
		/// </summary>
		static string AddrToHex(int val)
		{
			string result;
			if (val < 10)
				result = string.Format("303{0}", val);
			else
				result = string.Format("3{0}3{1}", val / 10, val % 10);
			return result;
		} // AddrToHex


		// <STX>ADdd;GC7:
		static string common_prefix(int address)
		{
			return string.Format("024144{0}3b4743373a", AddrToHex(address));
		} // common_prefix


		/// <summary>
		/// Функция выделения из строки value адреса камеры
		/// common_prefix(address) = {string.Format("024144{0}3b4743373a", AddrToHex(address))}
		/// </summary>
		/// <param name="value">строка из которой будем выделять адрес</param>
		/// <returns>адрес камеры</returns>
		static int parse_common_prefix(string value)
		{
			// Characters 1 and 3 of what remains are the tens and units: "3435" gives 45. A short
			// or non-numeric remainder throws, and -1 is returned.
			value = value.Replace("024144", "").Replace("3b4743373a", "");
			// value == AddrToHex(address)
			int addr, tmp_addr, fourbits;
			try {
				tmp_addr = int.Parse(value[1].ToString());
				fourbits = int.Parse(value[3].ToString());
				addr = tmp_addr*10+fourbits;
			} catch {
				addr = -1;
			}
			return addr;
		} // parse_common_prefix


		//return pair HEX ascii symbols
		static string fourBitsToASCIIHex(int val)
		{
			// Only the low four bits are encoded: 9 gives "39", 11 gives "42", and 16 wraps to
			// "30".
			val &= 0x0F;
			string strValue;
			if (val < 10)
				strValue = string.Format("3{0}", val);
			else
				strValue = string.Format("4{0}", val - 9);
			return strValue;
		} // fourBitsToASCIIHex


		/// <summary>
		/// функция обратная fourBitsToASCIIHex
		/// </summary>
		/// <param name="str">строка</param>
		/// <returns>результат парсирования 'str'</returns>
		private static int ASCIIHex2fourBits(string str) {
			// For example, "46" gives 6+9=15. A non-digit second character throws.
			int result = int.Parse(str[1].ToString());
			if (str[0] == '4')
				result += 9;
			return result;
		} // ASCIIHex2fourBits


		/// <summary>
		/// Direction 5 and any unlisted value share the stop code.
		/// </summary>
		static string ptz_dir(int direction)
		{
			string result;
			switch (direction)
			{
				case 1:
					result = "46";
					break;
				case 2:
					result = "45";
					break;
				case 3:
					result = "44";
					break;
				case 4:
					result = "38";
					break;
				case 6:
					result = "43";
					break;
				case 7:
					result = "39";
					break;
				case 8:
					result = "41";
					break;
				case 9:
					result = "42";
					break;
				default:
					// STOP
					result = "31";
					break;
			}
			return result;
		} // ptz_dir



		/// <summary>
		/// The speed nibble appears twice after the direction code, so speed 3 right adds
		/// "43","33","33". At speed 0 or below the direction is ignored and a fixed message is
		/// sent.
		/// </summary>
		public string command_pantilt(int direction, int speed)
		{
			if (speed > 0)
			{
				return string.Format("{0}39303238{1}{2}{2}03", common_prefix(address), ptz_dir(direction), fourBitsToASCIIHex(speed));
			}
																			
			return string.Format("{0}3930323831303003", common_prefix(address), fourBitsToASCIIHex(speed));
		}


		/// <summary>
		/// Direction 0 adds 4. For example, speed 4 in direction 0 gives (4-1)&amp;3=3, then 3|4=7,
		/// sent as "37". Speed 0 gives 8, or 12 ("43") in direction 0.
		/// </summary>
		public string command_zoom(int direction, int speed)
		{
			int res = 0;
			if (speed == 0) 
				res = 0x08;
			else
			{
				// загоню в 0..3
				speed--;
				speed &= 0x03;
				res |= speed;
			}

			if (direction == 0)
				res |= 0x04;

			return string.Format("{0}393032{1}30303003", common_prefix(address), fourBitsToASCIIHex(res));
		}


		/// <summary>
		/// Encoded exactly like zoom but placed at the end of a different opcode string. For
		/// example, speed 1 in direction 0 gives 0|4=4, sent as "34".
		/// </summary>
		public string command_focus(int direction, int speed)
		{
			int res = 0;
			if (speed == 0) // stop
				res = 0x08;
			else
			{
				// загоню в 0..3
				speed--;
				speed &= 0x03;
				res |= speed;
			}

			if (direction == 0)
				res |= 0x04;

			return string.Format("{0}393033343030{1}03", common_prefix(address), fourBitsToASCIIHex(res));
		}


		/// <summary>
		/// This is a fixed message, and only the address inside the prefix varies.
		/// </summary>
		public string command_home()
		{
			return string.Format("{0}3930333030353803", common_prefix(address));
		}


		/// <summary>
		/// The on and off messages differ only in their last parameter pair.
		/// </summary>
		public string command_autopan(bool on)
		{
			if (on)
				return string.Format("{0}3230323133303003", common_prefix(address));

			return string.Format("{0}3230323133303103", common_prefix(address));
		}


		/// <summary>
		/// Storing adds 100 after the clamp, so the high nibble can reach 0xA. Preset 64 stored
		/// gives 63+100=163=0xA3, sent as "41","33". Preset 0 or below is treated as 1.
		/// </summary>
		public string command_preset(int preset_no, bool store)
		{
			preset_no--;
			if (preset_no < 0)
				preset_no = 0;
			else if(preset_no > 63)
				preset_no = 63;

			if(store)
				preset_no += 100;

			return  string.Format("{0}3930333030{1}{2}03", common_prefix(address), fourBitsToASCIIHex(preset_no >> 4), fourBitsToASCIIHex(preset_no & 0x0f));
		} // command_preset


		/// <summary>
		/// The address is decoded from the text before the opcode, and the preset from the four
		/// characters after it, then shifted back to 1-based numbering: "3132" gives 0x12+1=19. If
		/// the address is missing, address becomes -1 before false is returned.
		/// </summary>
		public bool parse_command_preset(string value, ref int address, ref int preset_no) 
		{
			int ind = value.IndexOf("3930333030");
			if (ind < 0) 
			{
				return false;
			}
			address = parse_common_prefix(value.Substring(0, ind));
			if (address < 0) 
			{
				return false;
			} // if
			
			value = value.Substring(ind + "3930333030".Length, 4);
			try {
				int b1 = ASCIIHex2fourBits(value.Substring(0,2));
				int b2 = ASCIIHex2fourBits(value.Substring(2,2));
				preset_no = (b1 << 4) | b2;
				preset_no++;
			} catch {
				return false;
			}
			return true;
		} // parse_command_preset


		/// <summary>
		/// Unlisted menu commands return null rather than a partial message.
		/// </summary>
		public string command_menu(PTZProtocolMenuCommands cmd)
		{
			string result = string.Empty;
			switch (cmd)
			{
				case PTZProtocolMenuCommands.DOWN:
					result = "34";
					break;
				case PTZProtocolMenuCommands.LEFT:
					result = "35";
					break;
				case PTZProtocolMenuCommands.OFF:
					result = "31";
					break;
				case PTZProtocolMenuCommands.ON:
					result = "30";
					break;
				case PTZProtocolMenuCommands.RET:
					result = "42";
					break;
				case PTZProtocolMenuCommands.RIGHT:
					result = "33";
					break;
				case PTZProtocolMenuCommands.SET:
					result = "41";
					break;
				case PTZProtocolMenuCommands.SUBMENU2:
					result = "43";
					break;
				case PTZProtocolMenuCommands.UP:
					result = "32";
					break;
				default:
					return null;
			}

			return string.Format("{0}303032313934{1}03", common_prefix(address), result);
		} // command_menu


		public bool СлатьСтопПриКоммандахМеню
		{
			get { return false; }
		}


		/// <summary>
		/// This flag and the others here are fixed answers, independent of address and state.
		/// </summary>
		public bool ПоддерживаемУстановкуПредпозицииПоАдресу
		{
			get { return true; }
		}


		public bool ПоддерживаемПолучениеТекущегоПоложения
		{
			get { return true; }
		}


		/// <summary>
		/// The tilt query comes before the pan query. Each command carries the pattern of the reply
		/// expected for its axis.
		/// </summary>
		Command[] IPTZ.GetPTZ()
		{
			Command[] cmd = new Command[2];

			// запрос tilt
			byte[] cmdBufTilt = GetTilt(address);
			cmd[0] = new Command(cmdBufTilt, getTiltMask, 250000, 1, 2, 1); 
			
			// запрос pan
			byte[] cmdBufPan = GetPan(address);
			cmd[1] = new Command(cmdBufPan, getPanMask, 250000, 1, 2, 1);

			return cmd;
		} // GetPTZ


		/// <summary>
		/// The pan and tilt commands keep their largest-first order on either branch; equal changes
		/// send tilt first. For example, from (10,0) to (20,40) without a zoom increase, the order
		/// is zoom, tilt, pan, autofocus.
		/// </summary>
		Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom)
		{
			Command[] cmd = new Command[4];
			
			// непосредственно установка tilt
			byte[] cmdBufTilt = SetTilt(address, tilt);
			Command ptz_tilt = new Command(cmdBufTilt, setTiltMask, 250000, 1, 2, 1);

			
			// непосредственно установка pan
			byte[] cmdBufPan = SetPan(address, pan);
			Command ptz_pan = new Command(cmdBufPan, setPanMask, 250000, 1, 2, 1);

			// непосредственно установка zoom
			byte[] cmdBufZoom = SetZoom(address, zoom);
			Command ptz_zoom = new Command(cmdBufZoom, setZoomMask, 250000, 1, 2, 1);

			double dX, dY;
			dX = Math.Abs(prevPan - pan);
			dY = Math.Abs(prevTilt - tilt);


			// если zoom выросла, значит увеличивается объект на камере,
			// а укрпление камеры должно происходить в последюю очередь
			if (zoom > prevZoom)
			{
				if (dX > dY)
				{
					cmd[0] = ptz_pan;
					cmd[1] = ptz_tilt;
				}
				else
				{
					cmd[0] = ptz_tilt;
					cmd[1] = ptz_pan;
				}
				cmd[2] = ptz_zoom;
			}
			else
			{
				cmd[0] = ptz_zoom;
				if (dX > dY) // dX больше dY
				{
					cmd[1] = ptz_pan;
					cmd[2] = ptz_tilt;
				}
				else
				{
					cmd[1] = ptz_tilt;
					cmd[2] = ptz_pan;
				}
			}

			
			
			// команда автофокуса (af_oneshot)
			cmd[3] = new Command(AFOneShot(address), 250000, 2);
			

			// запись актуальных координат камеры
			prevPan = pan;
			prevTilt = tilt;
			prevZoom = zoom;
			return cmd;
		} // SetPTZ


		/// <summary>
		/// The larger absolute change is sent first: moving from (0,0) to (5,30) sends tilt and
		/// then pan, followed by autofocus.
		/// </summary>
		Command[] IPTZ.SetPTZ(double pan, double tilt)
		{
			Command[] cmd = new Command[3];

			// выставить tilt и дождаться ack_tilt
			byte[] cmdBufTilt = SetTilt(address, tilt);
			Command ptz_tilt = new Command(cmdBufTilt, setTiltMask, 250000, 1, 2, 1);

			// выставить pan и дождатьмя ack_pan
			byte[] cmdBufPan = SetPan(address, pan);
			Command ptz_pan = new Command(cmdBufPan, setPanMask, 250000, 1, 2, 1);

			double dX, dY;
			dX = Math.Abs(prevPan - pan);
			dY = Math.Abs(prevTilt - tilt);

			if (dX > dY) // dX больше dY
			{
				cmd[0] = ptz_pan;
				cmd[1] = ptz_tilt;
			}
			else
			{
				cmd[0] = ptz_tilt;
				cmd[1] = ptz_pan;
			}

			// set autofocus
			cmd[2] = new Command(AFOneShot(address), 250000, 2);

			// запись актуальных координат камеры
			prevPan = pan;
			prevTilt = tilt;

			return cmd;
		} // SetPTZ


		/// <summary>
		/// Returns a single command with no reply pattern argument.
		/// </summary>
		Command[] IPTZ.SetRON(int ron)
		{
			Command[] cmd = new Command[1];
			cmd[0] = new Command(SetRON(address, ron), 250000, 2);
			return cmd;
		} // SetRON

		/// <summary>
		/// A new instance per access means earlier partial readings are not carried over.
		/// </summary>
		IЭкстракторКоординат IPTZ.ЭкстракторКоординат
		{
			get { return new АнализаторОтветаКамеры(); }
		}

		#region Analizator

		/// <summary>
		/// класс, отвечающий за вычленение из ответов видеоустройства необходимых данных
		/// </summary>
		public class АнализаторОтветаКамеры: IЭкстракторКоординат {
			/// <summary>
			/// These hold the most recent parsed values and are returned even before both axes have
			/// been seen.
			/// </summary>
			double pan, tilt;
			/// <summary>
			/// These flags are set once and never reset for the lifetime of the instance.
			/// </summary>
			bool получилиPan, получилиTilt;

			/// <summary>
			/// метод извлекает из байтового массива значения координат pan и tilt:
			/// ответы GC7:2023A/GC7:2023B преобразуются в pan, ответы GC7:2023C/GC7:2023D - в tilt
			/// </summary>
			/// <param name="data">байтовый массив с ответом видеоустройства</param>
			/// <param name="pan">последнее полученное значение координаты pan</param>
			/// <param name="tilt">последнее полученное значение координаты tilt</param>
			/// <returns>получены ли обе координаты</returns>
			public bool получитьКоординаты(byte[] data, out double pan, out double tilt)
			{
				// Once both flags are true, tilt is not parsed from later buffers, because the
				// early return happens first.
				string msg = Encoding.ASCII.GetString(data);
				if (ExtractValue(msg, "GC7:2023A", "GC7:2023B", ref this.pan)) получилиPan = true;

				pan = this.pan; tilt = this.tilt;
				if ( получилиPan && получилиTilt) return true;

				if (ExtractValue(msg, "GC7:2023C", "GC7:2023D", ref this.tilt)) получилиTilt = true;

				tilt = this.tilt;

				return получилиPan && получилиTilt;
			} // получитьКоординаты
			
			/// <summary>
			/// метод извлекает из строки ответа значение координаты по двум меткам
			/// </summary>
			/// <param name="msg">строка с ответом видеоустройства</param>
			/// <param name="str1">метка старших разрядов</param>
			/// <param name="str2">метка младших разрядов</param>
			/// <param name="value">значение координаты pan(tilt); не меняется, если извлечь не удалось</param>
			/// <returns>удалось ли получить значение координаты</returns>
			static bool ExtractValue(string msg, string str1, string str2, ref double value)
			{
				// For example, a reply containing "GC7:2023C04" and "GC7:2023D57" yields
				// 0*100+4*10+5+0.7=45.7.
				try
				{
					int n = msg.IndexOf(str1);
					if (n >= 0)
					{
						int n2 = msg.IndexOf(str2);
						if (n2 >= 0)
						{
							char i = msg[n + str1.Length];
							char j = msg[n + str1.Length + 1];
							char k = msg[n2 + str2.Length];
							char l = msg[n2 + str2.Length + 1];
							if (i == '*' || j == '*' || k == '*' || l == '*')
							{
								return false;
							}

							// вычитаем код '0', чтобы получить значения цифр из диапазона 0-9
							value = Convert.ToDouble(i - '0') * 100 + Convert.ToDouble(j - '0') * 10 + Convert.ToDouble(k - '0') + (Convert.ToDouble(l - '0') / 10.0);
							return true;
						}
					}
				}
				catch
				{
				}
				return false;
			} // ExtractValue
		}

		#endregion


		/// <summary>
		/// The double modulo maps negative angles into [0,360): -90 becomes 270.
		/// </summary>
		private byte[] SetPan(int address, double pan)
		{
			return Encoding.ASCII.GetBytes(
				Get_SetCrdCmd(address, (pan % 360 + 360) % 360, 'C', '0')
			);
		} // SetPan

		private byte[] SetTilt(int address, double tilt)
		{
			return Encoding.ASCII.GetBytes(
				Get_SetCrdCmd(address, tilt, 'C', '1')
			);
		} // SetTilt

		private byte[] SetZoom(int address, double zoom)
		{
			return Encoding.ASCII.GetBytes(
				Get_SetCrdCmd(address, zoom, 'B', '0')
			);
		} // SetZoom


		private byte[] GetPan(int address)
		{
			return Encoding.ASCII.GetBytes(
				Get_GetCmdCrd(address, '0', '3', 'A', '3', 'B')
			);
		} // GetPan


		private byte[] GetTilt(int address)
		{
			return Encoding.ASCII.GetBytes(
				Get_GetCmdCrd(address, '0', '3', 'C', '3', 'D')
			);
		} // GetTilt

		private byte[] GetZoom(int address)
		{
			return Encoding.ASCII.GetBytes(
				Get_GetCmdCrd(address, '1', '4', '9', '4', 'A')
			);
		} // GetZoom
		
		
		// формирование команды установки координат pan/tilt/zoom
		private string Get_SetCrdCmd(int address, double val, char firstChar, char secondChar) 
		{
			// The template holds three colon-separated sub-commands in one frame. Slots 15–16
			// choose the axis, and the four value digits are split between slots 22–23 and 30–31.
			StringBuilder str = new StringBuilder("*AD**;GCN:20214**:2022**8:2022**1*");
			str[0] = STX;
			
			// строковой адрес камеры
			str[3] = (char)(address / 10 + '0');
			str[4] = (char)(address % 10 + '0');
			
			str[15] = firstChar;
			str[16] = secondChar;
			
			// кол-во знаков после зпт в value будет одно
			int tmp = (int)(val * 10);
			// 22, 23, 30, 31: значение, установленное в параметре установки координат (pan/tilt/zoom)
			str[22] = (char)( tmp / 1000		  	   + '0');
			str[23] = (char)((tmp % 1000) / 100   	   + '0');
			str[30] = (char)((tmp % 100 ) / 10    	   + '0');
			str[31] = (char)( tmp % 10              + '0');
			
			
			str[33] = ETX;
			return  str.ToString();
		} // Get_SetCrdCmd 
		
		
		// формирование команды получения координаты по заданной оси
		private string Get_GetCmdCrd(int address, char char1, char char2, char char3, char char4, char char5) 
		{
			// The axis characters go into two sub-commands: pan puts "03A" at 13–15 and "3B" at
			// 22–23.
			StringBuilder str = new StringBuilder("*AD**;GCF:202***0:2020**0*");
			str[0] = STX;
			
			// 3, 4 - адрес камеры
			str[3] = (char)(address / 10 + '0');
			str[4] = (char)(address % 10 + '0');
			
			str[13] = char1;
			str[14] = char2;
			str[15] = char3;
			str[22] = char4;
			str[23] = char5;
			
			
			str[25] = ETX;
			return  str.ToString();
		} // Get_GetCmdCrd


		// команда автофокуса (af_oneshot)
		private static byte[] AFOneShot(int address)
		{
			// Positions 0, 3, 4 and 17 are filled, and the rest of the template is sent as is.
			StringBuilder str = new StringBuilder("*AD**;GC7:9030057*");

			str[0] = STX;

			//строковой адрес камеры
			str[3] = (char) (address / 10 + '0');
			str[4] = (char) (address % 10 + '0');
			
			
			str[17] = ETX;
			return Encoding.ASCII.GetBytes(str.ToString());
		} // AFOneShot

		/// <summary>
		/// The value is clamped to one digit, 0..7, and out-of-range input becomes 0.
		/// </summary>
		private static byte[] SetRON(int address, int ron)
		{
			if (ron < 0 || ron > 7)
				ron = 0;
			StringBuilder str = new StringBuilder("*AD**;RON:**");
			
			str[0] = STX;
			
			
			// строковой адрес камеры
			str[3] = (char) (address / 10 + '0');
			str[4] = (char) (address % 10 + '0');
			
			// значение настраиваемого параметра
			str[10] = (char) (ron + '0');

			
			str[11] = ETX;
			
			return Encoding.ASCII.GetBytes(str.ToString());
		} // SetRON
		
		// серверные коды ответов
		private static readonly byte[] ackMask = new byte[] { (byte) ACK };
		
		/// <summary>
		/// The tilt and pan set patterns differ only in the last character of their first section,
		/// matching the '1' and '0' axis characters that SetTilt and SetPan pass.
		/// </summary>
		private static readonly byte[] setTiltMask = Encoding.ASCII.GetBytes(new string(new char[] { ACK, STX }) + "AD**;GC7:202E4C1" + new string(new char[] { ETX, STX }) + "AD**;GC7:2029**8" + new string(new char[] { ETX, STX }) + "AD**;GC7:2029**1" + new string(new char[] { ETX }));
		
		private static readonly byte[] setPanMask = Encoding.ASCII.GetBytes(new string(new char[] { ACK, STX }) + "AD**;GC7:202E4C0"   + new string(new char[] { ETX, STX }) + "AD**;GC7:2029**8" + new string(new char[] { ETX, STX }) + "AD**;GC7:2029**1"   + new string(new char[] { ETX }));
		
		private static readonly byte[] setZoomMask = Encoding.ASCII.GetBytes(new string(new char[] { ACK, STX }) + "AD**;GC7:202E4B0" + new string(new char[] { ETX, STX }) + "AD**;GC7:2029**8" + new string(new char[] { ETX, STX }) + "AD**;GC7:2029**1" + new string(new char[] { ETX }));
		
		/// <summary>
		/// The tilt query pattern uses labels C and D, and the pan query pattern uses A and B.
		/// These are the labels ExtractValue searches for in the reply.
		/// </summary>
		private static readonly byte[] getTiltMask = Encoding.ASCII.GetBytes(new string(new char[] { ACK, STX }) + "AD**;GC7:2023C**" + new string(new char[] { ETX, STX }) + "AD**;GC7:2023D**" + new string(new char[] { ETX }));
		
		private static readonly byte[] getPanMask = Encoding.ASCII.GetBytes(new string(new char[] { ACK, STX }) + "AD**;GC7:2023A**" + new string(new char[] { ETX, STX }) + "AD**;GC7:2023B**" + new string(new char[] { ETX }));


		private static readonly byte[] ronMask = Encoding.ASCII.GetBytes("");
	}
}
