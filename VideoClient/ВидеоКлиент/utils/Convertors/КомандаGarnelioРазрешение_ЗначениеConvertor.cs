/*
 * Offers a fixed list of resolutions as drop-down choices and shows a Size as width-x-height text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors {
    public class КомандаGarnelioРазрешение_ЗначениеConvertor : TypeConverter {

        /// <summary>
        /// Six resolutions in ascending order; the array is public, static and shared by every
        /// instance.
        /// </summary>
        public static readonly Size[] stdValues = new[]{ 
            new Size(800, 600),
            new Size(1024, 768),
            new Size(1280, 1024),
            new Size(1600, 1200),
            new Size(2048, 1536),
            new Size(2592, 1944)
        };

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            return new StandardValuesCollection(stdValues);
        }

        /// <summary>
        /// Always true, so the grid offers stdValues as a drop-down.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }


        /// <summary>
        /// Size(1024, 768) becomes "1024x768"; a value that is not a Size throws on the cast, and
        /// other target types go to the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                Size разрешение = (Size) value;
                return string.Format("{0}x{1}", разрешение.Width, разрешение.Height);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
