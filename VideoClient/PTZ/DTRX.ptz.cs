using System;

namespace ptz {
	/// <summary>
	/// DTRX messages are two hex bytes: the address with bit 7 set, then a one-byte command code.
	/// </summary>
	public class DTRX : IPTZ {
    public DTRX(int address) {
      this.address = address;
    }

    public ProtocolType Type {
      get {
        return ProtocolType.DTRX;
      }
    }

    const string hextable = "0123456789abcdef"; // lower-case 
    int address;


    // Message is always SEVEN bytes.  The first is the address and the remaining 
    // six bytes are fixed and correspond to the command.
    // Address requires '1' for the upper four bits - per the manual:
    // "The upper four bits of the address are always 1xxx", where xxx
    // is the address of the camera and is settable base 0.
    // Therefore the address for camera ID 0 would be 0x80.
    // Each camera provides a secondary address that allows communications
    // with all cameras (0xff).  But this function will ignore that and
    // only use the base camera ID.
    private static string common_prefix(int address) {
      // Only the high bit is forced. Addresses above 0x7F keep their own bits, and any value above
      // 0xFF would index past hextable.
      address |= 0x80;
      return string.Format("{0}{1}",
        hextable[address >> 4], hextable[address & 0xf]);
    }

    // directions are 1-9 with 5 being STOP
    private static string ptz_dir(int direction) {
      string dir;
      switch (direction) {
        case  1: dir = "16"; break; // up left
        case  2: dir = "15"; break; // up
        case  3: dir = "14"; break; // up right
        case  4: dir = "17"; break; // left
        // 19 is the stop code. Unknown directions and direction 0 also map to it.
        case  5: dir = "19"; break; // STOP (19? .. will stop and zero out next time...)
        case  6: dir = "13"; break; // right
        case  7: dir = "18"; break; // down left
        case  8: dir = "11"; break; // down
        case  9: dir = "12"; break; // down right
        default: dir = "19"; break;
      }
      return dir;
    }

    // speed is not used in DTRX.  The command.direction of zero means STOP.
    public string command_pantilt(int direction, int speed) {
      // With speed 0 the direction becomes 0, which falls to the default stop code. Any non-zero
      // speed moves at the camera's single speed.
      if(speed == 0) direction = 0;
      return string.Format("{0}{1}", common_prefix(address), ptz_dir(direction));
    }

    // direction is boolean - zoom in or zoom out
    // speed - not used
    public string command_zoom(int direction, int speed) {
      if(speed == 0)
        return string.Format("{0}30", common_prefix(address));
      
      // Unlike the other protocols, any non-zero direction counts as zoom in, not just 1.
      if (direction != 0) return string.Format("{0}09", common_prefix(address));
      return string.Format("{0}0a", common_prefix(address));
    }

    // direction is boolean - focus near or focus far
    // speed - not used
    public string command_focus(int direction, int speed) {
      if (speed == 0) return string.Format("{0}30", common_prefix(address));
      if (direction != 0) return string.Format("{0}0c", common_prefix(address));
      return string.Format("{0}0b", common_prefix(address));
    }

    // Autopan
    public string command_autopan(bool on) {
      // The same code is sent whether on is true or false.
      return string.Format("{0}0e", common_prefix(address));
    }

    // unknown Sends the camera to its preprogrammed home position
    public string command_home() {
      return null;
    }

    // unknown Store = true is the camera must store this preset position.
    public string command_preset(int preset_no, bool store) {
      return null;
    }

    // unknown address - контроллер, которому адресована пересылка
    public bool parse_command_preset(string value, ref int address, ref int preset_no) {
      return false;
    }


    // unknown Menu command
    public string command_menu(PTZProtocolMenuCommands menu_cmd) {
      return null;
    }

    public bool СлатьСтопПриКоммандахМеню {get {return false;}}

    /// <summary>
    /// Presets are not supported here; command_preset returns null and parsing always fails.
    /// </summary>
    public bool ПоддерживаемУстановкуПредпозицииПоАдресу {get {return false;}}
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
