/*
 * Encodes PTZ requests for one CNB800 camera address as hex text. GetMessage frames each request
 * as a 0x2a start byte followed by address, command, two data bytes and a checksum, each of those
 * bytes carried as two ASCII hex digits. Motion, lens and menu requests share command 0x75, with
 * data1 choosing the action and 0x09 stopping. Presets use 0xC7 to store and 0xC8 to recall, and
 * parse_command_preset decodes the recall form. The absolute positioning members yield nothing to
 * send.
 */
using System;
using System.Globalization;

namespace ptz {
  public class CNB800 : IPTZ {
    public CNB800(int address) {
      this.address = address;
    }

    public ProtocolType Type {
      get {
        return ProtocolType.CNB800;
      }
    }

    const string hextable = "0123456789abcdef"; // lower-case 
    /// <summary>
    /// Only its low eight bits reach the wire, since every message casts it to byte.
    /// </summary>
    int address;

    /// <summary>
    /// Writes the ASCII codes of the byte's two upper-case hex digits as hex text, so 0xC7 becomes
    /// "4337".
    /// </summary>
    private static string Dec2HexStr(byte data) {
      int d1 = data >> 4;
      int d2 = data & 0xf;
      string res;
      if (d1 < 10) res = string.Format("3{0}", d1);
      else res = string.Format("4{0}", d1-9);
      if (d2 < 10) res += string.Format("3{0}", d2);
      else res += string.Format("4{0}", d2-9);
      return res;
    }

    /// <summary>
    /// Sums the ASCII codes of the two upper-case hex digits for the checksum; 0x75 gives 0x37 +
    /// 0x35 = 0x6C.
    /// </summary>
    private static int Dec2HexSum(byte data) {
      int d1 = data>>4;
      if (d1 > 9)
        d1 += 0x37;
      else
        d1 += 0x30;
      int d2 = data & 0xf;
      if (d2 > 9)
        d2 += 0x37;
      else
        d2 += 0x30;
      return d1 + d2;
    }

    private static string GetMessage(byte address, byte command, byte data1, byte data2) {
      // Example for address 1, command 0x75, data 0x09, 0x00: 0x2a + 0x61 + 0x6C + 0x69 + 0x60 =
      // 0x1C0, so cs is 0xC0 and the result is "2a3031373530393030304330".
      byte cs = (byte)(0x2a + Dec2HexSum(address) + Dec2HexSum(command) + Dec2HexSum(data1) + Dec2HexSum(data2));
      return string.Format("2a{0}{1}{2}{3}{4}", Dec2HexStr(address),Dec2HexStr(command),Dec2HexStr(data1),Dec2HexStr(data2),Dec2HexStr(cs));
    }

    // directions are 1-9 with 5 being STOP
    private static byte ptz_dir(int direction) {
      byte dir;
      // Diagonals, 5 and out-of-range values give 0, which command_pantilt replaces with the stop
      // value.
      switch (direction) {
        case  1: dir = 0; break; // up left
        case  2: dir = 0x3f; break; // up
        case  3: dir = 0; break; // up right
        case  4: dir = 0x3D; break; // left
        case  5: dir = 0; break; // shouldn't happen            
        case  6: dir = 0x3C; break; // right
        case  7: dir = 0; break; // down left
        case  8: dir = 0x3E; break; // down
        case  9: dir = 0; break; // down right
        default: dir = 0; break;
      }
      return dir;
    }

    public string command_pantilt(int direction, int speed) {
      byte d = 0;
      // A speed of zero or below leaves d at 0 and so sends stop.
      if (speed > 0) d = ptz_dir(direction); // таблица некорректно работает со скоростью, так что всегда делаем максимально быстро
      // 0x09 is the same stop value that zoom, focus and the STOP menu entry send.
      if (d == 0) return GetMessage((byte)address, 0x75, 0x09, 0x00);
      return GetMessage((byte)address, 0x75, d, 0x00);
    }

    public string command_zoom(int direction, int speed) {
      if (speed == 0) return GetMessage((byte)address, 0x75, 0x09, 0x00);
      // Any nonzero speed, negative included, moves the lens: direction 1 sends 0x02, any other
      // direction 0x04.
      if (direction == 1) return GetMessage((byte)address, 0x75, 0x02, 0);
      return GetMessage((byte)address, 0x75, 0x04, 0x00);
    }

    // direction is 0 or 1.
    // Focus does not have a speed - either it's going or it's stopped.
    public string command_focus(int direction, int speed) {
      if (speed == 0) return GetMessage((byte)address, 0x75, 0x09, 0x00);
      if (direction == 1) return GetMessage((byte)address, 0x75, 0x05, 0x00);
      return GetMessage((byte)address, 0x75, 0x06, 0x00);
    }

    // Autopan
    public string command_autopan(bool on) {
      return null;
    }

    // Sends the camera to its preprogrammed home position
    public string command_home() {
      return null;
    }

    // Store = true is the camera must store this preset position.
    public string command_preset(int preset_no, bool store) {
      // preset_no is cast to byte, so values above 255 wrap.
      if (store) return GetMessage((byte)address, 0xC7, (byte)preset_no, 0x00);
      return GetMessage((byte)address, 0xC8, (byte)preset_no, 0x00);
    }

    // address - контроллер, которому адресована пересылка
    public bool parse_command_preset(string value, ref int address, ref int preset_no) {
      // Characters 2-5 hold the address, 6-9 the command and 10-13 data1; "4338" is 0xC8 in this
      // form, so only recall messages match.
      if (!value.StartsWith("2a") || value.Substring(6, 4) != "4338") return false;
      try {
        int dec1 = Int32.Parse(value.Substring(2, 2), NumberStyles.AllowHexSpecifier);
        int dec2 = Int32.Parse(value.Substring(4, 2), NumberStyles.AllowHexSpecifier);
        // Turns each ASCII code back into a nibble, so "3035" gives 0 and 5, which is 0x05.
        // Results go to the ref parameter address, which hides the field.
        if (dec1 > 0x39) dec1 -= 0x37;
        else dec1 -= 0x30;
        if (dec2 > 0x39) dec2 -= 0x37;
        else dec2 -= 0x30;
        address = dec1 * 0x10 + dec2;

        dec1 = Int32.Parse(value.Substring(10, 2), NumberStyles.AllowHexSpecifier);
        dec2 = Int32.Parse(value.Substring(12, 2), NumberStyles.AllowHexSpecifier);
        if (dec1 > 0x39) dec1 -= 0x37;
        else dec1 -= 0x30;
        if (dec2 > 0x39) dec2 -= 0x37;
        else dec2 -= 0x30;
        preset_no = dec1 * 0x10 + dec2;

      } catch {
        // A non-hex character makes parsing fail, and the method then returns false.
        return false;
      }
      return true;
    }


    // Menu command
    public string command_menu(PTZProtocolMenuCommands cmd) {
      byte dir;
      // These data bytes coincide with other actions: UP with zoom 0x02, DOWN with zoom 0x04,
      // RIGHT and LEFT with focus 0x05 and 0x06, and STOP with the stop code.
      switch (cmd) {
        case PTZProtocolMenuCommands.UP: dir = 2; break;
        case PTZProtocolMenuCommands.RIGHT: dir = 5; break;
        case PTZProtocolMenuCommands.DOWN: dir = 4; break;
        case PTZProtocolMenuCommands.LEFT: dir = 6; break;
        case PTZProtocolMenuCommands.STOP: dir = 9; break;
        case PTZProtocolMenuCommands.ON_OFF: dir = 0x11; break;
        default: return null;
      }
      return GetMessage((byte)address, 0x75, dir, 0x00);
    }

    public bool СлатьСтопПриКоммандахМеню {get {return true;}}

    public bool ПоддерживаемУстановкуПредпозицииПоАдресу {get {return true;}}
    public bool ПоддерживаемПолучениеТекущегоПоложения { get { return false; } }



    #region IPTZ Members


    Command[] IPTZ.GetPTZ() {
      return new Command[0];
    }

    Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom) {
      return new Command[0];
    }

    Command[] IPTZ.SetPTZ(double pan, double tilt) {
      return new Command[0];
    }

    Command[] IPTZ.SetRON(int ron) {
      return new Command[0];
    }

    #endregion

    #region IPTZ Members

    IЭкстракторКоординат IPTZ.ЭкстракторКоординат {
      get { return null; }
    }

    #endregion
  }
}
