/*
 * Holds one user's account data and permissions: an id, a name, an encoded password, a packed set
 * of boolean permission flags, and four per-channel settings objects for correction, request,
 * parking and remote access. Each boolean flag property reads or writes one index of Flags through
 * BinaryFlagsHelper, so all of them share the single _flags value. Channel queries walk indices up
 * to the server config's MaxChannelCount, or up to a length the caller gives. They index the
 * settings objects and ask the matching static helper whether a feature is on, logging and
 * skipping any channel that throws. Clone, IsEqual and GetAdminRights build, compare and seed
 * whole instances.
 */
using System;
using System.Linq;
using System.Text;
using Alrelin.AppFramework.Core;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Utils;
using System.Windows.Forms;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD.Users.EditorControls;
using Newtonsoft.Json;

namespace Alrelin.BL.BD.Users
{
    public class UserRights
    {
        /// <summary>
        /// Leaves the four settings objects null, unlike the parameterless constructor; callers
        /// must assign them afterwards, because IsEqual called on such an instance dereferences
        /// them.
        /// </summary>
        public UserRights(int userId)
        {
            // The config captured here supplies MaxChannelCount to every channel loop below.
            _config = ConfigManager.Instance.Current;

            _userId = userId;
            Flags = DefaultFlags;
        }
        private int _userId;
        private uint _flags;
        private string _name;
        private string _psw;

        /// <summary>
        /// Per-channel settings for correction, request, parking and remote rights, exposed through
        /// the Права properties.
        /// </summary>
        private SettingsBase _corrSettings;
        private SettingsBase _requestSettings;
        private SettingsBase _parkingSettings;
        private SettingsBase _remoteSettings;
        /// <summary>
        /// Channel ids are stored as given; the getter and setter pass the same array reference.
        /// </summary>
        private int[] _channalsId;

        private IServerConfig _config;

        /// <summary>
        /// Starting values for Flags: both constructors use DefaultFlags, and GetAdminRights uses
        /// DefaultAdminFlags.
        /// </summary>
        public const uint DefaultFlags = 246;
        public const uint DefaultAdminFlags = 255;
        public const uint DefaultGuestFlags = 16;
        public const string AdminName = "root";
        public const string AdminUncryptedDefaultPassword = "masterkey";
        public const string GuestName = "guest";
        public const string GuestUncryptedDefaultPassword = GuestName;

        #region Индексы
        /// <summary>
        /// Bit indexes handed to BinaryFlagsHelper by the flag properties; ChangeListsAllow passes
        /// the literal 0, the same value as indexListEdit.
        /// </summary>
        private const int indexListEdit = 0;
        private const int indexRegNew = 1;
        private const int indexRegOld = 2;
        private const int indexUncorrectSave = 3;
        private const int indexUnknownSave = 4;
        private const int indexUnknownDelete = 5;
        private const int indexAllowHide = 6;
        private const int indexAllowExit = 7;
        private const int indexAllowRemoteCarRegistry = 8;
        private const int indexAllowRemoteCarEdit = 9;
        #endregion
        
        #region Свойства АПИ
        [Id(0)]
        public int ID
        {
            // The value passed to the constructor may be changed here later; Clone carries it over
            // through the constructor.
            get { return _userId; }
            set { _userId = value; }
        }

        [Id(1)]
        public uint Flags
        {
            get { return _flags; }
            // Setting Flags replaces every permission at once, while each flag property below
            // changes a single index of this same field.
            set { _flags = value; }
        }

        [Id(2)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Id(3)]
        public int[] Channals
        {
            get { return _channalsId; }
            set { _channalsId = value; }
        }

        /// <summary>
        /// Read-only: the value changes only through SetUncryptedPsw, which encodes its argument,
        /// or SetCryptedPsw, which stores its argument unchanged.
        /// </summary>
        [Id(4)]
        public string CryptedPassword 
        {
            get {
                return _psw;
            }
        }
        public void SetUncryptedPsw(string psw)
        {
            _psw = Alrelin.AppFramework.Utils.Crypher.Instance.CodeString(psw);
        }
        /// <summary>
        /// IsPasswordValid compares against the CodeString output for the candidate, so text stored
        /// here must already be in that encoded form for later checks to succeed.
        /// </summary>
        public void SetCryptedPsw(string psw)
        {
            _psw = psw;
        }
        public bool IsPasswordValid(string password)
        {
            // Encodes the candidate the same way SetUncryptedPsw does and compares the encoded
            // strings ordinally; the stored value is never decoded.
            return this._psw == Alrelin.AppFramework.Utils.Crypher.Instance.CodeString(password);
        }
        /// <summary>
        /// True only for the exact, case-sensitive name AdminName; Flags are not consulted.
        /// </summary>
        public bool DoesHeAdmin
        {
            get { return _name == AdminName; }
        }
        #endregion

        #region Свойства флагов
        /// <summary>
        /// Grid attributes supply the category, label and help text; the getter and setter touch
        /// only index 0 of _flags, leaving every other permission intact.
        /// </summary>
        [Category("Общие"), DisplayName("Изменение списков"), Description("Даёт пользователю программы возможность производить коррекцию, добавление, удаление элементов из базых данных."), Id(5)]
        public bool ChangeListsAllow 
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, 0);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, 0);
            }
        }

        [Category("Общие"), DisplayName("Регистрация нового авто"), Description("Даёт пользователю программы, возможность приступить к регистрации авто, распознанного впервые."), Id(6)]
        public bool RegNewCarAllow 
        {
            get
            {
                // Uses indexRegNew; the other flag properties follow the same pattern, each with
                // its own index constant.
                return BinaryFlagsHelper.FlagGet(this._flags, indexRegNew);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexRegNew);
            }
        }

        [Category("Общие"), DisplayName("Регистрация старого авто"), Description("Даёт пользователю программы возможность приступить к регистрации авто, распознанного ранее."), Id(7)]
        public bool RegOldCarAllow 
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexRegOld);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexRegOld);
            }
        }

        /// <summary>
        /// Combined views of the two registration flags: when exactly one of them is set, both
        /// RegFullAllow and RegFullDissallow are false.
        /// </summary>
        public bool RegFullAllow
        {
            get
            {
                return this.RegNewCarAllow && this.RegOldCarAllow;
            }
        }
        public bool RegFullDissallow
        {
            get
            {
                return (!this.RegNewCarAllow && !this.RegOldCarAllow);
            }
        }

        [Category("Общие"), DisplayName("Сохранение неоткоректированного авто"), Description("Даёт пользователю программы возможность сохранять результаты распознавания, без их корректировки. То есть, от пользователя не будет требоваться ввод несчитанных символов, в случае последующего сохранения результата распознавания."), Id(9)]
        public bool UncorrectCarNoSaveAllow 
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexUncorrectSave);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexUncorrectSave);
            }
        }

        [Category("Общие"), DisplayName("Сохранение неизвестного авто"), Description("Даёт пользователю программы возможность сохранять авто, которое не найдено в справочных списках. То есть, от пользователя не будет требоваться ввод в таблицу транзакции данного авто, для оформления его въезда."), Id(10)]
        public bool UnknownCarNoSaveAllow 
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexUnknownSave);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexUnknownSave);
            }
        }

        [Category("Общие"), DisplayName("Удаление неизвестного авто"), Description("Даёт пользователю программы возможность удалить авто, которое не найдено в справочных списках."), Id(11)]
        public bool UnknownCarNoDeleteAllow
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexUnknownDelete);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexUnknownDelete);
            }
        }

        [Category("Общие"), DisplayName("Оконные функции"), Description("Даёт пользователю возможность задействовать оконные функции."), Id(12)]
        public bool AllowHide
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexAllowHide);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexAllowHide);
            }
        }

        [Category("Общие"), DisplayName("Выход из программы"), Description("Даёт пользователю возможность выхода из программы."), Id(13)]
        public bool AllowExit
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexAllowExit);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexAllowExit);
            }
        }
        [Category("Общие"), DisplayName("Регистрация авто через интернет"), Description("Даёт пользователю возможность регистрировать авто через интернет"), Id(14)]
        public bool AllowRemoteCarRegistry
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexAllowRemoteCarRegistry);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexAllowRemoteCarRegistry);
            }
        }
        [Category("Общие"), DisplayName("Редактирование авто через интернет"), Description("Даёт пользователю возможность редактировать авто через интернет"), Id(15)]
        public bool AllowRemoteCarEdit
        {
            get
            {
                return BinaryFlagsHelper.FlagGet(this._flags, indexAllowRemoteCarEdit);
            }
            set
            {
                BinaryFlagsHelper.FlagSet(value, ref this._flags, indexAllowRemoteCarEdit);
            }
        }

        #endregion

        #region Свойства прав
        /// <summary>
        /// Edited in the grid with CheckBoxPaintedEditorCorrectionSettings and expandable into its
        /// members through ExpandableObjectConverter; the other three settings properties follow
        /// the same pattern with their own editors.
        /// </summary>
        [Category("Права"), Editor(typeof(CheckBoxPaintedEditorCorrectionSettings), typeof(UITypeEditor)), DisplayName("Корректировка по уровню доверия"), Id(250)]
        [Description("Определяет показ кнопок \"Корректировка по уровню доверия\" для каждого канала")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SettingsBase Correction
        {
            get { return _corrSettings; }
            set { _corrSettings = value; }
        }

        [Category("Права"), Editor(typeof(CheckBoxPaintedEditorRequestSettings), typeof(UITypeEditor)), DisplayName("Доступ к списку обращений"), Id(251)]
        [Description("Определяет доступ к списку обращений для каждого канала")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SettingsBase Request
        {
            get { return _requestSettings; }
            set { _requestSettings = value; }
        }

        [Category("Права"), Editor(typeof(CheckBoxPaintedEditorParkingSettings), typeof(UITypeEditor)), DisplayName("Доступ к парковочному списку"), Id(252)]
        [Description("Определяет доступ к парковочному списку для каждого канала")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SettingsBase Parking
        {
            get { return _parkingSettings; }
            set { _parkingSettings = value; }
        }

        [Category("Права"), Editor(typeof(CheckBoxPaintedEditorRemoteSettings), typeof(UITypeEditor)), DisplayName("Доступ к документам"), Id(253)]
        [Description("Определяет доступ к архиву документов для каждого канала")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SettingsBase Remote
        {
            get { return _remoteSettings; }
            set { _remoteSettings = value; }
        }
        #endregion

        /// <summary>
        /// Returns true at the first channel whose parking settings allow search. An exception
        /// while reading a channel is logged and that channel counts as disabled, so the result is
        /// false only if no channel answered true.
        /// </summary>
        public bool ParkingEnabled
        {
            get
            {
                for (int i = 0; i < this._config.MaxChannelCount; i++)
                {
                    try
                    {
                        if (ParkingSettings.SearchEnabled(this.Parking[i]))
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logging inside the loop keeps one failing channel from hiding the
                        // others.
                        Log.AddLog(ex);
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same scan as ParkingEnabled, over the request settings.
        /// </summary>
        public bool RequestEnabled
        {
            get
            {
                for (int i = 0; i < this._config.MaxChannelCount; i++)
                {
                    try
                    {
                        if (RequestSettings.SearchEnabled(this.Request[i]))
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.AddLog(ex);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a comma-separated list without spaces: with channels 0 and 2 enabled out of four,
        /// the result is "0,2", and with none enabled it is an empty string. The comma goes before
        /// every index except the first.
        /// </summary>
        public string GetEnabledParkingChannelIndexesInString()
        {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                try
                {
                    if (ParkingSettings.SearchEnabled(this.Parking[i]))
                    {
                        if (ret.Length != 0)
                        {
                            ret.Append(',');
                        }
                        ret.Append(i);
                    }
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
            }
            return ret.ToString();
        }
        /// <summary>
        /// Same as GetEnabledParkingChannelIndexesInString, but for request search rights.
        /// </summary>
        public string GetEnabledRequestChannelIndexesInString()
        {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                try
                {
                    if (RequestSettings.SearchEnabled(this.Request[i]))
                    {
                        if (ret.Length != 0)
                        {
                            ret.Append(',');
                        }
                        ret.Append(i);
                    }
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
            }
            return ret.ToString();
        }
        /// <summary>
        /// Scans channels 0 to length-1 as given by the caller rather than the config count. With
        /// length 4 and channels 1 and 3 enabled it returns {1, 3}; a length of 0 or less returns
        /// an empty array.
        /// </summary>
        public int[] GetEnabledRequestChannelIndexes(int length)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < length; i++)
            {
                try
                {
                    if (RequestSettings.SearchEnabled(Request[i]))
                    {
                        list.Add(i);
                    }
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
            }
            // ArrayList holds boxed ints; ToArray with typeof(int) unboxes them into an int[] for
            // the cast.
            return (int[])list.ToArray(typeof(int));
        }
        /// <summary>
        /// Same scan as GetEnabledRequestChannelIndexes, selecting channels whose remote settings
        /// allow archive access.
        /// </summary>
        public int[] GetEnabledRemoteArchiveChannelIndexes(int length)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < length; i++)
            {
                try
                {
                    if (RemoteSettings.IsArchiveEnabled(Remote[i]))
                    {
                        list.Add(i);
                    }
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
            }
            return (int[])list.ToArray(typeof(int));
        }

        /// <summary>
        /// The single-channel checks have no try/catch, so any exception from the indexer or helper
        /// reaches the caller, unlike the scanning members.
        /// </summary>
        public bool ParkingEditEnabled(int channel)
        {
            return ParkingSettings.EditEnabled(this.Parking[channel]);
        }
        public bool ParkingDeleteEnabled(int channel)
        {
            return ParkingSettings.DeleteEnabled(this.Parking[channel]);
        }
        public bool ParkingAddEnabled(int channel)
        {
            return ParkingSettings.AddEnabled(this.Parking[channel]);
        }

        /// <summary>
        /// True if any channel up to MaxChannelCount allows adding to the parking list; exceptions
        /// from ParkingAddEnabled for a channel are logged and that channel is skipped.
        /// </summary>
        public bool ParkingAddCommonEnabled()
        {
            for (int i = 0; i < this._config.MaxChannelCount; i++)
            {
                try
                {
                    if (ParkingAddEnabled(i))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Like the single-channel parking checks, these let exceptions propagate.
        /// </summary>
        public bool RequestDeleteEnabled(int channel)
        {
            return RequestSettings.DeleteEnabled(this.Request[channel]);
        }
        public bool RequestEditEnabld(int channel)
        {
            return RequestSettings.EditEnabled(this.Request[channel]);
        }

        /// <summary>
        /// Compares id, flags, name and encoded password by value, then the four settings objects
        /// through their own IsEqual; the channel id array is not compared. ur and this instance's
        /// settings are dereferenced, so they must not be null, while ur's settings are only passed
        /// as arguments.
        /// </summary>
        public bool IsEqual(UserRights ur)
        {
            return ur._userId == this._userId &&
                ur._flags == this._flags &&
                ur._name == this._name &&
                ur._psw == this._psw &&
                this._corrSettings.IsEqual(ur._corrSettings) &&
                this._parkingSettings.IsEqual(ur._parkingSettings) &&
                this._remoteSettings.IsEqual(ur._remoteSettings) &&
                this._requestSettings.IsEqual(ur._requestSettings);
        }

        /// <summary>
        /// Starts from the int constructor, so _config is read again and Flags is set to
        /// DefaultFlags before the initializer overwrites _flags. Settings objects are cloned and
        /// null ones stay null, but the channel id array is shared, so changing its elements
        /// affects both instances.
        /// </summary>
        public UserRights Clone()
        {
            return new UserRights(this._userId)
            {
                _flags = this._flags,
                _name = this._name,
                _psw = this._psw,
                _channalsId = this._channalsId,
                _corrSettings = this._corrSettings?.Clone(),
                _parkingSettings = this._parkingSettings?.Clone(),
                _remoteSettings = this._remoteSettings?.Clone(),
                _requestSettings = this._requestSettings?.Clone()
            };
        }

        /// <summary>
        /// Builds rights for the admin user with id 0, flags from DefaultAdminFlags and the name
        /// AdminName; the password stays null and channel ids are not set.
        /// </summary>
        public static UserRights GetAdminRights()
        {
            UserRights ret = new UserRights(0);
            ret.Flags = UserRights.DefaultAdminFlags;
            ret._name = UserRights.AdminName;
            // Correction settings start from four zero values, while request, parking and remote
            // settings each start from four values of 15.
            ret._corrSettings = new CorrectionSettings(new uint[4]);

            ret._requestSettings = new RequestSettings(new uint[] { 15, 15, 15, 15 });

            ret._parkingSettings = new ParkingSettings(new uint[] { 15, 15, 15, 15 });

            ret._remoteSettings = new RemoteSettings(new uint[] { 15, 15, 15, 15 });
            return ret;
        }

        /// <summary>
        /// Unlike the int constructor, this creates default settings objects, so IsEqual and the
        /// channel members do not meet null settings; the id is 0, and the name and password stay
        /// null.
        /// </summary>
        public UserRights()
        {
            _config = ConfigManager.Instance.Current;
            _userId = 0;
            _flags = UserRights.DefaultFlags;
            _corrSettings = new CorrectionSettings();
            _requestSettings = new RequestSettings();
            _parkingSettings = new ParkingSettings();
            _remoteSettings = new RemoteSettings();
        }
    }
}
