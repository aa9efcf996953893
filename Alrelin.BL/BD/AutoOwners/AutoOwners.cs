/*
 * AutoOwner holds one vehicle record: car number, owner name, model, mark, group ("Division"),
 * color and an optional image. It is edited through a property grid and serialized with Json.NET
 * and DataContract. The car number is stored as a single "number|region" string; Region, IsEmptyEx
 * and Correct split it on '|' to read its parts. Each editable setter stores the value and raises
 * IsChanged only when the value differs, while the full constructor leaves IsChanged false. Every
 * car-number change is announced through a static event that carries the previous value.
 * AutoOwnerEx adds a GroupDescription and always uses Id 0.
 */
using System;
using System.Drawing.Design;
using Alrelin.BL.BaseControls.ListViews.Editors;
using Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors;
using Alrelin.BL.BaseControls.ListViews.Editors.Convertors;
using Alrelin.BL.BD.Groups;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.ComponentModel;
using DisplayNameAttribute = Alrelin.BL.BaseControls.ListViews.Editors.DisplayNameAttribute;

namespace Alrelin.BL.BD.AutoOwners
{
    /// <summary>
    /// Vehicle record shown in the property grid as an expandable object and serialized by Json.NET
    /// and DataContract.
    /// </summary>
    [JsonObject]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(MyExpandableTypeConverter))]
    [Category("Настройки автомобилей")]
    public class AutoOwner
    {
        public delegate void CarNoChangedHandler(string oldCarNo);
        /// <summary>
        /// The event is static, so handlers hear car-number changes from every instance. They
        /// receive only the old number, because it is raised before the field is overwritten.
        /// </summary>
        public static event CarNoChangedHandler CarNoChanged;

        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public ulong Id { get; set; }
        /// <summary>
        /// Backing fields are written directly by the constructor, which bypasses the change
        /// tracking done in the property setters.
        /// </summary>
        private string _carno, _name, _model, _mark, _division, _color;
        private byte[] _imageBytes;

        public AutoOwner() { }
        /// <summary>
        /// Building through this constructor leaves IsChanged false even though every field has
        /// been filled.
        /// </summary>
        public AutoOwner(ulong id, string carNo, string owner, string model, string mark, string division, byte[] imageBytes, string color)
        {
            Id = id;
            _carno = carNo;
            _name = owner;
            _model = model;
            _mark = mark;
            _division = division;
            IsChanged = false;
            _color = color;
            _imageBytes = imageBytes;
        }

        /// <summary>
        /// The result satisfies IsEmpty: the car number is "", owner and model are null, and the
        /// division is the default-policy label.
        /// </summary>
        public static AutoOwner Empty()
        {
            return new AutoOwner(0, "", null, null, null, "[политика по умолчанию]", null, null);
        }

        [JsonIgnore]
        public bool IsEmpty
        {
            get
            {
                // Only car number, owner, model and division are checked, so a record with just a
                // mark, color or image still counts as empty. A car number of "|" counts as blank.
                if ((string.IsNullOrEmpty(_carno) || _carno == "|") && string.IsNullOrEmpty(_name) && _model == null &&
                    (_division == null || _division == "[политика по умолчанию]"))
                {
                    return true;
                }

                return false;
            }
        }

        [JsonIgnore]
        public bool IsEmptyEx
        {
            get
            {
                // When IsEmpty is false, the record is also treated as empty if the number part
                // before '|' is blank. For example, "|77" gives true.
                if (IsEmpty)
                {
                    return true;
                }

                // A null car number makes Split throw, and the catch turns that into true.
                try
                {
                    return string.IsNullOrEmpty(_carno.Split('|')[0]);
                }
                catch
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Runtime dirty flag; Json and XML serialization both leave it out.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsChanged { get; set; }

        #region propertyGridStuff

        [DisplayName("Автомобильный номер")]
        [Description("Автомобильный номер")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(UICarNoEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringCarNoConverter))]
        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public string CarNo
        {
            get { return _carno; }
            set
            {
                // The comparison ignores case, so replacing "a123bc|77" with "A123BC|77" counts as
                // no change: the old casing stays, no event fires and IsChanged is not set. Null
                // equals null here, but null differs from "".
                if (string.Compare(_carno, value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (CarNoChanged != null)
                    {
                        CarNoChanged(_carno);
                    }
                    _carno = value;
                    IsChanged = true;
                }
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string Region
        {
            // Returns the text after the first '|'. A null number (NullReferenceException) or one
            // without '|' (IndexOutOfRangeException) yields "".
            get { try { return _carno.Split('|')[1]; } catch { return ""; } }
        }

        [DisplayName("Владелец автомобиля")]
        [Description("Владелец автомобиля")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors.NameEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConverter))]
        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public string OwnerName
        {
            get { return _name; }
            // The string != check is case-sensitive, unlike CarNo, so a change in casing alone
            // marks the record changed.
            set { if (_name != value) { _name = value; IsChanged = true; } }
        }

        [DisplayName("Модель")]
        [Description("Модель")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(UIModelEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConverter))]
        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public string Model
        {
            get { return _model; }
            set { if (_model != value) { _model = value; IsChanged = true; } }
        }

        [DisplayName("Марка")]
        [Description("Марка")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(UIMarkEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConverter))]
        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public string Mark
        {
            get { return _mark; }
            set { if (_mark != value) { _mark = value; IsChanged = true; } }
        }

        [DisplayName("Группа")]
        [Description("Группа, правила которой будут применяться для данного автомобиля")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(UIGroupNameEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConverter))]
        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public string Division
        {
            get { return _division; }
            set { if (_division != value) { _division = value; IsChanged = true; } }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string PrintableDivision
        {
            get
            {
                // Maps the stored "default_policy" key to its display label; every other value,
                // null included, is returned unchanged.
                if (_division == "default_policy")
                {
                    return "[политика по умолчанию]";
                }

                return _division;
            }
        }

        [DisplayName("Цвет")]
        [Description("Цвет автомобиля")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(UICarColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConverter))]
        [JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public string Color
        {
            get { return _color; }
            set { if (_color != value) { _color = value; IsChanged = true; } }
        }        

        /// <summary>
        /// Without a DataMember attribute, the image is left out of DataContract serialization but
        /// still goes through Json.NET.
        /// </summary>
        [DisplayName("Изображение")]
        [Description("Дополнительное изображение, соответствующее данному автомобилю")]
        [Category("Настройки владельцев автомобилей")]
        [Editor(typeof(UIAdditionalImageEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyStringConverter))]
        [JsonProperty]
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            // For byte arrays != compares references, so assigning a new array with identical
            // content still sets IsChanged.
            set { if (_imageBytes != value) { _imageBytes = value; IsChanged = true; } }
        }
        #endregion

        [JsonIgnore]
        [XmlIgnore]
        public bool Correct
        {
            get
            {
                if (_carno == null)
                {
                    return false;
                }

                // A null number is rejected above because Split needs an instance.
                var split = _carno.Split('|');
                // The number must have exactly one '|', a number part over 4 characters and a
                // region over 1 character. At least one of owner, division or model must be
                // non-empty. For example, "A123BC|77" with an owner passes, while "A12|77" fails
                // on the number length.
                return (split.Length == 2 &&
                    split[0].Length > 4 &&
                    split[1].Length > 1 &&
                    (!string.IsNullOrEmpty(_name) || !string.IsNullOrEmpty(_division) || !string.IsNullOrEmpty(_model)));
            }
        }
    }

    /// <summary>
    /// AutoOwner that also carries its group's GroupDescription in a public field; its Id is always
    /// 0.
    /// </summary>
    public class AutoOwnerEx : AutoOwner
    {
        public GroupDescription groupDescription;

        public AutoOwnerEx(string carNo, string owner, string model, string mark, string division, GroupDescription groupDescription, byte[] imageBytes, string color)
            : base(0, carNo, owner, model, mark, division, imageBytes, color)
        {
            this.groupDescription = groupDescription;
        }
    }
}
