/*
 * Builds CNB800 command strings for a camera at a fixed address. Each byte of the address, the
 * command, two data fields and a checksum is written as the hex text of the ASCII codes of its
 * upper-case hex digits, after a "2a" start. Pan/tilt, zoom, focus and menu use command 0x75, with
 * data1 choosing the action and 0x09 meaning stop. Presets use 0xC7 to store and 0xC8 to recall,
 * and parse_command_preset decodes recall messages back into address and preset number.
 */
using System;
using ptz;

namespace PTZ
{
	public class CNB800 : IPTZ
	{
		private int address;
		public int Address { get { return address; } }

		const string hextable="0123456789abcdef";

		public CNB800(int address)
		{
			this.address=address;
		}

		public ProtocolType Type
		{
			get { return ProtocolType.CNB800; }
		}
		/// <summary>
		/// Gives the ASCII codes of a byte's upper-case hex digits as hex text, e.g. 0x3C gives
		/// "3343"; digits A-F become 41..46 because 'A' is 0x41.
		/// </summary>
		private static string Dec2HexStr(byte data)
		{
			int h=data>>4, l=data&0xf;
			string str;
			if(h<10)
				str=string.Format("3{0}",h);
			else
				str=string.Format("4{0}",h-9);
			if(l<10)
				str+=string.Format("3{0}",l);
			else
				str+=string.Format("4{0}",l-9);
			return str;
		}
		/// <summary>
		/// Sums the ASCII codes of both hex digits, e.g. 0x3C gives 0x33 + 0x43 = 0x76; the
		/// checksum adds these sums rather than raw bytes.
		/// </summary>
		private static int Dec2HexSum(byte data)
		{
			int h=data>>4;
			if(h>9)
				h+=0x37;
			else
				h+=0x30;
			int l=data&0xf;
			if(l>9)
				l+=0x37;
			else
				l+=0x30;
			return h+l;
		}
		static string GetMessage(byte address, byte command, byte data1, byte data2)
		{
			// The start code '*' (0x2a) plus the digit sums of all four fields, truncated to a
			// byte; it is encoded like the fields, so every message is 22 characters.
			byte checksum=(byte)((byte)'*'+Dec2HexSum(address)+Dec2HexSum(command)+Dec2HexSum(data1)+Dec2HexSum(data2));
			string message=
				"2a"
				+Dec2HexStr(address)
				+Dec2HexStr(command)
				+Dec2HexStr(data1)
				+Dec2HexStr(data2)
				+Dec2HexStr(checksum);
			return message;
		}
		/// <summary>
		/// Maps Directions constants to data1 codes; diagonal and unknown directions give 0, which
		/// command_pantilt turns into a stop.
		/// </summary>
		private static byte ptz_dir(int direction)
		{
			byte result;
			switch(direction)
			{
				case Directions.LEFT_DOWN:
					result=0x00;
					break;
				case Directions.DOWN:
					result=0x3f;
					break;
				case Directions.RIGHT_DOWN:
					result=0x00;
					break;
				case Directions.LEFT:
					result=0x3d;
					break;
				case Directions.RIGHT:
					result=0x3C;
					break;
				case Directions.LEFT_UP:
					result=0x00;
					break;
				case Directions.UP:
					result=0x3e;
					break;
				case Directions.RIGHT_UP:
					result=0x00;
					break;
				default:
					result=0x00;
					break;
			}
			return result;
		}
		public string command_pantilt(int direction, int speed)
		{
			byte dir=0;
			// No speed is sent, so any positive speed gives the same message; zero or negative
			// speed stops.
			if(speed>0)
				dir=ptz_dir(direction);
			if(dir==0) return GetMessage((byte)address,0x75,0x09,0x00);
			return GetMessage((byte)address,0x75,dir,0x00);
		}

		public string command_zoom(int direction, int speed)
		{
			if(speed==0)
				return GetMessage((byte)address,0x75,0x09,0x00);
			speed*=10;
			// Any direction other than TELE, including WIDE, gives data1 0x04.
			if(direction==Directions.TELE)
				return GetMessage((byte)address,0x75,0x02,0x00);
			else
				return GetMessage((byte)address,0x75,0x04,0x00);
		}

		public string command_focus(int direction, int speed)
		{
			if(speed==0)
				return GetMessage((byte)address,0x75,0x09,0x00);
			// Any direction other than FOCUS_NEAR gives data1 0x06.
			if(direction==Directions.FOCUS_NEAR)
				return GetMessage((byte)address,0x75,0x05,0x00);
			else
				return GetMessage((byte)address,0x75,0x06,0x00);
		}

		public string command_autopan(bool on)
		{
			return null;
		}

		public string command_home()
		{
			return null;
		}

		public string command_preset(int preset_no, bool store)
		{
			// The cast keeps only the low byte of preset_no; the range 1..99 from get_preset_range
			// fits.
			if(store)
				return GetMessage((byte)address,0xC7,(byte)preset_no,0x00);
			return GetMessage((byte)address,0xC8,(byte)preset_no,0x00);
		}

		public void get_preset_range(out int max, out int min)
		{
			max=99;
			min=1;
		}

		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			// Accepts only recall messages: characters 6-9 "4338" are the ASCII text of 0xC8.
			// Input shorter than 10 characters throws here, outside the try; shorter than 14
			// returns false below.
			if(!value.StartsWith("2a") ||
				value.Substring(6,4)!="4338")
				return false;
			try
			{
				int h=int.Parse(
					value.Substring(2,2),
					System.Globalization.NumberStyles.HexNumber);
				int l=int.Parse(
					value.Substring(4,2),
					System.Globalization.NumberStyles.HexNumber);
				// Hex parsing reads each pair as an ASCII code, turned back into a digit value,
				// e.g. "3341" gives 3*16 + 10 = 0x3A.
				if(h>57) h-=55;
				else h-=48;
				if(l>57) l-=55;
				else l-=48;
				address=h*16+l;
				h=int.Parse(
					value.Substring(10,2),
					System.Globalization.NumberStyles.HexNumber);
				l=int.Parse(
					value.Substring(12,2),
					System.Globalization.NumberStyles.HexNumber);
				if(h>57) h-=55;
				else h-=48;
				if(l>57) l-=55;
				else l-=48;
				preset_no=h*16+l;
			}
			catch
			{
				return false;
			}
			return true;
		}

		public string command_menu(PTZProtocolMenuCommands cmd)
		{
			byte menu_cmd;
			switch(cmd)
			{
				case PTZProtocolMenuCommands.UP:
					menu_cmd=0x02;
					break;
				case PTZProtocolMenuCommands.RIGHT:
					menu_cmd=0x05;
					break;
				case PTZProtocolMenuCommands.DOWN:
					menu_cmd=0x04;
					break;
				case PTZProtocolMenuCommands.LEFT:
					menu_cmd=0x06;
					break;
				case PTZProtocolMenuCommands.STOP:
					menu_cmd=0x09;
					break;
				case PTZProtocolMenuCommands.ON_OFF:
					menu_cmd=0x11;
					break;
				default:
					// Menu commands other than these six have no CNB800 code and give null.
					return null;
			}
			return GetMessage((byte)address,0x75,menu_cmd,0x00);
		}
		public bool СлатьСтопПриКоммандахМеню { get { return true; } }
		public bool ПоддерживаемУстановкуДомашнейПредпозиции { get { return false; } }
		public bool ПоддерживаемПолучениеТекущегоПоложения { get { return false; } }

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
		/// These IPTZ members send nothing: they return empty command arrays and no coordinate
		/// extractor.
		/// </summary>
		ptz.Command[] IPTZ.GetPTZ() { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom) { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt) { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetRON(int ron) { return new ptz.Command[0]; }
		IЭкстракторКоординат IPTZ.ЭкстракторКоординат { get { return null; } }
	}
}
