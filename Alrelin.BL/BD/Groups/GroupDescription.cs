/*
 * Holds the editable settings of one recognition group (colour, information text, image saving,
 * access, sound path, macro set and name) and tracks whether any of them changed since the last
 * ClearFlagsOfChanged call. Every setter compares the new value with the stored one and raises the
 * changed flag only on a real difference. Names are kept in database form: the printable
 * default-policy label is mapped to the stored default name on the way in and back on the way out.
 * Macros serialises one macro into a '$'-separated record, MacrosCollection joins such records
 * with '&', and GetMacros picks the first stored macro whose channel and direction match a car.
 */
using System;
using System.Linq;
using System.Text;
using Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors;
using System.ComponentModel;
using Alrelin.BL.BaseControls.ListViews.Editors.Convertors;
using System.Drawing;
using System.Drawing.Design;
using Alrelin.BL.BaseControls.ListViews.Editors;

namespace Alrelin.BL.BD.Groups
{
    /// <summary>
    /// Edited through the expandable converter and the per-property editors below; a new instance
    /// starts with ID 0, unregistered and flagged as changed.
    /// </summary>
    [TypeConverter(typeof(MyExpandableTypeConverter))]
    [Category("Настройки группы")]
    public class GroupDescription
    {
        public const string DefPolicyNamePrintable = "[политика по умолчанию]"; // отображаемое имя default-политики в списке групп
        public const string DefaultPolicyName = "default_policy"; // имя default-политики в базе

        /// <summary>
        /// Starts with access set to ignore, image saving on, black colour, an empty macro set and
        /// no information or sound path. Name goes through its setter, so passing the printable
        /// default label stores the database default name, and the changed flag is set afterwards
        /// so a new group reports IsChanged whatever the Name setter did.
        /// </summary>
        public GroupDescription(string name)
        {
            _access = VisibleAccess.Игнорировать;
            _information = null; // без информации
            _saveImage = true;
            _pathToBleep = null;
            this.Name = name;
            // The macro set must exist before GroupMacros is assigned, because that setter calls
            // ToDBString on the current value.
            _macros = new MacrosCollection();
            _color = Color.Black.ToArgb();
            _isChanged = true;
            _id = 0;
            _registed = false;
        }

        #region Свойства

        private uint _id;
        /// <summary>
        /// Id записи в бд
        /// </summary>
        public uint ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Stored as a packed ARGB integer, so the setter compares ARGB values: a named colour and
        /// an unnamed one with the same components count as equal and raise no change.
        /// </summary>
        private int _color;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Цвет")]
        [Description("Цвет текста и рамки при распознавании автомобиля из данной группы")]
        [Category("Настройки группы")]
        [Editor(typeof(MyColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyColorConverter))]
        public Color GroupСolor
        {
            get
            {
                return Color.FromArgb(_color);
            }
            set
            {
                if (_color == value.ToArgb())
                    return;
                _color = value.ToArgb();
                _isChanged = true;
            }
        }

        private string _information;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Информация")]
        [Description("Дополнительная информация, выводимая на экран при распознавании автомобиля из данной группы")]
        [Category("Настройки группы")]
        [Editor(typeof(InformationEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConvertorInformation))]
        public string Information
        {
            get { return _information; }
            set
            {
                if (_information == value)
                    return;
                _information = value;
                _isChanged = true;
            }
        }


        private bool _saveImage;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Сохранять изображения")]
        [Description("Сохранять или нет изображения из данной группы. Если изображения не сохранять, клиенты не будут получать стоп-кадры.")]
        [Category("Настройки группы")]
        [TypeConverter(typeof(MyBooleanConverter))]
        [Editor(typeof(SaveImageEditor), typeof(UITypeEditor))]
        public bool IsImageNeedSave
        {
            get { return _saveImage; }
            set
            {
                if (_saveImage == value)
                    return;
                _saveImage = value;
                _isChanged = true;
            }
        }
        private VisibleAccess _access;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Доступ")]
        [Description("Имеет ли право на въезд автомобиль, принадлежащий к группе")]
        [Category("Настройки группы")]
        [Editor(typeof(AccessEditor), typeof(UITypeEditor))]
        public VisibleAccess GroupAccess
        {
            get { return _access; }
            set
            {
                if (_access == value)
                    return;
                _access = value;
                _isChanged = true;
            }
        }
        /// <summary>
        /// Second view of the same _access field, converted through AccessConventer in both
        /// directions; the setter flags a change only when the converted value differs from the
        /// stored one.
        /// </summary>
        public Access Access
        {
            get
            {
                return AccessConventer.ConvertToAccess(this._access);
            }
            set
            {
                if (_access == AccessConventer.ConvertToVisibleAccess(value))
                    return;
                _access = AccessConventer.ConvertToVisibleAccess(value);
                _isChanged = true;
            }
        }

        private string _pathToBleep;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Звуковой сигнал")]
        [Description("Путь до звукового сигнала, возникающего при распозновании автомобиля из этой группы")]
        [Category("Настройки группы")]
        [TypeConverter(typeof(MyStringConvertorBleepPath))]
        [Editor(typeof(BleepFileEditor), typeof(UITypeEditor))]
        public string PathToBleep
        {
            get { return _pathToBleep; }
            set
            {
                if (_pathToBleep == value)
                    return;
                _pathToBleep = value;
                _isChanged = true;
            }
        }

        private MacrosCollection _macros;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Макрос")]
        [Description("Выполняющийся макрос при распозновании автомобиля из этой группы")]
        [Category("Настройки группы")]
        [Editor(typeof(MyMacrosEditor), typeof(UITypeEditor))]
        public MacrosCollection GroupMacros
        {
            get { return _macros; }
            // The new set counts as unchanged when both serialise to the same database string or
            // neither holds a non-empty macro. The value must not be null, and serialising either
            // side throws when a macro title contains '$' or '&'.
            set
            {
                if ((_macros.ToDBString() == value.ToDBString()) ||
                    (_macros.IsEmpty && value.IsEmpty))
                    return;
                _macros = value;
                _isChanged = true;
            }
        }

        /// <summary>
        /// Replaces the macro set with one parsed from a database string and marks the group
        /// changed unconditionally, even when the parsed set equals the current one.
        /// </summary>
        public void LoadMacrosFromDBString(string str)
        {
            _macros = MacrosCollection.FromDBString(str);
            _isChanged = true;
        }
        public Macros GetMacros(CarDescription dsc)
        {
            return _macros.GetMacros(dsc);
        }

        private string _name;
        [Alrelin.BL.BaseControls.ListViews.Editors.DisplayName("Название")]
        [Description("Название группы")]
        [Category("Настройки группы")]
        [Editor(typeof(MyGroupNameEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConvertorGroupName))]
        public string Name
        {
            get { return _name; }
            // Example: assigning "[политика по умолчанию]" stores "default_policy", after which
            // IsDefaultGroup is true and PrintableName returns the label again.
            set
            {
                if (_name != value)
                {
                    if (value == DefPolicyNamePrintable)
                        _name = DefaultPolicyName;
                    else
                        _name = value;
                    _isChanged = true;
                }
            }
        }


        #region свойства
        /// <summary>
        /// Reverses the Name mapping for display: the stored default name comes back as the
        /// printable label, any other name as stored.
        /// </summary>
        public string PrintableName
        {
            get
            {
                if (IsDefaultGroup)
                    return DefPolicyNamePrintable;
                return this._name;

            }
        }
        public bool IsDefaultGroup
        {
            get
            {
                return this._name == DefaultPolicyName;
            }
        }
        #endregion

        /// <summary>
        /// Проверка имени запрещенных групп
        /// </summary>
        /// <param name="grName"></param>
        /// <returns></returns>
        public static bool CheckGroupName(string grName)
        {
            // Returns true only when the name matches neither the printable nor the database form
            // of the default-policy name.
            return grName != DefPolicyNamePrintable && grName != DefaultPolicyName;
        }
        /// <summary>
        /// Only the printable default label is translated; every other value, null included, is
        /// returned as given.
        /// </summary>
        public static string ToDBName(string name)
        {
            if (name == DefPolicyNamePrintable)
            {
                return DefaultPolicyName;
            }
            else return name;
        }
        /// <summary>
        /// Inverse of ToDBName: only the stored default name becomes the printable label.
        /// </summary>
        public static string FromDBName(string name)
        {
            if (name == DefaultPolicyName)
            {
                return DefPolicyNamePrintable;
            }
            else return name;
        }


        public override string ToString()
        {
            return this._name;
        }

        private bool _isChanged;
        /// <summary>
        /// Public setter and ClearFlagsOfChanged both write the same flag; every property setter
        /// above and LoadMacrosFromDBString set it back to true.
        /// </summary>
        public bool IsChanged
        {
            get { return _isChanged; }
            set { _isChanged = value; }
        }
        public void ClearFlagsOfChanged()
        {
            this._isChanged = false;
        }

        private bool _registed;
        public bool Registed
        {
            get { return _registed; }
            set { _registed = value; }
        }
        #endregion
    }
    /// <summary>
    /// One macro binding: the host it is sent to, the event ID and title, and the channel and
    /// direction filters that IsNeedRaise checks against a car.
    /// </summary>
    public class Macros
    {
        /// <summary>
        /// Channel value that IsNeedRaise treats as matching any car channel.
        /// </summary>
        public const int AllChannelIndex = -1;
        public Direction direction;
        /// <summary>
        /// Compared with car.carDirection as an integer: All matches any direction, while Unkn
        /// matches only cars whose direction is 0.
        /// </summary>
        public enum Direction
        {
            Up = -1,
            Down = 1,
            Unkn = 0,
            All = 2
        }

        private const char dbDelimiter = '$';
        public Domination.UserEvent macros;
        public Domination.HOST host;
        public int channelIndex;

        public Macros(string ip, UInt16 port, int macrosID, string macrosTitle, int channelIndex, Direction direction)
        {
            host.ip = ip;
            host.port = port;
            macros.ID = macrosID;
            macros.MacrosTitle = macrosTitle;
            this.channelIndex = channelIndex;
            this.direction = direction;
        }
        public Macros(Domination.HOST host, int macrosID, string macrosTitle, int channelIndex, Direction direction)
        {
            this.host = host;
            macros.ID = macrosID;
            macros.MacrosTitle = macrosTitle;
            this.channelIndex = channelIndex;
            this.direction = direction;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(macros.MacrosTitle))
                return "Пустой макрос";
            else
                return macros.MacrosTitle;
        }
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(this.macros.MacrosTitle);
            }
        }

        /// <summary>
        /// Writes title, ip, port, event ID, channel index and direction as an integer, in that
        /// order, with '$' between them; format slot 0 is the delimiter. Example: title "Gate", ip
        /// "gw", port 80, ID 5, channel -1, direction All gives "Gate$gw$80$5$-1$2". Only the title
        /// is checked for '$', and a null title throws on IndexOf, which is why the collection
        /// skips empty macros before calling this.
        /// </summary>
        public string ToDBString()
        {
            if (this.macros.MacrosTitle.IndexOf(dbDelimiter) != -1)
                throw new Exception("В названии макроса найден недопустимый символ '$'.");
            return string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}",
                dbDelimiter, this.macros.MacrosTitle, this.host.ip, this.host.port,
                this.macros.ID, this.channelIndex, (int)this.direction);
        }

        /// <summary>
        /// Starts from a macro with no host or title, event ID -1, channel -1 and direction All,
        /// then fills six fields from the split record. If any step fails, for example on a record
        /// with only four fields, the fallback re-reads title, ip, port and ID; fields set before a
        /// failure keep their values and the defaults remain for the rest. Errors inside parsing
        /// are swallowed, so bad input yields a macro whose empty title makes IsEmpty true.
        /// </summary>
        public static Macros FromDBString(string dbString)
        {
            Macros mac = new Macros(null, 0, AllChannelIndex, null, AllChannelIndex, Direction.All);
            try
            {
                string[] sarr = dbString.Split(dbDelimiter);
                mac.macros.MacrosTitle = sarr[0];
                mac.host.ip = sarr[1];
                mac.host.port = UInt16.Parse(sarr[2]);
                mac.macros.ID = int.Parse(sarr[3]);
                mac.channelIndex = int.Parse(sarr[4]);
                mac.direction = (Direction)int.Parse(sarr[5]);
            }
            catch
            {
                try
                {
                    string[] sarr = dbString.Split(dbDelimiter);
                    mac.macros.MacrosTitle = sarr[0];
                    mac.host.ip = sarr[1];
                    mac.host.port = UInt16.Parse(sarr[2]);
                    mac.macros.ID = int.Parse(sarr[3]);
                }
                catch { };
            }
            return mac;
        }
        /// <summary>
        /// Both filters must pass: channel -1 and direction All act as wildcards, otherwise the
        /// values must be equal. Example: channel 2 with direction Down fires for a car on channel
        /// 2 with carDirection 1, but not for carDirection -1 or channel 3.
        /// </summary>
        public bool IsNeedRaise(CarDescription car)
        {
            // проверим номер канала
            if (this.channelIndex != AllChannelIndex &&
                this.channelIndex != car.channelIndex)
            {
                return false;
            }
            if (this.direction != Direction.All && (int)this.direction != car.carDirection)
                return false;
            return true;
        }
    }
    /// <summary>
    /// Keeps a group's macros in an untyped list; when it is filled only through AddMacros, it
    /// holds at most one entry per channel-and-direction pair.
    /// </summary>
    public class MacrosCollection
    {
        private System.Collections.ArrayList _collection;
        private static string emptyMacros = "[нет макросов...]";
        private static string manyMacros = "[несколько макросов...]";
        private static char dbDelimiter = '&';

        public MacrosCollection()
        {
            this._collection = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Removes the first entry with the same channel and direction, then adds the new one only
        /// if it has a title, so adding an empty macro for a pair deletes that pair's binding. The
        /// break relies on at most one existing match.
        /// </summary>
        public void AddMacros(Macros mcr)
        {
            // удаляем старый макрос
            for (int i = 0; i < _collection.Count; i++)
            {
                Macros m = (Macros)_collection[i];
                if ((mcr.channelIndex == m.channelIndex) &&
                    (mcr.direction == m.direction))
                {
                    _collection.RemoveAt(i);
                    break;
                }
            }
            // добавляем новый
            if (!mcr.IsEmpty)
                this._collection.Add(mcr);
        }
        /// <summary>
        /// Returns the live list, so changes made through it bypass the replacement rule in
        /// AddMacros.
        /// </summary>
        public System.Collections.ArrayList Collection
        {
            get { return this._collection; }
        }
        /// <summary>
        /// Zero entries give the no-macros label and more than one give the several-macros label;
        /// only a single entry shows its own title.
        /// </summary>
        public override string ToString()
        {
            if (this._collection.Count == 0)
                return emptyMacros;
            if (this._collection.Count > 1)
                return manyMacros;
            return ((Macros)this._collection[0]).macros.MacrosTitle;
        }

        /// <summary>
        /// Joins non-empty macros with '&amp;', so an empty collection yields an empty string. Each
        /// record is checked after serialising, so an '&amp;' anywhere in it, title or ip, throws;
        /// Macros.ToDBString may already have thrown for '$'. Example: two macros give
        /// "A$gw$80$1$0$1&amp;B$gw$80$2$1$-1".
        /// </summary>
        public string ToDBString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Macros mac in this._collection)
            {
                if (mac.IsEmpty)
                    continue;
                if (sb.Length != 0)
                    sb.Append(dbDelimiter);
                string mstr = mac.ToDBString();
                if (mstr.IndexOf(dbDelimiter) != -1)
                    throw new Exception("В названии макроса найден недопустимый символ '&'.");
                sb.Append(mstr);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on '&amp;', parses each record and adds non-empty results through AddMacros, so a
        /// later record for the same channel and direction replaces an earlier one. An empty string
        /// yields an empty collection, because its single empty record parses to an empty macro;
        /// errors such as a null input are swallowed and keep what was added so far.
        /// </summary>
        public static MacrosCollection FromDBString(string dbString)
        {
            MacrosCollection mc = new MacrosCollection();
            try
            {
                string[] sarr = dbString.Split(dbDelimiter);
                foreach (string s in sarr)
                {
                    Macros mac = Macros.FromDBString(s);
                    if (mac.IsEmpty)
                        continue;
                    mc.AddMacros(mac);
                }
            }
            catch { };
            return mc;
        }
        /// <summary>
        /// True for an empty list and for a list whose entries all lack a title.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (object omacros in this._collection)
                {
                    Macros macros = (Macros)omacros;
                    if (!macros.IsEmpty)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the first non-empty macro in list order that passes IsNeedRaise, or null when
        /// none does.
        /// </summary>
        public Macros GetMacros(CarDescription car)
        {
            foreach (Macros mac in this._collection)
            {
                if (mac.IsEmpty)
                    continue;
                if (mac.IsNeedRaise(car))
                    return mac;
            }
            return null;
        }
    }
}
