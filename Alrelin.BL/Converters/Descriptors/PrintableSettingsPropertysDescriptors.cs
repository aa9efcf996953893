/*
 * Builds property descriptors that show one grid property per channel, named "Channel0",
 * "Channel1" and so on. Each is declared Boolean and carries its own editor and converter
 * attributes. The three Create overloads choose the kind: a header placeholder with no value, a
 * single bit of the channel's uint flag word, or a wrapper over the whole flags array for
 * correction settings. The bit and correction descriptors keep the caller's flags array itself,
 * not a copy, so edits land directly in the array the settings object owns. The outer class adds
 * no converter behaviour; only its static Create methods are public.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Alrelin.BL.BaseControls.ListViews.Editors.Convertors;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Users;
using Alrelin.BL.BD.Users.EditorControls;
using Alrelin.AppFramework.Core;
using Mirivio.Extentions.Configuration;

namespace Alrelin.BL.Converters.Descriptors
{
    public class PrintableSettingsPropertysDescriptors : TypeConverter
    {
        #region Static classes

        /// <summary>
        /// Placeholder for a header row. It returns the same marker object for every component and
        /// drops writes, so what the cell shows comes from HeaderEditor and VoidConverter rather
        /// than from data.
        /// </summary>
        private class SettingsHeaderDescriptor : SimplePropertyDescriptor
        {
            #region Static Fields

            private static readonly object NoneObj = new object();


            #endregion Static Fields

            #region Constructors

            /// <summary>
            /// The name depends only on index, so the header, bit and correction descriptors for
            /// one channel all share the same name.
            /// </summary>
            public SettingsHeaderDescriptor(int index)
                : base(typeof(Object), ("Channel" + index), typeof(Boolean), CreateAttribute())
            {
            }

            #endregion Constructors

            #region Static Methods

            private static Attribute[] CreateAttribute()
            {
                return new Attribute[]
                {
                    new EditorAttribute(typeof (HeaderEditor),
                                        typeof (UITypeEditor)),
                    new TypeConverterAttribute(
                        typeof (VoidConverter))
                };

            }
            #endregion Static Methods

            #region Public Methods

            public override Object GetValue(Object component)
            {
                return NoneObj;
            }

            /// <summary>
            /// Writes are discarded, so editing a header cell changes nothing.
            /// </summary>
            public override void SetValue(Object component, Object value)
            {

            }

            #endregion Public Methods
        }
        /// <summary>
        /// Exposes one flag, numbered bitIndex, of the word flags[index] as a Boolean; both reading
        /// and writing go through BinaryFlagsHelper on that single array element.
        /// </summary>
        private class PrintableSettingsSimpleDescriptor : SimplePropertyDescriptor
        {
            #region Static Methods

            private static Attribute[] CreateAttribute()
            {
                return new Attribute[]
                {
                    new EditorAttribute(typeof (CheckBoxPaintedEditor),
                                        typeof (UITypeEditor)),
                    new TypeConverterAttribute(
                        typeof (MyBooleanVoidConverter))
                };

            }

            #endregion Static Methods

            #region Fields

            private readonly int bitIndex;

            private readonly int index;

            /// <summary>
            /// The caller's array, held by reference: SetValue changes it in place, so the owner
            /// sees the change with no copy-back step.
            /// </summary>
            private readonly uint[] flags;

            #endregion Fields

            #region Constructors

            public PrintableSettingsSimpleDescriptor(int index, uint[] flags, int bitIndex)
                : base(typeof(Object), ("Channel" + index), typeof(Boolean), CreateAttribute())
            {
                this.index = index;
                this.flags = flags;
                this.bitIndex = bitIndex;
            }

            #endregion Constructors

            #region Public Methods

            /// <summary>
            /// The component argument is ignored because the value lives in the array captured at
            /// construction; with index 2 and bitIndex 3 this reads flag 3 of flags[2].
            /// </summary>
            public override Object GetValue(Object component)
            {

                return GetFlag(index);
            }

            /// <summary>
            /// Unboxes straight to bool: null throws NullReferenceException and any other boxed
            /// type throws InvalidCastException.
            /// </summary>
            public override void SetValue(Object component, Object value)
            {
                SetFlag((bool)value, index);

            }

            #endregion Public Methods

            #region Methods

            private bool GetFlag(int channelIndex)
            {
                return BinaryFlagsHelper.FlagGet(flags[channelIndex], bitIndex);
            }

            /// <summary>
            /// The element is passed by ref, so the helper rewrites flags[channelIndex] inside the
            /// shared array rather than a local copy of the uint.
            /// </summary>
            private void SetFlag(bool value, int channelIndex)
            {
                BinaryFlagsHelper.FlagSet(value, ref flags[channelIndex], bitIndex);
            }

            #endregion Methods
        }

        #endregion Static classes

        #region Public Methods

        /// <summary>
        /// Header rows need only the index, since they store no value.
        /// </summary>
        public static PropertyDescriptor Create(int index)
        {
            return new SettingsHeaderDescriptor(index);
        }

        public static PropertyDescriptor Create(int index, uint[] flags)
        {
            return new PrintableSettingsCorrectionDescriptor(index, flags);
        }

        public static PropertyDescriptor Create(int index, uint[] flags, int bitIndex)
        {
            return new PrintableSettingsSimpleDescriptor(index, flags, bitIndex);
        }

        #endregion Public Methods

        /// <summary>
        /// Presents a channel's correction settings as one CorrectionSettingsWrapper built over the
        /// flags array and the channel index. The grid gets and sets that wrapper object, even
        /// though the declared property type is Boolean.
        /// </summary>
        private class PrintableSettingsCorrectionDescriptor : SimplePropertyDescriptor
        {
            #region Static Methods

            private static Attribute[] CreateAttribute()
            {
                return new Attribute[]
                {
                    new EditorAttribute(typeof (CheckBoxPaintedEditorCorrectionSettings),
                                        typeof (UITypeEditor)),
                    new TypeConverterAttribute(
                        typeof (MyBooleanVoidConverter))
                };

            }

            #endregion Static Methods

            #region Fields
            private CorrectionSettingsWrapper _flagWrappers;

            #endregion Fields

            #region Constructors


            public PrintableSettingsCorrectionDescriptor(int index, UInt32[] flags)
                : base(typeof(Object), ("Channel" + index), typeof(Boolean), CreateAttribute())
            {
                _flagWrappers = new CorrectionSettingsWrapper(flags, index);
            }

            #endregion Constructors

            #region Public Methods

            public override Object GetValue(Object component)
            {
                return _flagWrappers;
            }

            /// <summary>
            /// Replaces the held wrapper. A non-null value of any other type throws
            /// InvalidCastException, while null is stored as is.
            /// </summary>
            public override void SetValue(Object component, Object value)
            {
                _flagWrappers = (CorrectionSettingsWrapper)value;
            }

            #endregion Public Methods
        }
    }
}
