/*
 * Builds Pelco-D control messages as 14-character lower-case hex strings for the camera at a fixed
 * address. It also reads the address and preset number back out of a preset recall message. Each
 * public command method picks the command and data bytes and passes them to GetMessage, which
 * prefixes the 0xFF start byte and appends the checksum.
 */
using System;
using ptz;

namespace PTZ
{
	public class PelcoD : IPTZ
	{
		private int address;
		public int Address { get { return address; } }

		public PelcoD(int address)
		{
			this.address=address;
		}

		public ProtocolType Type
		{
			get { return ProtocolType.PelcoD; }
		}

		/// <summary>
		/// Indexed by a nibble (0-15), so each byte becomes exactly two characters.
		/// </summary>
		const string hextable="0123456789abcdef";

		/// <summary>
		/// The checksum is the sum of the five bytes, kept modulo 256 by the byte cast. Example:
		/// address 1, command2 0x02 and data 0x01, 0x01 give checksum 5 and the message
		/// ff010002010105.
		/// </summary>
		static string GetMessage(byte address, byte command1, byte command2, byte data1, byte data2)
		{
			byte checkSum=(byte)(address+command1+command2+data1+data2);
			string message=
				string.Format("ff{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
				hextable[address>>4],hextable[address&0xF],
				hextable[command1>>4],hextable[command1&0xF],
				hextable[command2>>4],hextable[command2&0xF],
				hextable[data1>>4],hextable[data1&0xF],
				hextable[data2>>4],hextable[data2&0xF],
				hextable[checkSum>>4],hextable[checkSum&0xF]);
			return message;
		}
		/// <summary>
		/// Maps a Directions value to command2 bits, where a diagonal is the OR of its two axes,
		/// e.g. LEFT_DOWN 0x14 = LEFT 0x04 | DOWN 0x10. Any other value gives 0x00, which sets no
		/// movement bits.
		/// </summary>
		private static byte ptz_dir(int direction)
		{
			byte result;
			switch(direction)
			{
				case Directions.LEFT_DOWN:
					result=0x14;
					break;
				case Directions.DOWN:
					result=0x10;
					break;
				case Directions.RIGHT_DOWN:
					result=0x12;
					break;
				case Directions.LEFT:
					result=0x04;
					break;
				case Directions.RIGHT:
					result=0x02;
					break;
				case Directions.LEFT_UP:
					result=0x0C;
					break;
				case Directions.UP:
					result=0x08;
					break;
				case Directions.RIGHT_UP:
					result=0x0A;
					break;
				default:
					result=0x00;
					break;
			}
			return result;
		}
		public string command_pantilt(int direction, int speed)
		{
			// Speed 0 yields the all-zero message, which every motion command in this class uses
			// as its stop.
			if(speed==0) return GetMessage((byte)address,0x00,0x00,0x00,0x00);
			// Maps the 1-15 scale onto a table that is not linear and tops out at 0x40. Other
			// values fall through unchanged and are then truncated by the byte cast, e.g. 300
			// becomes 44.
			switch(speed)
			{
				case 1:
					speed=0x01;
					break;
				case 2:
					speed=0x02;
					break;
				case 3:
					speed=0x04;
					break;
				case 4:
					speed=0x08;
					break;
				case 5:
					speed=0x10;
					break;
				case 6:
					speed=0x14;
					break;
				case 7:
					speed=0x19;
					break;
				case 8:
					speed=0x1E;
					break;
				case 9:
					speed=0x23;
					break;
				case 10:
					speed=0x28;
					break;
				case 11:
					speed=0x2D;
					break;
				case 12:
					speed=0x32;
					break;
				case 13:
					speed=0x38;
					break;
				case 14:
					speed=0x3f;
					break;
				case 15:
					speed=0x40;
					break;
			}
			// The same speed goes into data1 and data2, the pan and tilt speed bytes.
			return GetMessage((byte)address,0x00,ptz_dir(direction),(byte)speed,(byte)speed);
		}

		public string command_zoom(int direction, int speed)
		{
			// Speed only chooses between stop and move. TELE sets command2 0x20, and any other
			// direction sets 0x40.
			if(speed==0) return GetMessage((byte)address,0x00,0x00,0x00,0x00);
			if(direction==Directions.TELE)
				return GetMessage((byte)address,0x00,0x20,0x00,0x00);
			else
				return GetMessage((byte)address,0x00,0x40,0x00,0x00);
		}

		public string command_focus(int direction, int speed)
		{
			if(speed==0) return GetMessage((byte)address,0x00,0x00,0x00,0x00);
			// FOCUS_NEAR sets bit 0 of command1, and any other direction sets command2 0x80.
			if(direction==Directions.FOCUS_NEAR)
				return GetMessage((byte)address,0x01,0x00,0x00,0x00);
			else
				return GetMessage((byte)address,0x00,0x80,0x00,0x00);
		}

		public string command_autopan(bool on)
		{
			// Both states use command1 0x10; switching on adds bit 0x80, giving 0x90.
			if(on) return GetMessage((byte)address,0x90,0x00,0x00,0x00);
			return GetMessage((byte)address,0x10,0x00,0x00,0x00);
		}

		public string command_home()
		{
			return null;
		}

		public string command_preset(int preset_no, bool store)
		{
			// Command2 0x03 stores a preset and 0x07 recalls one. The preset number goes in data2,
			// so values above 255 wrap in the byte cast.
			if(store) return GetMessage((byte)address,0x00,0x03,0x00,(byte)preset_no);
			return GetMessage((byte)address,0x00,0x07,0x00,(byte)preset_no);
		}

		public void get_preset_range(out int max, out int min)
		{
			// Preset numbers 1 through 255, the range that fits in data2.
			max=0xff;
			min=1;
		}

		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			// Accepts only recall messages: characters 4-9 must be command1 00, command2 07 and
			// data1 00. A value under 10 characters makes Substring throw here, outside the try;
			// 10 or 11 characters fail inside it and return false. The checksum is not checked.
			if(!value.StartsWith("ff") ||
				value.Substring(4,6)!="000700")
				return false;
			try
			{
				// The address parameter, not the field, receives characters 2-3; preset_no comes
				// from characters 10-11.
				address=int.Parse(
					value.Substring(2,2),
					System.Globalization.NumberStyles.HexNumber);
				preset_no=int.Parse(
					value.Substring(10,2),
					System.Globalization.NumberStyles.HexNumber);
			}
			catch
			{
				return false;
			}
			return true;
		}

		public string command_menu(PTZProtocolMenuCommands menu_cmd)
		{
			return null;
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
		/// Absolute positioning and position queries yield empty command arrays and no coordinate
		/// extractor.
		/// </summary>
		ptz.Command[] IPTZ.GetPTZ() { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom) { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt) { return new ptz.Command[0]; }
		ptz.Command[] IPTZ.SetRON(int ron) { return new ptz.Command[0]; }
		IЭкстракторКоординат IPTZ.ЭкстракторКоординат { get { return null; } }
	}
}
