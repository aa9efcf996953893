/*
 * Builds the text pan, tilt and zoom commands for an IP camera. Each command is a code number and
 * one argument separated by a single space, and "14 0" is the stop command used whenever speed is
 * 0 or a direction is invalid. Preset commands use codes 15 and 16 with the preset number, and
 * parse_command_preset reads back only code 15. Menu, home-position and absolute-positioning
 * operations return null or empty command arrays, and the feature flags read false. SunellPTZ
 * changes only autopan.
 */
using System;
using PTZ;

namespace ВидеоКлиент.Imp
{
    public class PTZ_ipCam : IPTZ
    {
        #region IPTZ Members

        int IPTZ.Address
        {
            get { return 0; }
        }

        public ProtocolType Type
        {
            get { return ProtocolType.ipCam; }
        }

        /// <summary>
        /// Direction must be 1 to 9 and not 5. Out-of-range values, 5, or zero speed give the stop
        /// command. For example, direction 6 at speed 3 gives "6 3", and direction 5 gives "14 0".
        /// </summary>
        public string command_pantilt(int direction, int speed)
        {
            if (direction < 1 || direction > 9 || direction == 5 || speed == 0)
                return command_stop();
            return direction + " " + speed;
        }

        protected string command_stop()
        {
            return "14 0";
        }

        /// <summary>
        /// Direction 0 maps to code 13 and any other value to 12. For example, direction 0 at speed
        /// 4 gives "13 4" and direction 1 gives "12 4". Focus, below, follows the same rule with
        /// codes 11 and 10.
        /// </summary>
        public string command_zoom(int direction, int speed)
        {
            if (speed == 0)
                return command_stop();
            return (direction == 0 ? 13 : 12) + " " + speed;
        }

        public string command_focus(int direction, int speed)
        {
            if (speed == 0)
                return command_stop();
            return (direction == 0 ? 11 : 10) + " " + speed;
        }

        /// <summary>
        /// Virtual so a camera model can send a different command for one state. The base form is
        /// "0 1" for on and "0 0" for off.
        /// </summary>
        public virtual string command_autopan(bool on)
        {
            return "0 " + (on ? 1 : 0);
        }

        public string command_home()
        {
            return "5 0";
        }

        /// <summary>
        /// Store uses code 16 and recall uses code 15, each followed by the preset number as given.
        /// For example, recalling 7 gives "15 7". The number is not checked against
        /// get_preset_range.
        /// </summary>
        public string command_preset(int preset_no, bool store)
        {
            if (store)
                return "16 " + preset_no;
            return "15 " + preset_no;
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99;
            min = 1;
        }

        string IPTZ.command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            return null;
        }

        /// <summary>
        /// Accepts only recall commands with exactly two parts. "15 7" sets preset_no to 7 and
        /// returns true, while "16 7" or "15 7 1" return false with preset_no unchanged. If code 15
        /// is followed by a non-number, TryParse sets preset_no to 0 and the result is false.
        /// address is never written.
        /// </summary>
        public bool parse_command_preset(string value, ref int address, ref int preset_no)
        {
            string[] str = value.Split(' ');
            int cmd;
            if (str.Length != 2 || !int.TryParse(str[0], out cmd) || cmd != 15)
                return false;
            return int.TryParse(str[1], out preset_no);
        }

        public bool СлатьСтопПриКоммандахМеню
        {
            get
            {
                return false;
            }
        }

        public bool ПоддерживаемУстановкуДомашнейПредпозиции
        {
            get
            {
                return false;
            }
        }

        string IPTZ.command_setHomePosition()
        {
            return null;
        }

        string IPTZ.command_setHomePositionEnabled(bool homePosEnabled)
        {
            return null;
        }

        string IPTZ.command_setHomePositionWaitMinutes(int waitMinutes)
        {
            return null;
        }

        ptz.Command[] IPTZ.GetPTZ()
        {
            return new ptz.Command[0];
        }

        ptz.Command[] IPTZ.SetPTZ(double pan, double tilt, double zoom)
        {
            return new ptz.Command[0];
        }

        ptz.Command[] IPTZ.SetPTZ(double pan, double tilt)
        {
            return new ptz.Command[0];
        }

        ptz.Command[] IPTZ.SetRON(int ron)
        {
            return new ptz.Command[0];
        }

        IЭкстракторКоординат IPTZ.ЭкстракторКоординат
        {
            get { return null; }
        }

        public bool ПоддерживаемПолучениеТекущегоПоложения
        {
            get{ return false; }
        }
        #endregion
    }

    /// <summary>
    /// Inherits every command from PTZ_ipCam except command_autopan.
    /// </summary>
    public class SunellPTZ : PTZ_ipCam
    {
        // стоп передается при завершении AutoPan 
        public override string command_autopan(bool on)
        {
            if (!on)
                return command_stop();
            return base.command_autopan(true);
        }
    }
}
