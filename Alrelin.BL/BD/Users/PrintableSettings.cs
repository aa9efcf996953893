/*
 * Defines setting entries that are shown through TypeConverter and UITypeEditor attributes, each
 * exposing a flags array and a display name. PrintableSettingsSimple pairs its name with a bit
 * index, and PrintableSettingsCorrection always carries one fixed name. SettingsHeader wraps its
 * caption in an ICaptionGetter object. Assigning the name throws on the first two and is ignored
 * on the header.
 */
using System;
using System.Drawing.Design;
using Alrelin.BL.BD.Users.EditorControls;
using Alrelin.AppFramework.Core;
using Alrelin.BL.Converters;
using Alrelin.BL.BaseControls.ListViews.Editors.Convertors;
using System.ComponentModel;

namespace Alrelin.BL.BD.Users
{
    public abstract class PrintableSettingsBase
    {
        abstract public uint[] Flags
        {
            get;
        }
        abstract public Object SettingsName
        {
            get;
            set;
        }
        /// <summary>
        /// Indents the display text by four spaces, e.g. Name is shown as "    Name".
        /// destinationType is ignored, so the result is a string whatever type is requested.
        /// </summary>
        protected class SettingsNameConverter : StringConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                value = String.Format("    {0}", value);
                return value;
            }
        }
    }

    //================================

    [TypeConverter(typeof(PrintableSettingsConverter))]
    public class PrintableSettingsSimple : PrintableSettingsBase
    {
        string _name;
        /// <summary>
        /// Keeps the array reference it was given, so changes made by another holder of the same
        /// array are visible here.
        /// </summary>
        uint[] _flags;
        /// <summary>
        /// Index of the bit this entry stands for, stored as given without any range check.
        /// </summary>
        int _bitIndex;

        public override uint[] Flags
        {
            get
            {
                return _flags;
            }
        }
        public int BitIndex
        {
            get
            {
                return _bitIndex;
            }
        }
        public PrintableSettingsSimple(uint[] flags, int bitIndex, string name)
        {
            _flags = flags;
            _bitIndex = bitIndex;
            _name = name;                        
        }
       
        [TypeConverter(typeof(PrintableSettingsBase.SettingsNameConverter))]
        public override object SettingsName
        {
            get
            {
                return _name;
            }
            // The name is fixed at construction, so any assignment throws.
            set
            {
                throw new Exception("Недопустимая операция");
            }
        }
    }

    //================================

    [TypeConverter(typeof(PrintableSettingsConverter))]
    public class PrintableSettingsCorrection : PrintableSettingsBase
    {
        const String TEXT_NAME = "Коррекция";

        uint[] _flags;

        public override uint[] Flags
        {
            get
            {
                return _flags;
            }
        }
       
        public PrintableSettingsCorrection(uint[] flags)
        {
            _flags = flags;
        }

        [TypeConverter(typeof(PrintableSettingsBase.SettingsNameConverter))]
        public override object SettingsName
        {
            get
            {
                return TEXT_NAME;
            }
            set
            {
                throw new Exception("Недопустимая операция");
            }
        }       
    }

    //================================
    [TypeConverter(typeof(PrintableSettingsConverter))]     
    public class SettingsHeader : PrintableSettingsBase
    {
        Header _name;
        uint[] _flags;
        public override uint[] Flags
        {
            get
            {
                return _flags;
            }
        }

        public SettingsHeader(String name, uint[] falgs)
        {
            _name = new Header(name);
            _flags = falgs;
        }

        /// <summary>
        /// Adapter that hands the header text to code working through ICaptionGetter.
        /// </summary>
        class Header : ICaptionGetter
        {
            string _name;
            public Header(string name)
            {
                _name = name;
            }
            public string GetCaption()
            {
                return _name;
            }
        }

        /// <summary>
        /// Returns the Header object rather than a string. The empty setter ignores assignments, so
        /// the caption cannot be replaced.
        /// </summary>
        [TypeConverter(typeof(VoidConverter))]
        [Editor(typeof(HeaderEditor), typeof(UITypeEditor))]
        public override object SettingsName
        {
            get
            {
                return _name;
            }
            set { }
        }
    }

    //================================
}
