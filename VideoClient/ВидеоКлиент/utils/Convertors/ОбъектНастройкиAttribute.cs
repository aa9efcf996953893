/*
 * Declares property-level attributes that the property descriptors and converters read as
 * metadata. ОбъектНастройкиAttribute carries a Type that is exposed through
 * MyPropertyDescriptor.ОбъектНастройки. МультиНастройкаAttribute decides whether a property
 * survives when several objects are edited together. The two НеЗавистОтПрав attributes each carry
 * one boolean on a shared abstract base.
 */
using System;

namespace ВидеоКлиент.utils.Convertors
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class ОбъектНастройкиAttribute:Attribute
    {
        Type type;
        public Type Type
        {
            get { return type; }
        }

        public ОбъектНастройкиAttribute(Type type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// The two derived attributes differ only in their type, so one property can carry both with
    /// independent values.
    /// </summary>
    public abstract class НеЗавистОтПравAttribute:Attribute
    {
        protected bool неЗавистОтПрав;
        public bool НеЗавистОтПрав
        {
            get { return неЗавистОтПрав;}
        }
        public НеЗавистОтПравAttribute(bool неЗавистОтПрав)
        {
            this.неЗавистОтПрав = неЗавистОтПрав;
        }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class НеЗавистОтПравНастройкиAttribute : НеЗавистОтПравAttribute
    {
        public НеЗавистОтПравНастройкиAttribute(bool неЗавистОтПрав)
            : base(неЗавистОтПрав)
        {
        }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class НеЗавистОтПравПодключенияAttribute : НеЗавистОтПравAttribute
    {
        public НеЗавистОтПравПодключенияAttribute(bool неЗавистОтПрав)
            : base(неЗавистОтПрав)
        {
        }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class МультиНастройкаAttribute : Attribute
    {

        bool мультиНастройка;
        public bool МультиНастройка
        {
            get { return мультиНастройка; }
        }

        /// <summary>
        /// Passing false makes Filter remove the property from the grid whenever an array of
        /// instances is being edited.
        /// </summary>
        public МультиНастройкаAttribute(bool мультиНастройка)
        {
            this.мультиНастройка = мультиНастройка;
        }
    }
}
