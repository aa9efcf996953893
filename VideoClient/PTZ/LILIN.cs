/*
 * Builds command strings for the LILIN camera protocol, each six lowercase hex characters: the
 * address byte and then two data bytes. The address is set once in the constructor and is cast to
 * a byte for every command. Pan/tilt, zoom, focus, auto-pan, preset and menu commands are encoded
 * here. Home-position and absolute-position requests are not supported, so they return null or
 * empty command arrays.
 */
using System;
using ptz;

namespace PTZ
{
	public class LILIN : IPTZ
	{
		private int address;
		public int Address { get { return address; } }

		public LILIN(int address)
		{
			this.address=address;
		}
	
		public ProtocolType Type
		{
			get { return ProtocolType.LILIN; }
		}

		const string hextable="0123456789abcdef";

		/// <summary>
		/// Encodes the address and data bytes as high and low nibbles through the lookup table, so
		/// bytes 0x01, 0x08, 0xFF become "0108ff".
		/// </summary>
		static string GetMessage(byte address, byte data1, byte data2)
		{
			string message=
				string.Format("{0}{1}{2}{3}{4}{5}",
				hextable[address>>4],hextable[address&0xF],
				hextable[data1>>4],hextable[data1&0xF],
				hextable[data2>>4],hextable[data2&0xF]);
			return message;
		}
		/// <summary>
		/// Returns a bit mask: 1 is right, 2 is left, 4 is up and 8 is down, and diagonals are sums
		/// of these (left-down is 8+2=10). Any other direction gives 0.
		/// </summary>
		private static byte ptz_dir(int direction)
		{
			byte result;
			switch(direction)
			{
				case Directions.LEFT_DOWN:
					result=10;
					break;
				case Directions.DOWN:
					result=8;
					break;
				case Directions.RIGHT_DOWN:
					result=9;
					break;
				case Directions.LEFT:
					result=2;
					break;
				case Directions.RIGHT:
					result=1;
					break;
				case Directions.LEFT_UP:
					result=6;
					break;
				case Directions.UP:
					result=4;
					break;
				case Directions.RIGHT_UP:
					result=5;
					break;
				default:
					result=0;
					break;
			}
			return result;
		}
		/// <summary>
		/// When speed is zero or less, or the direction has no mapping, dir stays 0 and data2 is
		/// 255 as the stop form. Otherwise speed is halved and clamped to 1..7, then written to
		/// bits 3-5 and 0-2 with the high bit set: speed 10 becomes 5, and 128|40|5 gives 0xAD.
		/// </summary>
		public string command_pantilt(int direction, int speed)
		{
			byte dir=0, val=128;
			if(speed>0)
			{
				dir=ptz_dir(direction);
				speed>>=1;
				if(speed>7)
					speed=7;
				else if(speed==0)
					speed=1;
				val|=(byte)((speed<<3)|speed);
			}
			if(dir==0) return GetMessage((byte)address,dir,255);
			return GetMessage((byte)address,dir,val);
		}

		/// <summary>
		/// Speed 0 sends the stop code 0x00. Any direction other than TELE zooms the other way.
		/// </summary>
		public string command_zoom(int direction, int speed)
		{
			if(speed==0) return GetMessage((byte)address,0x00,0xFF);
			if(direction==Directions.TELE)
				return GetMessage((byte)address,0x10,0xFF);
			else
				return GetMessage((byte)address,0x20,0xFF);
		}

		public string command_focus(int direction, int speed)
		{
			if(speed==0) return GetMessage((byte)address,0x00,0xFF);
			if(direction==Directions.FOCUS_NEAR)
				return GetMessage((byte)address,0x80,0xFF);
			else
				return GetMessage((byte)address,0x40,0xFF);
		}

		public string command_autopan(bool on)
		{
			if(on) return GetMessage((byte)address,0x00,0x0A);
			else return GetMessage((byte)address,0x00,0xD2);
		}

		public string command_home()
		{
			return null;
		}

		/// <summary>
		/// The preset number is clamped to 0..63. Recall adds 64 to the address and puts the preset
		/// in the first data byte, so address 2 with preset 5 gives "420500". Store adds 128 to the
		/// address and sends the fixed bytes 0x03 0xFF.
		/// </summary>
		public string command_preset(int preset_no, bool store)
		{
			preset_no=Math.Max(0,Math.Min(preset_no,0x3F));
			if(store) return GetMessage((byte)(address+128),0x03,0xFF);
			return GetMessage((byte)(address+64),(byte)preset_no,0x00);
		}

		public void get_preset_range(out int max, out int min)
		{
			max=63;
			min=1;
		}

		/// <summary>
		/// Reverses the recall form: a leading hex byte from 65 to 128 is an address offset by 64,
		/// and the next two hex characters are the preset. A short, null or non-hex value makes the
		/// parse throw, and the method then returns false.
		/// </summary>
		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			bool result=false;
			try
			{
				int addr=int.Parse(
					value.Substring(0,2),
					System.Globalization.NumberStyles.HexNumber);
				if(addr>64 && addr<129)
				{
					int prnum=int.Parse(
						value.Substring(2,2),
						System.Globalization.NumberStyles.HexNumber);
				
					address=addr-64;
					preset_no=prnum;
					result=true;
				}
			}
			catch
			{
				return false;
			}
			return result;
		}

		/// <summary>
		/// The arrow commands use pan/tilt speed 1. Halving that gives 0, which is raised back to
		/// 1, so the speed byte is 0x89.
		/// </summary>
		public string command_menu(PTZProtocolMenuCommands cmd)
		{
			switch(cmd)
			{
				case PTZProtocolMenuCommands.ON:
					return GetMessage((byte)address,0x00,0x06);
				case PTZProtocolMenuCommands.OFF:
					return GetMessage((byte)address,0x00,0x03);
				case PTZProtocolMenuCommands.DOWN:
					return command_pantilt(Directions.DOWN,1);
				case PTZProtocolMenuCommands.LEFT:
					return command_pantilt(Directions.LEFT,1);
				case PTZProtocolMenuCommands.RIGHT:
					return command_pantilt(Directions.RIGHT,1);
				case PTZProtocolMenuCommands.UP:
					return command_pantilt(Directions.UP,1);
				default:
					return null;
			}
		}

		public bool СлатьСтопПриКоммандахМеню { get { return false; } }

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
		/// This protocol has no absolute positioning, so these members return empty command arrays
		/// and a null extractor.
		/// </summary>
		ptz.Command[] IPTZ.GetPTZ() { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom) { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt) { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetRON(int ron) { return new ptz.Command[0]; }
		IЭкстракторКоординат IPTZ.ЭкстракторКоординат { get { return null; } }
	}
}
