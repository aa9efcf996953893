/*
 * A property-grid type converter for a viewing-speed value that maps three text labels to integers
 * and back, passing every other case to the recording-speed converter it extends. ConvertTo first
 * checks whether any camera is bound for the edited object or selection, and shows a placeholder
 * text if none is. For objects that pass either of the editor's two checks, small values are shown
 * as one of the frame labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
    public class СкоростьПросмотраConverter : СкоростьЗаписиConverter
    {
        public const String ВсеКадры = "Все кадры";
        public const String ТолькоОпорные = "Только опорные";
        public const String По_запросу = "По запросу";

        /// <summary>
        /// Accepting every string lets ConvertFrom match the three labels before the base converter
        /// sees the text.
        /// </summary>
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                if (!хотя_бы_одна_камера_выбрана(context))
                {
                    return "Камера не выбрана";
                }
                else if (value is string) return value;
                else if (value.Equals(-1)) return По_запросу;
            }
            if (context != null && (СкоростьПросмотраEditor.isAllH264exceptHik892(context.Instance) || СкоростьПросмотраEditor.IsAllDahuaNew(context.Instance)))
            {
                // Only values up to the period computed for 8 frames per second are relabelled:
                // within that range, 40 or more shows key frames only and anything lower shows all
                // frames.
                if ((int)value <= СкоростьЗаписиConverter.ПеревестиСкоростьВ_КадрСекВПериод(8f))
                {
                    return ((int)value >= 40) ? СкоростьПросмотраConverter.ТолькоОпорные : ВсеКадры;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            try
            {
                if (value is string)
                    switch ((string)value)
                    {
                        // The label values are -1 for on demand, 1 for all frames, and the
                        // 8-frames-per-second period for key frames only.
                        case По_запросу: return -1;
                        case ВсеКадры: return 1;
                        case ТолькоОпорные: return СкоростьЗаписиConverter.ПеревестиСкоростьВ_КадрСекВПериод(8f);
                    }
                return base.ConvertFrom(context, culture, value);
            }
            catch
            {
                // Any failure, here or in the base converter, returns the input unchanged instead
                // of throwing.
                return value;
            }
        }

        /// <summary>
        /// A null context counts as selected, a single video input reports its own binding, a
        /// collection needs at least one bound item, and an empty collection or any other instance
        /// gives false.
        /// </summary>
        public static bool хотя_бы_одна_камера_выбрана(System.ComponentModel.ITypeDescriptorContext context)
        {
            if (context == null)
            {
                return true;
            }

            if (context.Instance is IВидеовход)
            {
                return ((IВидеовход)context.Instance).камераПривязанаКЯчейке();
            }
            else if (context.Instance is System.Collections.ICollection)
            {
                foreach (Object item in (ICollection)context.Instance)
                {
                    if (((IВидеовход)item).камераПривязанаКЯчейке())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
