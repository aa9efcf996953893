/*
 * Declares the supported camera pan/tilt/zoom protocols, the menu command codes, and the contract
 * each protocol implements. The contract covers string commands for movement, zoom, focus,
 * autopan, home, presets and menus, Command arrays for reading and setting position, plus
 * capability flags and a coordinate extractor.
 */
using System;

namespace ptz
{
    public enum ProtocolType {Выкл, PelcoD, Panasonic_850, DTRX, CNB800, LILIN, Fastrax};

    public enum PTZProtocolMenuCommands
    {
        STOP = 0,
        ON = 1,
        OFF = 2,
        ON_OFF = 3,
        UP = 4,
        RIGHT = 5,
        DOWN = 6,
        LEFT = 7,
        SET = 8,
        RET = 9,
        SUBMENU2 = 10,
        MENU_ON = 11,
        ESC = 12
    }

    public interface IЭкстракторКоординат
    {
        /// <summary>
        /// Decodes pan and tilt from raw bytes and reports through its result whether it succeeded.
        /// </summary>
        bool получитьКоординаты (byte[] data, out double pan, out double tilt);
    }

    public interface IPTZ
    {
        ProtocolType Type   { get; }

        string command_pantilt(int direction, int speed);

        string command_zoom(int direction, int speed);

        string command_focus(int direction, int speed);

        string command_autopan(bool on);

        string command_home();

        string command_preset(int preset_no, bool store);

        string command_menu(PTZProtocolMenuCommands menu_cmd);

        /// <summary>
        /// Fills address and preset number from a command string, leaving them as passed in when it
        /// returns false.
        /// </summary>
        bool parse_command_preset(string value, ref int address, ref int preset_no);

        Command[] GetPTZ();

        Command[] SetPTZ(double pan, double tilt, double zoom);

        Command[] SetPTZ(double pan, double tilt);

        Command[] SetRON(int ron);

        bool СлатьСтопПриКоммандахМеню { get;}

        bool ПоддерживаемУстановкуПредпозицииПоАдресу { get; }

        IЭкстракторКоординат ЭкстракторКоординат { get; }

        bool ПоддерживаемПолучениеТекущегоПоложения { get; }
    }
}
