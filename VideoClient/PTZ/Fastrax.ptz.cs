/*
 * Builds Fastrax frames for one camera address. Motion, lens, home, preset and menu requests come
 * back as hex text from GetMessage. GetPTZ and SetPTZ return raw frames from GetSmallCommand and
 * SetPTZInternal, wrapped in Command objects. Each frame starts with 0xA5 and ends with 0x55 and a
 * one-byte sum checksum. The nested analyzer decodes position replies with the inverse of
 * SetPTZInternal's scale, and the two-argument SetPTZ reuses the zoom last given to the
 * three-argument one, or 1 before any.
 */
using System;
using System.Globalization;

namespace ptz {
	public class Fastrax : IPTZ {
    public Fastrax(int address) {
      this.address = address;
    }

    public ProtocolType Type {
      get {
        return ProtocolType.Fastrax;
      }
    }

    const string hextable = "0123456789abcdef"; // lower-case 
    int address;


    // Message is always SEVEN bytes.  The length is not included in the data.
    // It is always composed of:
    //   0xA5  =  start flag
    //   Address = camera address/ID
    //   Command = defines command
    //   Data1, Data2 = contains pan speed, exposure compensation or anything else
    //   End = fixed 0x55
    //   CS = sum of start flag, address, cmd, data1, data2, end
    private static string GetMessage(byte address, byte command, byte data1, byte data2, byte end) {
      // Checksum is sum of start+address+command+data1+data2+end
      byte cs = (byte)(0xa5 + address + command + data1 + data2 + end);
      // Example, command_home at address 1: 0xA5 + 0x01 + 0x1D + 0x80 + 0x80 + 0x55 = 0x218, kept
      // as 0x18, giving "a5011d80805518".
      return string.Format("a5{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}", hextable[address >> 4], hextable[address & 0xf],
        hextable[command >> 4], hextable[command & 0xf],
        hextable[data1 >> 4], hextable[data1 & 0xf],
        hextable[data2 >> 4], hextable[data2 & 0xf],
        hextable[end >> 4], hextable[end & 0xf],
        hextable[cs >> 4], hextable[cs & 0xf]);
    }

    // directions are 1-9 except 5
    // speed is 0-7, speed == 0 means STOP, speed==7 - MAX speed
    // data1 and data2 are BCD
    private static byte ptz_dir(int direction, int speed) {
      // The result packs pan into the high nibble and tilt into the low one, each centred on 8: up
      // lowers the low nibble, down raises it, left lowers the high one and right raises it. The
      // clamp keeps nibbles within 1-15. Direction 6 at speed 3 gives 0xB8, and speed 0 gives 0x88
      // for any direction.
      speed = Math.Min(speed, 7);
      int cmd;
      switch (direction) {
        case  1: cmd = (8-speed) << 4  | (8 - speed); break; // up left
        case  2: cmd = 0x80  | (8-speed); break; // up
        case  3: cmd = (8+speed)<<4 | (8 - speed); break; // up right
        case  4: cmd = (8-speed) << 4 | 8 ; break; // left
        case  5: cmd = 0x80 + 8; break; // STOP
        case  6: cmd = (8+speed)<<4 | 8; break; // right
        case  7: cmd = (8-speed) << 4 | (8+speed); break; // down left
        case  8: cmd = 0x80 | (8+speed); break; // down
        case  9: cmd = (8+speed) << 4 | (8+speed); break; // down right
        default: cmd = 0x80+8; break;
      }
      return (byte)cmd;
    }

    // speed is 0-15; speed==0 - STOP, speed==15 - MAX, others are gradual
    // but seems that speed>7 are the same as 7, 15 is MAX
    public string command_pantilt(int direction, int speed) {
      speed = Math.Min(speed, 7);
      // Stop sends data 0x0D, 0x88, the same frame that zoom and focus send for speed 0.
      if (speed == 0) 
        return GetMessage((byte)address, 0x10, 0xD, 0x80 | 0x8, 0x55);

      byte type = 0xD; // normal speed
      if (speed == 15) type = 0x4D; // max speed 
      else if (speed > 7) speed = 7; // normal max speed

      // The direction byte goes in data2, after type in data1.
      return GetMessage((byte)address, 0x10, type, ptz_dir(direction, speed), 0x55);
    }

    // direction is 1 or 0, speed is boolean (!)
    public string command_zoom(int direction, int speed) {
      speed = Math.Min(speed, 7);
      if (speed == 0) 
        return GetMessage((byte)address, 0x10, 0xD, 0x80 | 0x8, 0x55);
      
      // Zoom ignores speed beyond zero: direction 1 sends data1 0x0E and other directions 0x0C,
      // both with the centred 0x88.
      if (direction == 1) return GetMessage((byte)address, 0x10, 0xE, 0x80 | 0x8, 0x55);
      return GetMessage((byte)address, 0x10, 0xC, 0x80 | 0x8, 0x55);
    }

    // focus also doesn't have a speed -
    public string command_focus(int direction, int speed) {
      speed = Math.Min(speed, 7);
      if(speed == 0)
        return GetMessage((byte)address, 0x10, 0xD, 0x80 | 0x8, 0x55);
      
      // Direction 1 sends data1 0x03, and other directions 0x04.
      if (direction == 1) return GetMessage((byte)address, 0x10, 0x3, 0x80 | 0x8, 0x55);
      return GetMessage((byte)address, 0x10, 0x4, 0x80 | 0x8, 0x55);
    }

    // Autopan
    public string command_autopan(bool on) {
      return null; // no implemented in Fastrax...
    }

    // Sends the camera to its preprogrammed home position
    public string command_home() {
      return GetMessage((byte)address, 0x1D, 0x80, 0x80, 0x55);
    }

    // Store = true is the camera must store this preset position.
    public string command_preset(int preset_no, bool store) {
      // Each nibble of preset_no is added to 0x80, so only the low eight bits count; preset 35
      // (0x23) gives 0x82, 0x83.
      if (store) 
        return GetMessage((byte)address, 0x27, (byte)(0x80 + ((preset_no >> 4) & 0xf)), (byte)(0x80 + (preset_no & 0xf)), 0x55);
      return GetMessage((byte)address, 0x11, (byte)(0x80 + ((preset_no >> 4) & 0xf)), (byte)(0x80 + (preset_no & 0xf)), 0x55);
    }

    // address - контроллер, которому адресована пересылка
    public bool parse_command_preset(string value, ref int address, ref int preset_no) {
      // Only recall frames match. The address is read as a whole byte and the preset nibbles from
      // indexes 7 and 9, so "a501118283..." gives address 1 and preset 0x23. Parse failures return
      // false.
      if (!value.StartsWith("a5") || value.Substring(4, 2) != "11") return false;
      try {
        address = Int32.Parse(value.Substring(2, 2), NumberStyles.AllowHexSpecifier);
        int pn1 = Int32.Parse(value.Substring(7, 1), NumberStyles.AllowHexSpecifier);
        int pn2 = Int32.Parse(value.Substring(9, 1), NumberStyles.AllowHexSpecifier);
        preset_no = (pn1 << 4) + pn2;
      } catch {
        return false;
      }
      return true;
    }


    // Menu command
    public string command_menu(PTZProtocolMenuCommands menu_cmd) {
      string cmd = null;
      // Arrows reuse command_pantilt at speed 7 with directions 8, 6, 2 and 4; MENU_ON and ESC
      // send 0x19 and 0x1F; other values leave cmd null.
      switch (menu_cmd) {
        case PTZProtocolMenuCommands.UP: cmd = command_pantilt(8, 7); break;
        case PTZProtocolMenuCommands.RIGHT: cmd = command_pantilt(6, 7); break;
        case PTZProtocolMenuCommands.DOWN: cmd = command_pantilt(2, 7); break;
        case PTZProtocolMenuCommands.LEFT: cmd = command_pantilt(4, 7); break;
        case PTZProtocolMenuCommands.MENU_ON: cmd = GetMessage((byte)address, 0x19, 0x80, 0x80, 0x55); break;
        case PTZProtocolMenuCommands.ESC: cmd = GetMessage((byte)address, 0x1f, 0x80, 0x80, 0x55); break;
      }
      return cmd;
    }

    public bool СлатьСтопПриКоммандахМеню {get {return false;}}

    public bool ПоддерживаемУстановкуПредпозицииПоАдресу {get {return true;}}
    public bool ПоддерживаемПолучениеТекущегоПоложения { get { return true; } }

    // *******************************************************************

    class АнализаторОтветаКамеры : IЭкстракторКоординат {
      /// <summary>
      /// Bytes 1-2 form pan and bytes 3-4 tilt, big-endian. A reply not led by 0xC5, or one
      /// identical to cmdMaskGetPTZ, throws, so the method never returns false.
      /// </summary>
      public bool получитьКоординаты(byte[] data, out double pan, out double tilt) {
        pan = -1000;
        tilt = -1000;
        if (data[0] != 0xc5) 
          throw new Exception("Неправильный заголовок.");
        if(ИдентичныеМассивы(data, Fastrax.cmdMaskGetPTZ))
          throw new Exception("Невеный формат ответа от управляемой камеры, либо нет связи.");

        // Example: bytes 0x2E, 0xE0 give 12000, which is 112.5 degrees.
        pan = WheelPositionToDegree(256*data[1] + data[2]);
        tilt = TiltPositionToDegree(256 * data[3] + data[4]);
        return true;

      }

      /// <summary>
      /// Arrays of different lengths count as unequal.
      /// </summary>
      private static bool ИдентичныеМассивы(byte[] arr1, byte[] arr2) {
        if(arr1.Length != arr2.Length)
          return false;
        for(int i = 0; i < arr1.Length; i++) {
          if(arr1[i] != arr2[i])
            return false;
        }
        return true;
      }

      private static double WheelPositionToDegree(int position) {
        return ((double) position*3.0/320.0);
      }

      private static double TiltPositionToDegree(int position) {
        int p;
        // Values from 0xF000 up are read as negative, undoing SetPTZInternal's 16-bit wrap; 0xFEC0
        // becomes -320, which is -3 degrees.
        if(position >= 0xf000) {
          p = position - 0x10000;
        }else {
          p = position;
        }
        return ((double) p*3.0/320.0);
      }
      private static double ZoomPositionToZoom(int position) {
        return ((double) position  *17.0/16384.0 + 1.0);
      }
    }

    /// <summary>
    /// Passed into each Command of the matching kind; the GetPTZ pattern is also used by the
    /// analyzer, where a reply equal to it is an error.
    /// </summary>
    internal static readonly byte[] cmdMaskGetPTZ = new byte[] { 0xC5, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A };
    internal static readonly byte[] cmdMaskSetPTZ = new byte[] { 0xCC, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A };


    private byte[] SetPTZInternal(int address, double pan, double tilt, double zoom) {
      int zoomMax = 18;
      int zoomMaxCode = 16384; // 0x4000 - 16384

      // Pan is truncated to whole degrees and wrapped into [0, 360). A negative pan is
      // shifted by 360 so the code is never negative.
      int p = ((int) pan)%360;
      if(p < 0) p += 360;
      
      // The scale is 320 units per 3 degrees; pan 90 gives 9600 (0x2580), and 359, the largest,
      // gives 38293, which fits in 16 bits.
      int cmd_pan = (int) Math.Floor( ((double) p * 320.0/3.0) );
      int cmd_tilt = (int) Math.Floor((tilt)*320.0/3.0);
      // Negative tilt is stored as 16-bit two's complement: tilt -3 gives -320, stored as 65216
      // (0xFEC0).
      if(cmd_tilt < 0) cmd_tilt += 0x0000ffff + 1;
      
      int cmd_zoom = zoomMaxCode;
      // Zoom 18 or above sends 16384; below that the code scales linearly from 0 at zoom 1, so 9.5
      // gives 8.5 * 16384 / 17 = 8192.
      if(zoom < zoomMax) cmd_zoom = (int) Math.Floor( (double)  (zoom - 1)*zoomMaxCode/(zoomMax-1));

      byte[] data = new byte[11];
      byte cmd_pan_h = (byte) (cmd_pan/256);
      byte cmd_pan_l = (byte) (cmd_pan%256);
      byte cmd_tilt_h = (byte) (cmd_tilt/256);
      byte cmd_tilt_l = (byte) (cmd_tilt%256);
      byte cmd_zoom_h = (byte) (cmd_zoom/256);
      byte cmd_zoom_l = (byte) (cmd_zoom%256);
      // Layout: 0xA5, address, 0x41, pan, tilt and zoom as high/low pairs, 0x55, then the sum of
      // all preceding bytes truncated to a byte, eleven bytes in all.
      byte cs = (byte) (0xa5 + address + 0x41 + cmd_pan_h + cmd_pan_l + cmd_tilt_h + cmd_tilt_l + cmd_zoom_h + cmd_zoom_l + 0x55);
      data[0] = 0xa5;
      data[1] = (byte) address;
      data[2] = 0x41;
      data[3] = cmd_pan_h;
      data[4] = cmd_pan_l;
      data[5] = cmd_tilt_h;
      data[6] = cmd_tilt_l;
      data[7] = cmd_zoom_h;
      data[8] = cmd_zoom_l;
      data[9] = 0x55;
      data[10] = cs;
      return data;
    }

    /// <summary>
    /// Same seven-byte layout and checksum as GetMessage, returned as raw bytes instead of hex
    /// text.
    /// </summary>
    private byte[] GetSmallCommand(int address, byte cmd, byte data1, byte data2) {
      byte[] data = new byte[7];
      byte cs = (byte) (0xa5 + address + cmd + data1 + data2 + 0x55);
      data[0] = 0xa5;
      data[1] = (byte) address;
      data[2] = cmd;
      data[3] = data1;
      data[4] = data2;
      data[5] = 0x55;
      data[6] = cs;
      return data;
    }

    #region IPTZ Members


    Command[] IPTZ.GetPTZ() {
      // The query is command 0x40 with data 0x80, 0x88.
      byte[] data = GetSmallCommand(address,0x40,0x80,0x88);
      return new Command[]{new Command(data, cmdMaskGetPTZ, 250000, 1,2, 1) };
    }

    public Command[] SetPTZ(double pan, double tilt, double zoom) {
      // Stored first so the two-argument overload repeats this zoom.
      prevZoom = zoom;

      byte[] data = SetPTZInternal(address, pan, tilt, zoom);
      return new Command[] { new Command(data, cmdMaskSetPTZ, 250000, 1,2,1) };
    }

    Command[] IPTZ.SetPTZ(double pan, double tilt) {
      return SetPTZ(pan, tilt, prevZoom);
    }

    Command[] IPTZ.SetRON(int ron) {
      return new Command[0];
    }

    #endregion

    #region IPTZ Members

    IЭкстракторКоординат IPTZ.ЭкстракторКоординат {
      // Returns a fresh analyzer on each access; it holds no state.
      get { return new АнализаторОтветаКамеры(); }
    }

    /// <summary>
    /// The starting value of 1 maps to zoom code 0 in SetPTZInternal.
    /// </summary>
    private double prevZoom = 1;

    #endregion
  }
}
