/*
 * Builds the messages that drive one camera at a fixed address, using the protocol this class
 * reports as its Type. Manual moves, zoom, focus, presets, menu keys and auto-pan are returned as
 * strings of hex-digit pairs: a common address prefix, then an opcode and parameter nibbles.
 * Absolute positioning, position queries, autofocus and the RON setting are STX/ETX-framed ASCII
 * byte arrays, each wrapped in a ptz.Command together with a reply pattern. Both SetPTZ overloads
 * read prevPan, prevTilt and prevZoom to order the axis moves, and overwrite them on every call.
 */
using System;
using System.Text;
using ptz;

namespace PTZ
{
	public class Panas850 : IPTZ
	{
		/// <summary>
		/// Written as two decimal digits into every message, so only 0–99 encode as two characters.
		/// </summary>
		private int address;
		/// <summary>
		/// Last targets passed to SetPTZ. They start at zero, so the first call measures its moves
		/// from 0.
		/// </summary>
		private double prevPan, prevTilt, prevZoom;
		private const char STX='\x02';
		private const char ETX='\x03';
		private const char ACK='\x06';

		public int Address
		{
			get { return address; }
		}
		public Panas850(int address)
		{
			this.address=address;
		}

		public ProtocolType Type
		{
			get { return ProtocolType.Panasonic_850; }
		}

		/// <summary>
		/// Writes each decimal digit of the address as "3" followed by the digit, which is that
		/// digit's ASCII code in hex. For example, 7 gives "3037" and 12 gives "3132".
		/// </summary>
		private static string AddrToHex(int val)
		{
			string result=
				val<10 ? string.Format("303{0}",val) :
				string.Format("3{0}3{1}",val/10,val%10);
			return result;
		}

		private static string common_prefix(int address)
		{
			string result=string.Format("024144{0}3b4743373a",AddrToHex(address));
			return result;
		}
		/// <summary>
		/// Strips both prefix fragments and reads characters 1 and 3 of the remainder as tens and
		/// units, so "3132" gives 12. A non-digit or a remainder that is too short throws, which is
		/// caught, and -1 is returned.
		/// </summary>
		static int parse_common_prefix(string value)
		{
			value=value.Replace("024144","").Replace("3b4743373a","");
			try
			{
				int n10=int.Parse(value[1].ToString());
				int n1=int.Parse(value[3].ToString());
				int n=n10*10+n1;
				return n;
			}
			catch
			{
			}
			return -1;
		}
		/// <summary>
		/// Keeps only the low nibble and emits the hex code of its hex character: 5 gives "35", 10
		/// gives 4 and 10-9=1, so "41", and 15 gives "46". Higher bits are lost, so 16 gives "30".
		/// </summary>
		private static string fourBitsToASCIIHex(int val)
		{
			val&=0xF;
			string result;
			if(val<10)
				result=string.Format("3{0}",val);
			else
				result=string.Format("4{0}",val-9);
			return result;
		}
		/// <summary>
		/// Reverses fourBitsToASCIIHex: "41" gives 1+9=10 and "37" gives 7. A non-digit second
		/// character throws, and callers catch it.
		/// </summary>
		private static int ASCIIHex2fourBits(string str)
		{
			int result=int.Parse(str[1].ToString());
			if(str[0]=='4')
				result+=9;
			return result;
		}
		/// <summary>
		/// Every direction not listed, including stop, falls to "31".
		/// </summary>
		private static string ptz_dir(int direction)
		{
			string result;
			switch(direction)
			{
				case Directions.LEFT_DOWN:
					result="46";
					break;
				case Directions.DOWN:
					result="45";
					break;
				case Directions.RIGHT_DOWN:
					result="44";
					break;
				case Directions.LEFT:
					result="38";
					break;
				case Directions.RIGHT:
					result="43";
					break;
				case Directions.LEFT_UP:
					result="39";
					break;
				case Directions.UP:
					result="41";
					break;
				case Directions.RIGHT_UP:
					result="42";
					break;
				default:
					result="31";
					break;
			}
			return result;
		}
		/// <summary>
		/// With a positive speed, the direction code is followed by the speed nibble twice; speed
		/// 17 sends the same as 1 because only four bits survive. Zero or negative speed yields one
		/// fixed message whatever the direction.
		/// </summary>
		public string command_pantilt(int direction, int speed)
		{
			if(speed>0)
				return
					string.Format("{0}39303238{1}{2}{2}03",common_prefix(address),ptz_dir(direction),fourBitsToASCIIHex(speed));
			return
				string.Format("{0}3930323831303003",common_prefix(address),fourBitsToASCIIHex(speed));
		}

		/// <summary>
		/// Speed 0 is sent as 8. Any other speed has 1 subtracted and is wrapped into 0..3, so
		/// speeds 1 and 5 both send 0. WIDE adds 4: speed 2 wide gives 1|4=5, sent as "35".
		/// </summary>
		public string command_zoom(int direction, int speed)
		{
			int val=0;
			if(speed==0)
				val=8;
			else
			{
				speed--;
				speed&=0x3;
				val|=speed;
			}
			if(direction==Directions.WIDE)
				val|=4;

			return
				string.Format("{0}393032{1}30303003",common_prefix(address),fourBitsToASCIIHex(val));
		}

		/// <summary>
		/// Uses the same nibble layout as command_zoom, with FOCUS_FAR adding 4. A stop toward far
		/// gives 8|4=12, sent as "43".
		/// </summary>
		public string command_focus(int direction, int speed)
		{
			int val=0;
			if(speed==0)
				val=8;
			else
			{
				speed--;
				speed&=0x3;
				val|=speed;
			}
			if(direction==Directions.FOCUS_FAR)
				val|=0x4;

			return
				string.Format("{0}393033343030{1}03",common_prefix(address),fourBitsToASCIIHex(val));
		}

		public string command_home()
		{
			return
				string.Format("{0}3930333030353803",common_prefix(address));
		}

		public string command_autopan(bool on)
		{
			if(on)
				return
					string.Format("{0}3230323133303003",common_prefix(address));
			else
				return
					string.Format("{0}3230323133303103",common_prefix(address));
		}

		/// <summary>
		/// Converts the 1-based number to 0..63, clamping values outside that range, and adds 100
		/// when storing, then sends the high and low nibbles. Storing preset 5 gives
		/// 4+100=104=0x68, sent as "36","38". Recalling 70 clamps to 63=0x3F, sent as "33","46".
		/// </summary>
		public string command_preset(int preset_no, bool store)
		{
			preset_no--;

			if(preset_no<0)
				preset_no=0;
			else if(preset_no>63)
				preset_no=63;

			if(store)
				preset_no+=100;

			return
				string.Format("{0}3930333030{1}{2}03",common_prefix(address),fourBitsToASCIIHex(preset_no>>4),fourBitsToASCIIHex(preset_no&0xF));
		}

		/// <summary>
		/// Matches the 1..64 range that command_preset clamps to.
		/// </summary>
		public void get_preset_range(out int max, out int min)
		{
			max=64;
			min=1;
		}

		/// <summary>
		/// Finds the preset opcode, parses the address from everything before it, then turns the
		/// next four characters back into a 1-based number: "3046" gives 0x0F+1=16. If the address
		/// fails to parse, address is left at -1 and false is returned. preset_no changes only when
		/// both nibbles decode.
		/// </summary>
		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			int n=value.IndexOf("3930333030");
			if(n<0) return false;
			address=parse_common_prefix(value.Substring(0,n));
			if(address<0) return false;
			value=value.Substring(n+"3930333030".Length,4);

			try
			{
				int preset_no_hi=ASCIIHex2fourBits(value.Substring(0,2));
				int preset_no_lo=ASCIIHex2fourBits(value.Substring(2,2));
				preset_no=(preset_no_hi<<4)|preset_no_lo;
				preset_no++;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Any menu command outside the listed cases returns null instead of a message.
		/// </summary>
		public string command_menu(PTZProtocolMenuCommands cmd)
		{
			string menu_cmd=string.Empty;
			switch(cmd)
			{
				case PTZProtocolMenuCommands.DOWN:
					menu_cmd="34";
					break;
				case PTZProtocolMenuCommands.LEFT:
					menu_cmd="35";
					break;
				case PTZProtocolMenuCommands.OFF:
					menu_cmd="31";
					break;
				case PTZProtocolMenuCommands.ON:
					menu_cmd="30";
					break;
				case PTZProtocolMenuCommands.RET:
					menu_cmd="42";
					break;
				case PTZProtocolMenuCommands.RIGHT:
					menu_cmd="33";
					break;
				case PTZProtocolMenuCommands.SET:
					menu_cmd="41";
					break;
				case PTZProtocolMenuCommands.SUBMENU2:
					menu_cmd="43";
					break;
				case PTZProtocolMenuCommands.UP:
					menu_cmd="32";
					break;
				default:
					return null;
			}

			return
				string.Format("{0}303032313934{1}03",common_prefix(address),menu_cmd);
		}
		/// <summary>
		/// These are constant capability answers. The three home-position setters below return
		/// null, which matches the false flag.
		/// </summary>
		public bool СлатьСтопПриКоммандахМеню { get { return false; } }
		public bool ПоддерживаемУстановкуДомашнейПредпозиции { get { return false; } }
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

		public bool ПоддерживаемПолучениеТекущегоПоложения { get { return true; } }

		/// <summary>
		/// Queries tilt first, then pan. Each request frame is paired with the reply pattern for
		/// that axis, and the numeric arguments go to ptz.Command unchanged.
		/// </summary>
		ptz.Command[] IPTZ.GetPTZ()
		{
			ptz.Command[] res=new ptz.Command[]
			{
				new ptz.Command(GetTilt(address),getTiltMask,250000,1,2,1),
				new ptz.Command(GetPan(address),getPanMask,250000,1,2,1)
			};
			return res;
		}

		/// <summary>
		/// Zoom moves last when it rises and first otherwise. Pan and tilt are sent largest change
		/// first, with ties going to tilt. For example, from (0,0,1) to (90,10,2) the order is pan,
		/// tilt, zoom, then autofocus.
		/// </summary>
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom)
		{
			ptz.Command[] res=new ptz.Command[4];
			ptz.Command tiltCmd=new ptz.Command(SetTilt(address,tilt),setTiltMask,250000,1,2,1);
			ptz.Command panCmd=new ptz.Command(SetPan(address,pan),setPanMask,250000,1,2,1);
			ptz.Command zoomCmd=new ptz.Command(SetZoom(address,zoom),setZoomMask,250000,1,2,1);
			double panDiff=Math.Abs(prevPan-pan), tiltDiff=Math.Abs(prevTilt-tilt);

			if(zoom>prevZoom)
			{
				if(panDiff>tiltDiff)
				{
					res[0]=panCmd;
					res[1]=tiltCmd;
				}
				else
				{
					res[0]=tiltCmd;
					res[1]=panCmd;
				}
				res[2]=zoomCmd;
			}
			else
			{
				res[0]=zoomCmd;
				if(panDiff>tiltDiff)
				{
					res[1]=panCmd;
					res[2]=tiltCmd;
				}
				else
				{
					res[1]=tiltCmd;
					res[2]=panCmd;
				}
			}
			// Autofocus always comes after every axis command.
			res[3]=new ptz.Command(AFOneShot(address),250000,2);
			// The targets are stored only after the array is built, so the next call measures its
			// moves from these values.
			prevPan=pan;
			prevTilt=tilt;
			prevZoom=zoom;
			return res;
		}

		/// <summary>
		/// Leaves prevZoom untouched, so a later three-axis call still compares against the zoom it
		/// last sent.
		/// </summary>
		ptz.Command[] IPTZ.SetPTZ(double pan, double tilt)
		{
			ptz.Command[] res=new ptz.Command[3];
			ptz.Command tiltCmd=new ptz.Command(SetTilt(address,tilt),setTiltMask,250000,1,2,1);
			ptz.Command panCmd=new ptz.Command(SetPan(address,pan),setPanMask,250000,1,2,1);
			double panDiff=Math.Abs(prevPan-pan), tiltDiff=Math.Abs(prevTilt-tilt);

			if(panDiff>tiltDiff)
			{
				res[0]=panCmd;
				res[1]=tiltCmd;
			}
			else
			{
				res[0]=tiltCmd;
				res[1]=panCmd;
			}
			res[2]=new ptz.Command(AFOneShot(address),250000,2);
			prevPan=pan;
			prevTilt=tilt;
			return res;
		}

		ptz.Command[] IPTZ.SetRON(int ron)
		{
			return new ptz.Command[]{new ptz.Command(SetRON(address,ron),250000,2)};
		}

		/// <summary>
		/// Each access creates a new analyzer, so accumulated coordinates and flags start empty
		/// again.
		/// </summary>
		IЭкстракторКоординат IPTZ.ЭкстракторКоординат
		{
			get { return new АнализаторОтветаКамеры(); }
		}

		private static readonly byte[] ackMask=new byte[]{6};
		/// <summary>
		/// These are the reply patterns handed to ptz.Command. The set patterns differ only in the
		/// axis characters, which match those passed to Get_SetCrdCmd for the same axis.
		/// </summary>
		private static readonly byte[] setTiltMask=
			Encoding.ASCII.GetBytes("\x06\x02AD**;GC7:202E4C1\x03\x02AD**;GC7:2029**8\x03\x02AD**;GC7:2029**1\x03");
		private static readonly byte[] setPanMask=
			Encoding.ASCII.GetBytes("\x06\x02AD**;GC7:202E4C0\x03\x02AD**;GC7:2029**8\x03\x02AD**;GC7:2029**1\x03");
		private static readonly byte[] setZoomMask=
			Encoding.ASCII.GetBytes("\x06\x02AD**;GC7:202E4B0\x03\x02AD**;GC7:2029**8\x03\x02AD**;GC7:2029**1\x03");
		private static readonly byte[] getTiltMask=
			Encoding.ASCII.GetBytes("\x06\x02AD**;GC7:2023C**\x03\x02AD**;GC7:2023D**\x03");
		private static readonly byte[] getPanMask=
			Encoding.ASCII.GetBytes("\x06\x02AD**;GC7:2023A**\x03\x02AD**;GC7:2023B**\x03");
		private static readonly byte[] ronMask=
			Encoding.ASCII.GetBytes("");

		/// <summary>
		/// Wraps pan into [0,360): -10 becomes 350 and 725 becomes 5.
		/// </summary>
		private byte[] SetPan(int address, double pan)
		{
			return Encoding.ASCII.GetBytes(Get_SetCrdCmd(address,(pan%360+360)%360,'C','0'));
		}
		private byte[] SetTilt(int address, double tilt)
		{
			return Encoding.ASCII.GetBytes(Get_SetCrdCmd(address,tilt,'C','1'));
		}
		private byte[] SetZoom(int address, double zoom)
		{
			return Encoding.ASCII.GetBytes(Get_SetCrdCmd(address,zoom,'B','0'));
		}
		private byte[] GetPan(int address)
		{
			return Encoding.ASCII.GetBytes(Get_GetCmdCrd(address,'0','3','A','3','B'));
		}
		private byte[] GetTilt(int address)
		{
			return Encoding.ASCII.GetBytes(Get_GetCmdCrd(address,'0','3','C','3','D'));
		}
		private byte[] GetZoom(int address)
		{
			return Encoding.ASCII.GetBytes(Get_GetCmdCrd(address,'1','4','9','4','A'));
		}

		/// <summary>
		/// Fills the '*' slots of the template: STX at 0, address digits at 3–4, the axis
		/// characters at 15–16, the value digits at 22–23 and 30–31, and ETX at 33. The three
		/// colon-separated parts go out in one frame.
		/// </summary>
		private string Get_SetCrdCmd(int address, double val, char firstChar, char secondChar)
		{
			StringBuilder cmd=new StringBuilder("*AD**;GCN:20214**:2022**8:2022**1*");
			cmd[0]=STX;
			cmd[3]=(char)(address/10+(int)'0');cmd[4]=(char)(address%10+(int)'0');
			cmd[15]=firstChar;
			cmd[16]=secondChar;
			// Tenths are truncated. For example, 123.45 gives 1234, so '1','2' go to 22–23 and
			// '3','4' go to 30–31. Four digits cover 0.0–999.9.
			int pos=(int)(val*10);
			cmd[22]=(char)(pos/1000+(int)'0');
			cmd[23]=(char)((pos%1000)/100+(int)'0');
			cmd[30]=(char)((pos%100)/10+(int)'0');
			cmd[31]=(char)(pos%10+(int)'0');
			cmd[33]=ETX;
			string res=cmd.ToString();
			return res;
		}
		/// <summary>
		/// Fills address digits at 3–4 and axis characters at 13–15 and 22–23, then puts ETX at 25.
		/// </summary>
		private string Get_GetCmdCrd(int address, char char1, char char2, char char3, char char4, char char5)
		{
			StringBuilder cmd=new StringBuilder("*AD**;GCF:202***0:2020**0*");
			cmd[0]=STX;
			cmd[3]=(char)(address/10+(int)'0');cmd[4]=(char)(address%10+(int)'0');
			cmd[13]=char1;
			cmd[14]=char2;
			cmd[15]=char3;
			cmd[22]=char4;
			cmd[23]=char5;
			cmd[25]=ETX;
			string res=cmd.ToString();
			return res;
		}
		static byte[] AFOneShot(int address)
		{
			StringBuilder cmd=new StringBuilder("*AD**;GC7:9030057*");
			cmd[0]=STX;
			cmd[3]=(char)(address/10+(int)'0');cmd[4]=(char)(address%10+(int)'0');
			cmd[17]=ETX;
			byte[] result=Encoding.ASCII.GetBytes(cmd.ToString());
			return result;
		}
		static byte[] SetRON(int address, int ron)
		{
			// Any value outside 0..7 becomes 0, so the parameter is always one digit.
			if(ron<0 || ron>7) ron=0;
			StringBuilder cmd=new StringBuilder("*AD**;RON:**");
			cmd[0]=STX;
			cmd[3]=(char)(address/10+(int)'0');
			cmd[4]=(char)(address%10+(int)'0');
			cmd[10]=(char)(ron+(int)'0');
			cmd[11]=ETX;
			byte[] result=Encoding.ASCII.GetBytes(cmd.ToString());
			return result;
		}

		/// <summary>
		/// A single instance accumulates readings across successive reply buffers.
		/// </summary>
		public class АнализаторОтветаКамеры:IЭкстракторКоординат
		{
			private double pan, tilt;
			private bool получилиPan, получилиTilt;

			/// <summary>
			/// Pan is parsed on every call. Once both flags are set, the method returns before
			/// parsing tilt, so tilt stops updating from then on. The flags are never cleared.
			/// </summary>
			public bool получитьКоординаты(byte[] data, out double pan, out double tilt)
			{
				string msg=Encoding.ASCII.GetString(data);
				if(ExtractValue(msg,"GC7:2023A","GC7:2023B",ref this.pan)) получилиPan=true;
				pan=this.pan;
				tilt=this.tilt;
				if(получилиPan && получилиTilt) return true;
				if(ExtractValue(msg,"GC7:2023C","GC7:2023D",ref this.tilt)) получилиTilt=true;
				tilt=this.tilt;
				return получилиPan && получилиTilt;
			}

			/// <summary>
			/// Uses the first occurrence of each label. The two characters after str1 are hundreds
			/// and tens, and the two after str2 are units and tenths, so "2023A12…2023B34" gives
			/// 123.4. A '*' in any slot returns false with value unchanged. Reading past the end
			/// throws, which is caught, and false is returned.
			/// </summary>
			private static bool ExtractValue(string msg, string str1,
				string str2, ref double value)
			{
				try
				{
					int index=msg.IndexOf(str1);
					if(index>=0)
					{
						int index2=msg.IndexOf(str2);
						if(index2>=0)
						{
							int index3=index+str1.Length;
							char ch1=msg[index3];
							char ch2=msg[index3+1];
							char ch3=msg[index2+str2.Length];
							char ch4=msg[index2+str2.Length+1];
							if(ch1=='*' || ch2=='*' || ch3=='*' || ch4=='*')
								return false;
							value=((Convert.ToDouble(ch1-'0'))*100) + ((Convert.ToDouble(ch2-'0'))*10) +
								Convert.ToDouble(ch3-'0')+(Convert.ToDouble(ch4-'0'))/10;
							return true;
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}
	}
}
