/*
 * Builds Fastrax commands in two forms. Manual pan/tilt, zoom, focus, preset, home and menu
 * commands are text frames: hex for 0xa5, address, command, two data bytes, end byte 0x55 and an
 * additive checksum. Absolute positioning uses raw byte frames wrapped in ptz.Command. GetPTZ
 * requests the current position, and the reply goes to the nested reader returned by
 * ЭкстракторКоординат, which converts 16-bit counts to degrees at 3/320 of a degree per count. The
 * three-argument SetPTZ converts degrees and a zoom factor back to counts and remembers the zoom
 * in prevZoom, which the two-argument SetPTZ reuses.
 */
using System;

namespace PTZ
{
    /// <summary>
    /// Класс управления PTZ устройством, поддерживающим протокол Fastrax
    /// </summary>
    public class Fastrax : IPTZ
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
        /// Maps 0..15 to a lowercase hex digit for GetMessage.
        /// </summary>
        private const string hextable = "0123456789abcdef";

        #endregion

        #region Конструкторы

        /// <summary>
        /// The only mutable state: the zoom of the last SetPTZ call. It starts at 1, which
        /// SetPTZInternal maps to zoom code 0.
        /// </summary>
        private double prevZoom = 1;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="address">Адрес управляемой камеры</param>
        public Fastrax(int address)
        {
            this.address = address;
        }
        #endregion



        #region Реализация интерфейса IPTZ

        public ProtocolType Type
        {
            get { return ProtocolType.Fastrax; }
        }

        /// <summary>
        /// Each mask is handed to ptz.Command together with the request frame. The first byte
        /// matches the expected reply header, and a reply identical to cmdMaskGetPTZ is rejected by
        /// the reply reader as no answer.
        /// </summary>
        internal static readonly byte[] cmdMaskGetPTZ = new byte[] { 0xC5 ,
                                                                   42, 42, 42, 42, 42, 42, 42 };
        internal static readonly byte[] cmdMaskSetPTZ = new byte[] { 0xCC ,
                                                                   42, 42, 42, 42, 42, 42, 42 };

        private static string GetMessage(byte address, byte command, byte data1, byte data2, byte end)
        {
            // The checksum is the 8-bit sum of every preceding byte, including the 0xa5 header.
            // For a stop at address 1: 0xa5+0x01+0x10+0x0d+0x88+0x55 = 416, which truncates to
            // 0xa0, giving "a501100d8855a0".
            byte check_sum = (byte)(0xa5 + address + command + data1 + data2 + end);
            return string.Format("a5{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
                hextable[address >> 4], hextable[address & 0xf],
                hextable[command >> 4], hextable[command & 0xf],
                hextable[data1 >> 4], hextable[data1 & 0xf],
                hextable[data2 >> 4], hextable[data2 & 0xf],
                hextable[end >> 4], hextable[(end & 0xf)],
                hextable[check_sum >> 4], hextable[check_sum & 0xf]);
        }

        /// <summary>
        /// Packs two nibbles centred on 8, where 0x88 means no motion. Directions 4 and 6 move only
        /// the high nibble below or above 8, and directions 2 and 8 move only the low nibble.
        /// Clamping speed to 7 keeps each nibble within 1..15. For example, direction 9 at speed 3
        /// gives (11&lt;&lt;4)|11 = 0xbb.
        /// </summary>
        private static byte ptz_dir(int direction, int speed)
        {
            speed = Math.Min(speed, 7);

            int dir_code;
            switch (direction)
            {
            case 1:
                dir_code = ((8 - speed)<<4)|(8 - speed);
                break;
            case 2:
                dir_code = 0x80 | (8 - speed);
                break;
            case 3:
                dir_code = ((speed + 8)<<4)|(8 - speed);
                break;
            case 4:
                dir_code = ((8 - speed)<<4)|8;
                break;
            case 6:
                dir_code = ((speed + 8)<<4)|8;
                break;
            case 7:
                dir_code = ((8 - speed)<<4)|(speed + 8);
                break;
            case 8:
                dir_code = 0x80 | (speed + 8);
                break;
            case 9:
                dir_code = ((speed + 8)<<4)|(speed + 8);
                break;
            default:
                dir_code = 0x88;
                break;
            }
            return (byte)dir_code;
        }

        public string  command_pantilt(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            // Zero speed sends the same stop frame (data 13, 0x88) that zoom and focus use.
            if(speed == 0)
                return GetMessage((byte)address, 0x10, 13, 0x88, 85);

            byte speed_code = 0x0d;
            if(speed == 15) // FULLSPEED
                speed_code =  0x4d;
            else if(speed > 7)
                speed = 7;
            // After clamping, the speed reaches the frame only through the direction nibbles from
            // ptz_dir.
            return  GetMessage((byte)address, 0x10, speed_code, ptz_dir(direction, speed), 85);
        }

        public string  command_zoom(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            if(speed == 0)
                return GetMessage((byte)address, 0x10, 13, 0x88, 85);

            // Only direction 1 selects data 14; every other direction, including 0, selects 12.
            if(direction == 1) // zoom in
                return GetMessage((byte)address, 0x10, 14, 0x88, 85);
            else
                return GetMessage((byte)address, 0x10, 12, 0x88, 85);
        }

        public string  command_focus(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            if(speed == 0)
                return GetMessage((byte)address, 0x10, 13, 0x88, 85);

            // Only direction 1 selects data 3; any other direction selects 4.
            if(direction == 1) // открыть диафрагму
                return GetMessage((byte)address, 0x10, 3, 0x88, 85);
            else
                return GetMessage((byte)address, 0x10, 4, 0x88, 85);
        }

        public string  command_autopan(bool on)
        {
            return null;
        }

        public string  command_home()
        {
            // Home uses command 0x1D, with both data bytes at the bare 0x80 flag.
            return GetMessage((byte)address, 0x1D, 0x80, 0x80, 85);
        }

        public string  command_preset(int preset_no, bool store)
        {
            // The preset number is split into nibbles, each ORed with 0x80. Preset 35 (0x23)
            // becomes data bytes 0x82 and 0x83. Store uses command 0x27 and recall uses 0x11.
            if(store)
                return GetMessage((byte)address, 0x27, (byte)(0x80 |((preset_no >> 4) & 0xf) ), (byte)(0x80 |(preset_no & 0xf)), 85);
            return GetMessage((byte)address, 0x11, (byte)(0x80 |((preset_no >> 4) & 0xf) ), (byte)(0x80 |(preset_no & 0xf)), 85);
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99;
            min = 1;
        }

        public bool  parse_command_preset(string value, ref int address, ref int preset_no)
        {
            // Only recall frames (command "11" at characters 4..5) are recognised; store frames
            // return false.
            if(!value.StartsWith("a5") || value.Substring(4, 2) != "11")
                return false;

            try
            {
                address = int.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                // Characters 7 and 9 are the low hex digits of the two data bytes, which drops the
                // 0x80 flag. "82" and "83" give 2 and 3, which rebuild preset 35.
                int n1 = int.Parse(value.Substring(7, 1), System.Globalization.NumberStyles.HexNumber);
                int n2 = int.Parse(value.Substring(9, 1), System.Globalization.NumberStyles.HexNumber);
                preset_no = (n1 << 4) | n2;
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        // Для помнящих: эти комманды для старой конфигурации камеры. 
        // Чтобы повернуть направление управления джойстиком подставьте значение 4 там, где значение 8
        /// <summary>
        /// Формирует команду меню
        /// </summary>
        /// <param name="menu_cmd">команда меню</param>
        /// <returns>строка, содержащая команду, или null, если данная команда в протоколе не предусмотрена.</returns>
        public string command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            // Keys not listed leave res null, which means the protocol has no such command.
            string res = null;
            switch (menu_cmd)
            {
            case PTZProtocolMenuCommands.UP:
                // Menu navigation reuses the pan/tilt frames at the maximum speed of 7.
                res = command_pantilt(8, 7);
                break;
            case PTZProtocolMenuCommands.RIGHT:
                res = command_pantilt(6, 7);
                break;
            case PTZProtocolMenuCommands.DOWN:
                res = command_pantilt(2, 7);
                break;
            case PTZProtocolMenuCommands.LEFT:
                res = command_pantilt(4, 7);
                break;
            case PTZProtocolMenuCommands.MENU_ON:
                // Menu on uses command 25 and escape uses command 31, both with empty 0x80 data
                // bytes.
                res = GetMessage((byte)address, 25, 0x80, 0x80, 85);
                break;
            case PTZProtocolMenuCommands.ESC:
                res = GetMessage((byte)address, 31, 0x80, 0x80, 85);
                break;
            }
            return res;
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
            // True because GetPTZ sends a request and ЭкстракторКоординат returns a reader for the
            // reply.
            get { return true; }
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


        ptz.Command[] IPTZ.GetPTZ() 
        {
            // Sends a 7-byte request with command 0x40, wrapped with a 250000 microsecond response
            // wait. In ptz.Command, a repeat count of 2 raises the try count from 1 to 2, and the
            // 1.0 multiplier sets the total sleep equal to the wait.
            byte[] cmd = GetSmallCommand(address, 0x40, 0x80, 0x88);
            return new ptz.Command[] { new ptz.Command(cmd, cmdMaskGetPTZ, 250000, 1, 2, 1.0) };
        }

        public ptz.Command[] SetPTZ(double pan, double tilt, double zoom)
        {
            // The zoom is stored before building the frame, so a later two-argument call keeps
            // this zoom.
            prevZoom = zoom;
            byte[] cmd = SetPTZInternal(address, pan, tilt, zoom);
            return new ptz.Command[] { new ptz.Command(cmd, cmdMaskSetPTZ, 250000, 1, 2, 1.0) };
        }

        ptz.Command[] IPTZ.SetPTZ(double pan, double tilt)
        {
            // Before any three-argument call, this sends zoom 1.
            return SetPTZ(pan, tilt, prevZoom);
        }

        ptz.Command[] IPTZ.SetRON(int ron)
        {
            // No RON command exists for Fastrax, so an empty array is returned.
            return new ptz.Command[0];
        }


		/// <summary>
		/// Decodes the reply to GetPTZ into pan and tilt degrees. The reply is expected to start
		/// with 0xC5.
		/// </summary>
		private class АнализаторОтветаКамеры : IЭкстракторКоординат
		{
			#region IЭкстракторКоординат Members

			public bool получитьКоординаты(byte[] data, out double pan, out double tilt)
			{
                // Out parameters must be assigned before either throw below; on success both
                // values are overwritten.
                pan = -1000;
                tilt = -1000;
				if(data[0] != 0xC5)
					throw new Exception("Неправильный заголовок.");

                // A reply still identical to the mask means nothing real was received.
                if (Array_Equals(data, cmdMaskGetPTZ))
                    throw new Exception("Невеный формат ответа от управляемой камеры, либо нет связи.");

				// Counts are big-endian: pan from bytes 1..2 and tilt from bytes 3..4. For
				// example, pan count 9600 gives 9600*3/320 = 90 degrees.
				pan  = WheelPositionToDegree(256*data[1]+data[2]);
                tilt = TiltPositionToDegree(256*data[3]+data[4]);
				return true;
			}

            private static bool Array_Equals(byte[] arr1, byte[] arr2)
            {
                // Arrays of different length never match; otherwise every byte is compared.
                if(arr1.Length != arr2.Length)
                    return false;
                
                for(int i=0; i<arr1.Length; i++)
                    if(arr1[i] != arr2[i])
                        return false;

                return true;
            }

			private static double WheelPositionToDegree(int position)
			{
				return (double)position * 3.0 / 320.0;
			}

			private static double TiltPositionToDegree(int position)
			{
				int pos;
				// Counts from 0xF000 upward are read as negative two's complement. For example,
				// 0xF000 gives -4096 counts, or -38.4 degrees; smaller counts stay positive.
				if(position >= 0xF000)
					pos = position - 65536;
				else
					pos = position;

				return (double)pos * 3.0 / 320.0;
			}

			private static double ZoomPositionToZoom(int position)
			{
				return ((double)position * 17 / 16384) + 1;
			}
        }

        IЭкстракторКоординат IPTZ.ЭкстракторКоординат
        {
            get { return new АнализаторОтветаКамеры();}
        }	
#endregion

        /// <summary>
        /// Builds an 11-byte absolute-move frame: 0xa5, address, command 0x41, big-endian pan, tilt
        /// and zoom codes, end byte 0x55 and checksum. This is the inverse of the reply reader's
        /// degree conversion.
        /// </summary>
        private byte[] SetPTZInternal(int address, double pan, double tilt, double zoom)
        {
            int optical_scale = 18;
            int max_zoom = 16384;
        
            // Pan is wrapped into 0..360 degrees before conversion, so a negative pan gives the
            // matching positive code.
            int pan_code  = (int)Math.Floor((((pan % 360) + 360) % 360) * 320.0 / 3.0);
            // Negative tilt is stored as 16-bit two's complement, which TiltPositionToDegree
            // undoes. For example, -10 degrees floors to -1067 counts and is sent as 64469.
            int tilt_code = (int)Math.Floor(tilt * 320.0 / 3.0);
            if (tilt_code < 0)
                tilt_code += 65536;

            int zoom_code = max_zoom;
        
            // Zoom factors 1..18 map linearly onto 0..16384, so 9.5 gives 8.5*16384/17 = 8192. Any
            // factor of 18 or more stays at 16384.
            if (zoom < optical_scale)
            {
                zoom_code = (int)Math.Floor((zoom - 1) * max_zoom / (double)(optical_scale - 1));
            }

            byte[] cmd = new byte[11];
            byte b0 = (byte)(pan_code / 256);
            byte b1 = (byte)(pan_code % 256);
            byte b2 = (byte)(tilt_code / 256);
            byte b3 = (byte)(tilt_code % 256);
            byte b4 = (byte)(zoom_code / 256);
            byte b5 = (byte)(zoom_code % 256);
            
            // As in the text frames, the checksum is the 8-bit sum of every byte before it.
            byte check_sum = (byte)(0xa5 + address + 0x41 + b0 + b1 + b2 + b3 + b4 + b5 + 0x55);

            cmd[0] = 0xa5;
            cmd[1] = (byte)address;
            cmd[2] = 0x41;
            cmd[3] = b0;
            cmd[4] = b1;
            cmd[5] = b2;
            cmd[6] = b3;
            cmd[7] = b4;
            cmd[8] = b5;
            cmd[9] = 0x55;
            cmd[10] = check_sum;

            return cmd;
        }

        /// <summary>
        /// Uses the same 7-byte layout as GetMessage but returns raw bytes; 165 and 85 are the 0xa5
        /// header and 0x55 end byte.
        /// </summary>
        private byte[] GetSmallCommand(int address, byte cmd, byte data1, byte data2)
        {
            byte[] c = new byte[7];
            byte check_sum = (byte)(165 + address + cmd + data1 + data2 + 85);
            c[0] = 0xa5;
            c[1] = (byte)address;
            c[2] = cmd;
            c[3] = data1;
            c[4] = data2;
            c[5] = 0x55;
            c[6] = check_sum;
            return c;
        }
        #endregion    


    }
}
