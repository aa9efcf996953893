/*
 * Makes the three printable-settings value types expandable in a property grid, with one extra
 * child property per channel. GetProperties starts from the properties the base converter returns
 * and copies them into a writable collection. It then picks a branch by the runtime type name of
 * the value and appends one descriptor per element of the value's Flags array, taken from
 * PrintableSettingsPropertysDescriptors. A header gets placeholders, a correction value gets
 * wrappers over the array, and a simple value gets bit descriptors that use its BitIndex.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Alrelin.BL.BaseControls.ListViews;
using Alrelin.BL.BD.Users;
using Alrelin.BL.Converters.Descriptors;
using Alrelin.AppFramework.Core;
using Mirivio.Extentions.Configuration;

namespace Alrelin.BL.Converters
{
    public class PrintableSettingsConverter : ExpandableObjectConverter
    {
        #region Public Methods

        /// <summary>
        /// A null value gets the copied base properties alone. Matching uses only the short type
        /// name, so the namespace is not checked, and a subclass with another name reaches the
        /// default branch and throws.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value,
                                                                   Attribute[] attributes)
        {
            PropertyDescriptorCollection propertyDescriptorCollection = base.GetProperties(context, value, attributes);

            PropertyDescriptorCollection description = CopyVisibleProperty(propertyDescriptorCollection);

            if (value == null)
                return description;
            switch (value.GetType().Name)
            {
                case "PrintableSettingsCorrection":
                    return AddAdditionalPropertys(description, (PrintableSettingsCorrection)value);

                case "PrintableSettingsSimple":
                    return AddAdditionalPropertys(description, (PrintableSettingsSimple)value);

                case "SettingsHeader":
                    return AddAdditionalPropertys(description, (SettingsHeader)value);


                default:
                    throw new Exception("Низвестный тип для отобажения в ViewListEx");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Copies every descriptor the base returned, with no filtering, into a new collection
        /// built from null. That collection accepts Add, which the AddAdditionalPropertys overloads
        /// rely on.
        /// </summary>
        private PropertyDescriptorCollection CopyVisibleProperty(PropertyDescriptorCollection baseCollection)
        {
            var collection = new PropertyDescriptorCollection(null);

            foreach (PropertyDescriptor descriptor in baseCollection)
            {
                collection.Add(descriptor);
            }

            return collection;
        }

        private PropertyDescriptorCollection AddAdditionalPropertys(PropertyDescriptorCollection collection, SettingsHeader value)
        {
            PropertyDescriptorCollection result = collection;
            uint[] flags = value.Flags;
            // One descriptor per array element: a Flags array of length 4 appends Channel0 through
            // Channel3 after the base properties. An empty array adds nothing, and a null Flags
            // throws.
            for (int i = 0; i < flags.Length; i++)
            {
                PropertyDescriptor pd = PrintableSettingsPropertysDescriptors.Create(i);
                result.Add(pd);
            }

            return result;
        }

        /// <summary>
        /// Every descriptor receives the same array with its own index, so all channels edit one
        /// shared array.
        /// </summary>
        private PropertyDescriptorCollection AddAdditionalPropertys(PropertyDescriptorCollection collection, PrintableSettingsCorrection value)
        {
            PropertyDescriptorCollection result = collection;
            uint[] flags = value.Flags;
            for (int i = 0; i < flags.Length; i++)
            {
                PropertyDescriptor pd = PrintableSettingsPropertysDescriptors.Create(i, flags);
                result.Add(pd);
            }

            return result;
        }

        private PropertyDescriptorCollection AddAdditionalPropertys(PropertyDescriptorCollection collection, PrintableSettingsSimple value)
        {
            PropertyDescriptorCollection result = collection;
            uint[] flags = value.Flags;
            // BitIndex is read once, so every channel shows that same flag of its own word.
            int bitIndex = value.BitIndex;
            for (int i = 0; i < flags.Length; i++)
            {
                PropertyDescriptor pd = PrintableSettingsPropertysDescriptors.Create(i, flags, bitIndex);
                result.Add(pd);
            }

            return result;
        }

        #endregion Private Methods
    }
}
