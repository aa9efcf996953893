using System;
using System.Net.Sockets;

namespace ptz
{
	public class LILIN: IPTZ
	{
		#region константы
		int address;
		const string hextable = "0123456789abcdef";
		#endregion

		#region конструкторы
		public LILIN(int address)
		{
			this.address = address;
		} // LILIN
		#endregion
		
		#region сводные методы

		public ProtocolType Type
		{
			get { return ProtocolType.LILIN; }
		}
		
		static string GetMessage(byte address, byte data1, byte data2)
		{
			return String.Format("{0}{1}{2}{3}{4}{5}", hextable[address >> 4], hextable[address & 0x0f],
			                     hextable[data1 >> 4], hextable[data1 & 0x0f], hextable[data2 >> 4], hextable[data2 & 0x0f]);
		} // GetMessage
		
		#endregion
		
		#region PTZ
		private static byte ptz_dir(int direction)
		{
			byte result;
			switch (direction)
			{
				case 1:
					result = 0x0A;
					break;
				case 2:
					result = 0x08;
					break;
				case 3:
					result = 0x09;
					break;
				case 4:
					result = 0x02;
					break;
				case 6:
					result = 0x01;
					break;
				case 7:
					result = 0x06;
					break;
				case 8:
					result = 0x04;
					break;
				case 9:
					result = 0x05;
					break;
				default:
					result = 0x00;
					break;
			}
			return result;
		} // ptz_dir


		public string command_pantilt(int direction, int speed)
		{
			byte data1 = 0, data2 = 0x80;
			if (speed > 0)
			{
				data1 = ptz_dir(direction);
				speed >>= 1;
				if (speed > 7)
					speed = 7;
				else if (speed == 0)
					speed = 1;
				data2 |= (byte) ((speed << 3) | speed);
			}

			if (data1 == 0) 
				return GetMessage((byte) address, data1, 0xFF);
			return GetMessage((byte) address, data1, data2);
		} // command_pantilt


		public string command_zoom(int direction, int speed)
		{
			if (speed == 0)
				return GetMessage((byte) address, 0x00, 0xFF);

			if (direction == 1)
				return GetMessage((byte) address, 0x10, 0xFF);

			return GetMessage((byte) address, 0x20, 0xFF);
			
		} // command_zoom

		public string command_focus(int direction, int speed)
		{
			if (speed == 0)
				return GetMessage((byte) address, 0x00, 0xFF);

			if (direction == 1)
				return GetMessage((byte) address, 0x80, 0xFF);

			return GetMessage((byte) address, 0x40, 0xFF);
			
		} // command_focus


		public string command_autopan(bool on)
		{
			if (on)
				return GetMessage((byte) address, 0x00, 0x0A);
			return GetMessage((byte) address, 0x00, 0xD2);
			
		} 

		public string command_home()
		{
			//для данного протокола не используемая
			return null;
		} // command_home

		public string command_preset(int preset_no, bool store)
		{
			preset_no = Math.Max(0, Math.Min(preset_no, 63));
			if (store)
				return GetMessage((byte) (address+128), 0x03, 0xFF);
			return GetMessage((byte) (address+64), (byte) preset_no, 0);
			
		} // command_preset

		///<summary>
		///<para> value.Substring(0, 2) = адрес камеры + 64; value.Substring(2, 2) = номер предустановки </para>
		///</summary>
		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			bool res = false;
			try
			{
				int x1 = int.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				if (x1 > 64 && x1 < 129)
				{
					int x2 = int.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
					
					// вычитаем смещение 64, добавляемое в command_preset
					address = x1 - 64;
					preset_no = x2;
					res = true;
				}
			}
			catch { }
			return res;
		} // parse_command_preset


		public string command_menu(PTZProtocolMenuCommands cmd)
		{
			switch (cmd)
			{
				case PTZProtocolMenuCommands.ON:
					return GetMessage((byte) address, 0, (byte) 0x06);
				case PTZProtocolMenuCommands.OFF:
					return GetMessage((byte) address, 0, (byte) 0x03);
				case PTZProtocolMenuCommands.DOWN:
					return this.command_pantilt(2, 1);
				case PTZProtocolMenuCommands.LEFT:
					return this.command_pantilt(4, 1);
				case PTZProtocolMenuCommands.RIGHT:
					return this.command_pantilt(6, 1);
				case PTZProtocolMenuCommands.UP:
					return this.command_pantilt(8, 1);
			}

			return null;
			
		} // command_menu
		#endregion
		
		#region некоторые методы PTZ для всех PTZ протоколов

		/// <summary>
		/// Для некоторых PTZ после снятия команды перемещения нужно слать команду остановки: например, left - send command, 
		/// clear left - send command, send command_stop. Для данного протокола это ненужно: left - send command, clear left
		/// </summary>
		public bool СлатьСтопПриКоммандахМеню
		{
			get { return false; }
		} // СлатьСтопПриКоммандахМеню

		/// <summary>
		/// Могут некоторые PTZ менять предустановку по ранее выставленному адресу, или учитывается выставляемый в пустоту 
		/// адрес по пресету камеры
		/// </summary>
		public bool ПоддерживаемУстановкуПредпозицииПоАдресу
		{
			get { return false; }
		} // ПоддерживаемУстановкуПредпозицииПоАдресу
		
		/// <summary>
		/// касательно любых PTZ, есть PTZ, у которых реализован функционал по запросу и получению текущих координат 
		/// </summary>
		public bool ПоддерживаемПолучениеТекущегоПоложения
		{
			get { return false; }
		} // ПоддерживаемПолучениеТекущегоПоложения
		
		#endregion
		#region переопределение методов реализуемого интерфейса
		
		Command[] IPTZ.GetPTZ()
		{
			Command[] cmd = new Command[0];
			return cmd;
		} // GetPTZ

		Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom)
		{
			Command[] cmd = new Command[0];
			return cmd;
		} // SetPTZ

		Command[] IPTZ.SetPTZ(double pan, double tilt)
		{
			Command[] cmd = new Command[0];
			return cmd;
		} // SetPTZ
		
		Command[] IPTZ.SetRON(int ron)
		{
			Command[] cmd = new Command[0];
			return cmd;
		} // SetRON

		IЭкстракторКоординат IPTZ.ЭкстракторКоординат
		{
			get { return null; }
		}
		#endregion
	}
}
