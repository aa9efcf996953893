/*
 * Stores a user's rights as one uint per channel in four kinds of settings (correction, request,
 * parking and remote) built on SettingsBase. Each subclass builds printable rows that hold the
 * same flags array, so a change made through a row, through SetSettingsToAllChannels or through
 * CorrectionSettingsWrapper shows in all of them. SettingsBuilder fills an array slot by slot and
 * picks the subclass from the mode, while Clone gives an independent copy. A correction value
 * splits into a status (value / 1024) and an info part (value % 1024); the other kinds test flag
 * indices through static helpers on a raw value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alrelin.AppFramework.Core;
using System.Collections;
using Alrelin.BL.Exeptions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using Alrelin.BL.Converters;
using Alrelin.BL.BaseControls.ListViews.Editors.Convertors;
using Alrelin.BL.BD.Users.EditorControls;

namespace Alrelin.BL.BD.Users
{
    /// <summary>
    /// Per-channel permission flags, one uint per channel, with a list of printable rows. Each
    /// enumeration gets its own cursor over the rows.
    /// </summary>
    public abstract class SettingsBase :  IEnumerator, IEnumerable
    {
        /// <summary>
        /// Holds the array passed to the constructor itself, not a copy, so the caller and every
        /// row share it.
        /// </summary>
        protected uint[] _flags;
        /// <summary>
        /// Filled by CreateSettings, with the header row first.
        /// </summary>
        protected PrintableSettingsBase[] _settings;
        /// <summary>
        /// Cursor of the IEnumerator members; -1 means before the first row.
        /// </summary>
        int _counter;
       
        public enum SettingsMode { Correction, Request, Parking, Remote }
        protected readonly SettingsMode _mode;

        /// <summary>
        /// Read-only; an index past the array throws IndexOutOfRangeException.
        /// </summary>
        public uint this[int index]
        {
            get
            {
                return _flags[index];
            }
        }

        protected SettingsBase(uint[] flags, SettingsMode mode)
        {
            _flags = flags;
            _mode = mode;            
            _counter = -1;
            // Virtual call from the constructor: a subclass's CreateSettings runs before that
            // subclass's own constructor body, and only _flags and _mode are set by then.
            CreateSettings();            
        }
        public SettingsMode GetMode()
        {
            return _mode;
        }
        public abstract void CreateSettings();      
        /// <summary>
        /// Assumes sb has at least as many channels; a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Boolean IsEqual(SettingsBase sb)
        {
            for (int i = 0; i < _flags.Length; i++)
                if (sb._flags[i] != _flags[i])
                    return false;

            return true;
        }
        /// <summary>
        /// Hands out the array's own enumerator, so a foreach over this object does not touch
        /// _counter, MoveNext or Current.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _settings.GetEnumerator();
        }
        public void Reset()
        {
            _counter = -1;
        }
        public object Current              
        {
            get
            {
                // Throws while _counter is -1, that is, before the first MoveNext or after
                // MoveNext has returned false.
                return _settings[_counter];
            }
        }
        /// <summary>
        /// Reaching the end resets the cursor to -1, so the next foreach starts over without
        /// calling Reset.
        /// </summary>
        public Boolean MoveNext()
        {
            // With three rows, successive calls move the cursor to 0, 1 and 2 and return true; the
            // next call finds 2, sets -1 and returns false.
            if (_counter == _settings.Length - 1)                        
            {
                _counter = -1;
                return false;
            }
            ++_counter;           
            return true;
        }
        /// <summary>
        /// Copies values in place, so rows that share this array see the new flags. Despite its
        /// name, this copies channel by channel.
        /// </summary>
        public void SetSettingsToAllChannels(SettingsBase sb)
        {
            // The source must have at least as many entries as this object, or the copy throws
            // part way with some channels already overwritten.
            for (int i = 0; i < _flags.Length; i++)
                _flags[i] = sb._flags[i];               
        }
        /// <summary>
        /// Each subclass copies the array, so the clone's rows do not share flags with the source.
        /// </summary>
        public abstract SettingsBase Clone();
    }

    /// <summary>
    /// Collects one flags value per channel and builds the settings type for the mode.
    /// </summary>
    public class SettingsBuilder
    {
        /// <summary>
        /// This array goes to the built settings as it is; AddFlags calls after ToSettings still
        /// write into it.
        /// </summary>
        uint[] _flags;
        SettingsBase.SettingsMode _mode;
        /// <summary>
        /// Next free slot; stays between 0 and the array length.
        /// </summary>
        Int32 _nextIndex;
        Int32 _maxChannelsCount;

        /// <summary>
        /// The channel count fixes the array length for the builder's whole life.
        /// </summary>
        public SettingsBuilder(SettingsBase.SettingsMode mode, Int32 channelsLength)
        {
            _maxChannelsCount = channelsLength;
            _mode = mode;
            _flags = new uint[_maxChannelsCount];
            _nextIndex = 0;
        }

        /// <summary>
        /// With a channel count of 4, the first four calls fill slots 0 to 3 and the fifth does
        /// nothing.
        /// </summary>
        public void AddFlags(UInt32 flags)
        {
            try
            {
                // Values beyond the channel count are dropped without an error.
                if (_nextIndex != _flags.Length)
                {
                    _flags[_nextIndex] = flags;            
                    ++_nextIndex;
                }
            }
            catch (Exception) 
            {

            }
        }

        public SettingsBase ToSettings()
        {
            // _nextIndex never exceeds the channel count, so this never throws; slots left
            // unfilled stay 0.
            if (_nextIndex > _maxChannelsCount)
                throw new SettingsBuilderException("Недостаточное количество информации для построения SettingsStorage");
            
            // The mode chosen in the constructor picks the subclass; each subclass wraps the same
            // array without copying it.
            switch (_mode)
            {
                case SettingsBase.SettingsMode.Correction:
                    return new CorrectionSettings(_flags);
                case SettingsBase.SettingsMode.Remote:
                    return new RemoteSettings(_flags);
                case SettingsBase.SettingsMode.Request:
                    return new RequestSettings(_flags);
                case SettingsBase.SettingsMode.Parking:
                    return new ParkingSettings(_flags);
                default:
                    throw new SettingsBuilderException("Неизвестное значение параметра SettingsMode");
            }
        }
    }

    //===========================================================
    public class CorrectionSettings : SettingsBase
    {
        /// <summary>
        /// 2 decodes to status 2 / 1024 = 0, which means correction off, and info part 2;
        /// AdminDefaultFlags 0 gives status 0 with an info part of 0.
        /// </summary>
        public const uint DefaultFlags = 2;   
        public const uint AdminDefaultFlags = 0;

        const uint border = 1024;
        const String HEADER = "Уровень коррекции";

        /// <summary>
        /// Builds four channels, each with DefaultFlags.
        /// </summary>
        public CorrectionSettings()
            : this(new uint[] {DefaultFlags, DefaultFlags, DefaultFlags, DefaultFlags})
        {}

        public CorrectionSettings(uint[] flags) 
            : base(flags, SettingsBase.SettingsMode.Correction)
        {}    

        public override void CreateSettings()
        {
            // Two rows, the header and one correction row, both on the shared array.
            _settings = new PrintableSettingsBase[2];
            _settings[0] = new SettingsHeader(HEADER, _flags);            
            _settings[1] = new PrintableSettingsCorrection(_flags);             
        }   

        public override SettingsBase Clone()
        {
            // Clones copy the array so that edits do not reach the source.
            return new CorrectionSettings((uint[])_flags.Clone());
        }       
    }

    //===========================================================
    public class CorrectionSettingsWrapper : global::ListViewEx.IToolTipGetter
    {
        /// <summary>
        /// Divisor that splits a value into the status (quotient) and the info part (remainder).
        /// </summary>
        const uint border = 1024;

        /// <summary>
        /// Views one slot of an array it does not own; every setter writes straight into the
        /// caller's array.
        /// </summary>
        uint[] _flags;
        int _flagsIndex;

        public CorrectionSettingsWrapper(uint [] flags, int flagsIndex)
        {
            _flags = flags;
            _flagsIndex = flagsIndex;
        }

        const int indexAccept = 0;
        const int indexDisaccept = 1;
        const int indexIgnore = 2;    
        /// <summary>
        /// For a value of 3077, the status is 3077 / 1024 = 3 and the info part is 3077 % 1024 = 5.
        /// Setting the status to 1 gives 1 * 1024 + 5 = 1029.
        /// </summary>
        private uint StatusCorrectionInternal
        {
            get
            {
                return _flags[_flagsIndex] / border;
            }
            set
            {
                // Keeps the low info part while replacing the status part.
                _flags[_flagsIndex] = value * border + _flags[_flagsIndex] % border;
            }
        }
        /// <summary>
        /// For a value of 3077, setting the info part to 7 gives 7 + (3077 / 1024) * 1024 = 7 +
        /// 3072 = 3079.
        /// </summary>
        private uint StatusInfoInternal
        {
            get
            {
                return _flags[_flagsIndex] % border;
            }
            set
            {
                // The info part must stay under 1024, or it would spill into the status.
                if (value >= border)
                    throw new ArgumentOutOfRangeException("StatusInfo", value, "Превышение порога");

                _flags[_flagsIndex] =  value + (_flags[_flagsIndex] / border) * border;
            }
        }
        
        /// <summary>
        /// Static form of the status decoding, for a raw value that has no wrapper.
        /// </summary>
        static public Channels.CorrectionStatus GetCorrectionStatus(uint flags)
        {
            return (Channels.CorrectionStatus)(flags / border);
        }
        public Channels.CorrectionStatus CorrectionStatus
        {
            get
            {
                return (Channels.CorrectionStatus)StatusCorrectionInternal;
            }
            set
            {
                StatusCorrectionInternal = (uint)value;
            }
        }
        /// <summary>
        /// A status of 0 means correction is off.
        /// </summary>
        public Boolean Enabled
        {
            get
            {                
                // Compares the numeric status, so any status other than 0 counts as enabled.
                return (uint)CorrectionStatus != 0;
            }
        }
        /// <summary>
        /// Each info setter reads the whole info part, changes one flag index and writes it back
        /// through StatusInfoInternal, which keeps the status part and checks the range.
        /// </summary>
        public Boolean InfoAcceptCars
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(StatusInfoInternal, indexAccept);
            }
            set
            {
                uint flags = StatusInfoInternal;
                BinaryFlagsHelper.FlagSet(value, ref flags, indexAccept);
                StatusInfoInternal = flags;
            }
        }
        public Boolean InfoDisacceptCars
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(StatusInfoInternal, indexDisaccept);
            }
            set
            {
                uint flags = StatusInfoInternal;
                BinaryFlagsHelper.FlagSet(value, ref flags, indexDisaccept);
                StatusInfoInternal = flags;
            }
        }        
        public Boolean InfoIgnoreCars
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(StatusInfoInternal, indexIgnore);
            }
            set
            {
                uint flags = StatusInfoInternal;
                BinaryFlagsHelper.FlagSet(value, ref flags, indexIgnore);
                StatusInfoInternal = flags;
            }
        }
        /// <summary>
        /// Static variant that decodes alert bits from a raw flags value without a wrapper.
        /// </summary>
        static public Channels.AlertStatus GetAlertStatus(uint flags)
        {
            // Uses the same indices as the three Info properties, so both ways of reading agree on
            // a value.
            uint infoPart = flags % border; 
            Boolean _accept = BinaryFlagsHelper.FlagGet(infoPart, indexAccept);
            Boolean _disaccept = BinaryFlagsHelper.FlagGet(infoPart, indexDisaccept);
            Boolean _ignore = BinaryFlagsHelper.FlagGet(infoPart, indexIgnore);

            return new Channels.AlertStatus(_accept, _disaccept, _ignore);
        }

        const String TEXT_DISALL_CORR = "Уровень коррекции не установлен";

        const String TEXT_REALTIME_CORR = "Установленный уровень коррекции: в реальном времени\r\n" +
                "Принудительное редактирование автомобильного номера оператором в реальном времени";

        const String TEXT_REALTIMEPLUS_CORR = "Установленный уровень коррекции: в реальном времени\r\n" +
                "Принудительное редактирование автомобильного номера оператором в реальном времени, пропущенные оператором автомобили запоминаются";

        #region IToolTipGetter Members

        public string GetToolTip()
        {
            // Disallow, Realtime and RealtimeWithMissingsAlert use fixed texts. A stored status
            // that matches none of the listed cases, such as a number with no enum member, reaches
            // the default branch and throws.
            switch (CorrectionStatus)
            {
                case Channels.CorrectionStatus.Disallow:
                    return TEXT_DISALL_CORR;
                case Channels.CorrectionStatus.Realtime:
                    return TEXT_REALTIME_CORR;
                case Channels.CorrectionStatus.RealtimeWithMissingsAlert:
                    return TEXT_REALTIMEPLUS_CORR;
                case Channels.CorrectionStatus.Uncorrect:
                case Channels.CorrectionStatus.UncorrectAndUnknown:
                case Channels.CorrectionStatus.RegistedSimilar:
                case Channels.CorrectionStatus.RegistedExclude:
                case Channels.CorrectionStatus.All:

                    // These statuses get their text from the enum description attribute; a status
                    // without the attribute throws a NullReferenceException.
                    EnumDescriptionAttribute attr = EnumDescriptionAttribute.GetAttribute(CorrectionStatus);

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("Установленный уровень коррекции: ");
                    sb.Append(attr.MiniTitle);
                    sb.Append(Environment.NewLine);
                    sb.Append(attr.Description);
                    if (InfoAcceptCars ||
                        InfoDisacceptCars ||
                        InfoIgnoreCars)
                    {
                        sb.Append(Environment.NewLine);
                        sb.Append(Environment.NewLine);
                        sb.Append("Окна информации выводить для автомобилей из групп с уровнем доступа: ");

                        // Puts ", " only before a name that follows an earlier one: with accept
                        // and ignore set, the two names are joined by one comma.
                        Boolean _firstWas = false;
                        if (InfoAcceptCars)
                        {
                            sb.Append("\"разрешен\"");
                            _firstWas = true;
                        }

                        if (InfoDisacceptCars)
                        {
                            if (_firstWas)
                                sb.Append(", ");
                            sb.Append("\"запрещен\"");
                            _firstWas = true;
                        }

                        if (InfoIgnoreCars)
                        {
                            if (_firstWas)
                                sb.Append(", ");
                            sb.Append("\"не задан\"");
                        }
                    }

                    return sb.ToString();                    
                default:
                    throw new Exception("Неизвестный CorrectionStatus");
            }
        }
        #endregion
    }

    //===========================================================
    public class ParkingSettings : SettingsBase
    {
        /// <summary>
        /// Same value as AdminDefaultFlags, so new users and administrators start with equal
        /// parking rights.
        /// </summary>
        public const uint DefaultFlags = 15;  
        public const uint AdminDefaultFlags = 15;
        const String HEADER = "Отчет \"Парковка\"";  

        /// <summary>
        /// The rows and the static helpers share these indices, so a change must keep the two in
        /// step.
        /// </summary>
        const int indexSearch = 0;
        const int indexEdit = 1;
        const int indexDelete = 2;
        const int indexAdd = 3;
        const String nameSearch = "Поиск";
        const String nameEdit = "Редактирование";        
        const String nameDelete = "Удаление";
        const String nameAdd = "Добавление";

        public ParkingSettings()
            : this(new uint[] { DefaultFlags, DefaultFlags, DefaultFlags, DefaultFlags })
        {}

        public ParkingSettings(uint[] flags) 
            : base(flags, SettingsBase.SettingsMode.Parking)
        {}

        public override void CreateSettings()
        {             
            // Five rows: the header and one row for each of the four rights.
            _settings = new PrintableSettingsBase[5];
            _settings[0] = new SettingsHeader(HEADER, _flags);
            _settings[1] = new PrintableSettingsSimple(_flags, indexSearch, nameSearch);
            _settings[2] = new PrintableSettingsSimple(_flags, indexEdit, nameEdit);
            _settings[3] = new PrintableSettingsSimple(_flags, indexDelete, nameDelete);
            _settings[4] = new PrintableSettingsSimple(_flags, indexAdd, nameAdd);            
        }

        public override SettingsBase Clone()
        {
            return new ParkingSettings((uint[])_flags.Clone());
        }

        /// <summary>
        /// The static helpers read a raw value for one channel, such as one taken through the
        /// indexer.
        /// </summary>
        static public Boolean SearchEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexSearch);
        }
        static public Boolean EditEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexEdit);
        }
        static public Boolean DeleteEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexDelete);
        }
        static public Boolean AddEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexAdd);
        }
    }

    //===========================================================
    public class RemoteSettings : SettingsBase
    {
        /// <summary>
        /// The realtime and archive rights use indices 0 and 1.
        /// </summary>
        const int indexRealtime = 0;
        const int indexArchive = 1;
        const String HEADER = "Удаленный доступ";
        const String nameRealtime = "Реальное время";
        const String nameArchive = "Архив";
       
        public const uint DefaultFlags = 15;
        public const uint AdminDefaultFlags = 15;

        public RemoteSettings()
            : this(new uint[] { DefaultFlags, DefaultFlags, DefaultFlags, DefaultFlags })
        {}

        public RemoteSettings(uint[] flags) 
            : base(flags, SettingsBase.SettingsMode.Remote)
        {}


        public override void CreateSettings()
        {
            // Three rows: the header, realtime and archive.
            _settings = new PrintableSettingsBase[3];
            _settings[0] = new SettingsHeader(HEADER, _flags);
            _settings[1] = new PrintableSettingsSimple(_flags, indexRealtime, nameRealtime);
            _settings[2] = new PrintableSettingsSimple(_flags, indexArchive, nameArchive);
        }
        /// <summary>
        /// Static helpers test one channel's raw value with the same indices as the rows.
        /// </summary>
        static public Boolean IsRealtimeEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexRealtime);
        }
        static public Boolean IsArchiveEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexArchive);
        }

        public override SettingsBase Clone()
        {
            return new RemoteSettings((uint[])_flags.Clone());
        }
    }

    //===========================================================
    public class RequestSettings : SettingsBase
    {
        /// <summary>
        /// The request rights use indices 0 to 2.
        /// </summary>
        const int indexSearch = 0;
        const int indexEdit = 1;
        const int indexDelete = 2;
        const String HEADER = "Отчет \"Запрос\"";
        public const String nameSearch = "Поиск";
        public const String nameEdit = "Редактирование";
        public const String nameDelete = "Удаление";

        /// <summary>
        /// New users get 9, while CheckBoxPaintedEditorRequestSettings gives 15 through
        /// AdminDefaultFlags when it turns every right on.
        /// </summary>
        public const uint DefaultFlags = 9;
        public const uint AdminDefaultFlags = 15;

        public RequestSettings()
            : this (new uint[]{DefaultFlags, DefaultFlags, DefaultFlags, DefaultFlags})
        {}    

        public RequestSettings(uint[] flags) 
            : base(flags, SettingsBase.SettingsMode.Request)
        {}        
        
        public override void CreateSettings()
        {                       
            // Four rows: the header and one row for each of search, edit and delete.
            _settings = new PrintableSettingsBase[4];
            _settings[0] = new SettingsHeader(HEADER, _flags);
            _settings[1] = new PrintableSettingsSimple(_flags, indexSearch, nameSearch);
            _settings[2] = new PrintableSettingsSimple(_flags, indexEdit, nameEdit);
            _settings[3] = new PrintableSettingsSimple(_flags, indexDelete, nameDelete);
        }

        public override SettingsBase Clone()
        {
            return new RequestSettings((uint[])_flags.Clone());
        }

        /// <summary>
        /// Static checks on one channel's raw value, with the same indices as the rows.
        /// </summary>
        static public Boolean SearchEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexSearch);
        }

        static public Boolean EditEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexEdit);
        }
        static public Boolean DeleteEnabled(uint flags)
        {
            return BinaryFlagsHelper.FlagGet(flags, indexDelete);
        }        
    }

    //===========================================================
}
