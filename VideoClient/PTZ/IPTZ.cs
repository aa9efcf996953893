/*
 * Declares how camera control is selected and expressed. ProtocolType picks a protocol, and
 * PTZProtocolMenuCommands lists the menu actions. IPTZ, bound to one address, turns motion,
 * preset, home and menu requests into command strings or ptz.Command arrays. IЭкстракторКоординат
 * reads pan and tilt from received bytes.
 */
using System;
using System.ComponentModel;

namespace PTZ
{
  public enum PTZProtocolMenuCommands
  {
    STOP, ON, OFF, ON_OFF, UP, RIGHT, DOWN, LEFT, SET, RET, SUBMENU2, MENU_ON, ESC, SELECT, CONFIRM,
    // the menu dialog's names (MENU_BEGIN/MENU_END: the start and end of a menu session, for protocols that have them)
    MENU_BEGIN, MENU_END,
    /// <summary>
    /// The aliases add no new values. MENU_ENTER equals SET (8), MENU_OFF equals ESC (12) and
    /// MENU_BEGIN is 15, so a switch cannot have separate cases for an alias and its target.
    /// </summary>
    MENU_UP = UP, MENU_DOWN = DOWN, MENU_LEFT = LEFT, MENU_RIGHT = RIGHT, MENU_ENTER = SET, MENU_ESC = RET,
    MENU_SUB2 = SUBMENU2, MENU_ON_OFF = ON_OFF, MENU_OFF = ESC, MENU_SELECT = SELECT, MENU_CONFIRM = CONFIRM, Menu = MENU_ON
  }
  public enum ProtocolType
  {
    /// <summary>
    /// Values follow position: Выкл is 0, SrvImp 8 and ipCam 14. _UNDEFINE is explicitly -1.
    /// </summary>
    Выкл, PelcoD, Panasonic_850, DTRX,  CNB800, LILIN, Fastrax, Everfocus,
    [Browsable(false)]
    SrvImp,
    Pelco_P, PelcoD_Intellect, ВидеозаписьV1399, SamsungSPC, Onvif, ipCam,
    /// <summary>
    /// No protocol chosen yet (several cameras selected with different protocols).
    /// </summary>
    [Browsable(false)]
    _UNDEFINE = -1,
    /// <summary>
    /// The aliases share their targets' values (Pelco_D is 1, None is 0), so converting one of
    /// those numbers to a name may give either name.
    /// </summary>
    [Browsable(false)]
    Pelco_D = PelcoD,
    [Browsable(false)]
    None = Выкл,
  }

  public interface IPTZ
  {
    int Address { get; }
    ProtocolType Type { get; }
    string command_pantilt(int direction, int speed);
    string command_zoom(int direction, int speed);
    string command_focus(int direction, int speed);
    string command_autopan(bool on);
    string command_home();
    string command_preset(int preset_no, bool store);
    /// <summary>
    /// Results are written to out parameters, maximum first.
    /// </summary>
    void get_preset_range(out int max, out int min);
    string command_menu(PTZProtocolMenuCommands menu_cmd);
    /// <summary>
    /// Returns whether parsing succeeded. Address and preset number are passed by ref.
    /// </summary>
    bool parse_command_preset(string value, ref int address, ref int preset_no);
    bool СлатьСтопПриКоммандахМеню { get; }
    bool ПоддерживаемУстановкуДомашнейПредпозиции { get; }
    string command_setHomePosition();
    string command_setHomePositionEnabled(bool homePosEnabled);
    string command_setHomePositionWaitMinutes(int waitMinutes);
    ptz.Command[] GetPTZ();
    ptz.Command[] SetPTZ(double pan, double tilt, double zoom);
    ptz.Command[] SetPTZ(double pan, double tilt);
    ptz.Command[] SetRON(int ron);
    IЭкстракторКоординат ЭкстракторКоординат { get; }
    bool ПоддерживаемПолучениеТекущегоПоложения { get; }
  }

  public interface IЭкстракторКоординат
  {
    /// <summary>
    /// Returns whether coordinates were found in data. Pan and tilt are written to out parameters.
    /// </summary>
    bool получитьКоординаты(byte[] data, out double pan, out double tilt);
  }
}
