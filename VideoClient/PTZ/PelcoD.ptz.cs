using System;
using System.Globalization;

namespace ptz {
	/// <summary>
	/// Pelco-D messages are returned as lower-case hex text, two characters per byte.
	/// </summary>
	public class PelcoD : IPTZ {
    public PelcoD(int address) {
      this.address = address;
    }

    public ProtocolType Type {
      get {
        return ProtocolType.PelcoD;
      }
    }

    const string hextable = "0123456789abcdef"; // lower-case 
    int address;

    // Message is always SEVEN bytes.  The length is not included in the data.
    // It is always composed of:
    //   255  =  start flag
    //   Address = camera address/ID
    //   Command1 = first command byte
    //   Command2 = second command byte
    //   Data1 = contains pan speed
    //   Data2 = contains tilt speed
    //   Checksum = sum of address, command and data bytes
    private static string GetMessage(byte address, byte command1, byte command2, byte data1, byte data2) {
      // Checksum is sum of address+cmd1+cmd2+data1+data2
      byte checksum = (byte)(address+command1+command2+data1+data2);
      // hextable is indexed by nibble, so every byte gives exactly two characters and the message
      // is always 14 characters.
      return string.Format("ff{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
        hextable[address >> 4], hextable[address & 0xf],
        hextable[command1 >> 4], hextable[command1 & 0xf],
        hextable[command2 >> 4], hextable[command2 & 0xf],
        hextable[data1 >> 4], hextable[data1 & 0xf],
        hextable[data2 >> 4], hextable[data2 & 0xf],
        hextable[checksum >> 4], hextable[checksum & 0xf]);
    }

    // directions are 1-9 with 5 being STOP
    private static byte ptz_dir(int direction) {
      byte dir;
      switch (direction) {
        case  1: dir = 0x14; break; // up left
        case  2: dir = 0x10; break; // up
        case  3: dir = 0x12; break; // up right
        case  4: dir = 0x04; break; // left
        case  5: dir = 0x00; break; // shouldn't happen            
        case  6: dir = 0x02; break; // right
        case  7: dir = 0x0c; break; // down left
        case  8: dir = 0x08; break; // down
        case  9: dir = 0x0a; break; // down right
        default: dir = 0x00; break;
      }
      return dir;
    }

    // speeds are 1-15 with 0 being STOP
    public string command_pantilt(int direction, int speed) {
      // Speed 0 sends all-zero commands, which is the stop for pan, tilt, zoom and focus alike.
      if (speed == 0) return GetMessage((byte)address, 0, 0, 0, 0);
      // Maps the 1-15 scale onto this table, which is not linear. Speeds outside 1-15 pass through
      // unchanged and are then truncated to a byte.
      switch (speed) {
        case  1: speed = 0x1; break;
        case  2: speed = 0x2; break;
        case  3: speed = 0x4; break;
        case  4: speed = 0x8; break;
        case  5: speed = 0x10; break;
        case  6: speed = 0x14; break;
        case  7: speed = 0x19; break;
        case  8: speed = 0x1E; break;
        case  9: speed = 0x23; break;
        case 10: speed = 0x28; break;
        case 11: speed = 0x2d; break;
        case 12: speed = 0x32; break;
        case 13: speed = 0x38; break;
        case 14: speed = 0x3f; break;
        case 15: speed = 0x40; break;
      }
      // The same speed is used for both pan and tilt.
      return GetMessage((byte)address, 0, ptz_dir(direction), (byte)speed, (byte)speed);
    }

    // Zoom is a single direction: in or out - so the direction must be specified.
    // 'speed' is considered boolean.
    public string command_zoom(int direction, int speed) {
      if (speed == 0) return GetMessage((byte)address, 0, 0, 0, 0);
      if (direction == 1) return GetMessage((byte)address, 0, 0x20, 0, 0);
      return GetMessage((byte)address, 0, 0x40, 0, 0);
    }

    // Focus does not have a speed - either it's going or it's stopped.
    public string command_focus(int direction, int speed) {
      if (speed == 0) return GetMessage((byte)address, 0, 00, 0, 0);
      // Focus near sets bit 0 of command1, while focus far sets bit 7 of command2.
      if (direction == 1) return GetMessage((byte)address, 0x1, 00, 0, 0);
      return GetMessage((byte)address, 0, 0x80, 0, 0);
    }

    // Autopan
    public string command_autopan(bool on) {
      if (on) return GetMessage((byte)address, 0x90, 0x00, 0, 0);
      return GetMessage((byte)address, 0x10, 0x00, 0, 0);
    }

    // Sends the camera to its preprogrammed home position
    public string command_home() {
      return null;
    }

    // Store = true is the camera must store this preset position.
    public string command_preset(int preset_no, bool store) {
      // Command2 0x03 stores a preset and 0x07 recalls it. The preset number goes in data2 and is
      // truncated to a byte.
      if (store) return GetMessage((byte)address, 0x00, 0x3, 0x00, (byte)preset_no);
      return GetMessage((byte)address, 0x00, 0x7, 0x00, (byte)preset_no);
    }

    // address - контроллер, которому адресована пересылка
    public bool parse_command_preset(string value, ref int address, ref int preset_no) {
      // Matches only recall messages: characters 4-9 are cmd1 00, cmd2 07, data1 00. The value
      // must have at least 12 characters, or Substring throws outside the try block.
      if (!value.StartsWith("ff") || value.Substring(4,6) != "000700") return false;
      try {
        address = Int32.Parse(value.Substring(2, 2), NumberStyles.AllowHexSpecifier);
        // The checksum is not verified.
        preset_no = Int32.Parse(value.Substring(10, 2), NumberStyles.AllowHexSpecifier);
      } catch {
        return false;
      }
      return true;
    }


    // Menu command
    public string command_menu(PTZProtocolMenuCommands menu_cmd) {
      return null;
    }

    public bool СлатьСтопПриКоммандахМеню {get {return false;}}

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
