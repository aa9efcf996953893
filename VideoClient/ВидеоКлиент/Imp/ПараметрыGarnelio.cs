/*
 * Describes a Garnelio camera's parameters as typed properties for the settings panel. Each
 * property reads and writes one GARNELIO_CAM_PARAMETER through the two abstract methods a subclass
 * supplies, converting between the raw unsigned 64-bit value and an int, bool, enum or rectangle.
 * Converter makes the object expandable and wraps each listed property in
 * ПараметрыGarnelioPropertyDescriptor, so the panel can find the camera parameter and editor of a
 * row. A getter can throw while its value has not arrived, so whatever shows these properties has
 * to reckon with that.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The parameters of a Garnelio camera (picture size, exposure, backlight compensation,
    /// motion detector) as the settings panel edits them; ПараметрыGarnelioImp keeps them over the
    /// camera's settings.
    /// </summary>
    [TypeConverter(typeof(ПараметрыGarnelio.Converter))]
    public abstract class ПараметрыGarnelio
    {
        /// <summary>
        /// Values go over the wire as the enum's position number: выключена is 0, по_центру 1 and
        /// по_области 2, and the getter casts the raw number straight back.
        /// </summary>
        public enum BLCType { выключена, по_центру, по_области }
        /// <summary>
        /// автоматический is sent as 0 and фиксированный_затвор as 1.
        /// </summary>
        public enum PriorityType { автоматический, фиксированный_затвор }

        /// <summary>The value the camera gave; throws while it has not answered.</summary>
        protected abstract ulong прочитать(GARNELIO_CAM_PARAMETER параметр);
        /// <summary>
        /// The setters below convert to ulong before this call; only the shutter time and the
        /// exposure window limit their input first.
        /// </summary>
        protected abstract void записать(GARNELIO_CAM_PARAMETER параметр, ulong значение);

        [Category("Общее"), DisplayName("Ширина"), Description("Ширина изображения, точек.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpWIDTH, typeof(NumericUpDown), Min = 0, Max = 4096)]
        public int Ширина
        {
            get { return (int)прочитать(GARNELIO_CAM_PARAMETER.cpWIDTH); }
            set { записать(GARNELIO_CAM_PARAMETER.cpWIDTH, (ulong)value); }
        }

        [Category("Общее"), DisplayName("Высота"), Description("Высота изображения, точек.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpHEIGHT, typeof(NumericUpDown), Min = 0, Max = 4096)]
        public int Высота
        {
            get { return (int)прочитать(GARNELIO_CAM_PARAMETER.cpHEIGHT); }
            set { записать(GARNELIO_CAM_PARAMETER.cpHEIGHT, (ulong)value); }
        }

        [Category("Экспозиция"), DisplayName("Автоэкспозиция"), Description("Автоматический подбор экспозиции.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpAUTO_EXPOSITION, typeof(CheckBox))]
        public bool Автоэкспозиция
        {
            // Any non-zero raw value reads as on; writing sends exactly 1 or 0.
            get { return прочитать(GARNELIO_CAM_PARAMETER.cpAUTO_EXPOSITION) != 0; }
            set { записать(GARNELIO_CAM_PARAMETER.cpAUTO_EXPOSITION, value ? 1UL : 0UL); }
        }

        [Category("Экспозиция"), DisplayName("Приоритет"), Description("Что камера держит при подборе экспозиции.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpEXPOSURE_PRIORITY, typeof(ComboBox), CustomEditor = typeof(РежимЭкспозицииGarnelioEditor))]
        public PriorityType Приоритет
        {
            get { return (PriorityType)прочитать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_PRIORITY); }
            set { записать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_PRIORITY, (ulong)value); }
        }

        /// <summary>The shutter time with a fixed shutter, ms (1..10).</summary>
        [Browsable(false)]
        public int ВыдержкаПриФиксированномЗатворе
        {
            get { return (int)прочитать(GARNELIO_CAM_PARAMETER.cpSHORT_EXPOSURES); }
            // Clamped to 1..10 before sending: 0 becomes 1, 25 becomes 10, and 7 stays 7.
            set { записать(GARNELIO_CAM_PARAMETER.cpSHORT_EXPOSURES, (ulong)Math.Min(Math.Max(value, 1), 10)); }
        }

        [Category("Экспозиция"), DisplayName("Компенсация засветки"), Description("Компенсация встречной засветки.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpBLC, typeof(ComboBox), CustomEditor = typeof(GarnelioBLCEditor))]
        public BLCType Компенсация_засветки
        {
            get { return (BLCType)прочитать(GARNELIO_CAM_PARAMETER.cpBLC); }
            set { записать(GARNELIO_CAM_PARAMETER.cpBLC, (ulong)value); }
        }

        /// <summary>The window the exposure is measured in (full-resolution pixels).</summary>
        [Browsable(false)]
        public Rectangle BLC_WINDOW
        {
            get
            {
                // Four separate reads. If one of them throws, the rectangle is not built and the
                // reads after it are not made in this call.
                return new Rectangle((int)прочитать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_LEFT),
                    (int)прочитать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_TOP),
                    (int)прочитать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_WIDTH),
                    (int)прочитать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_HEIGHT));
            }
            set
            {
                // Negatives are raised to 0 before the cast, so they do not become huge unsigned
                // numbers; for example, X = -5 is sent as 0. The four values go out as four
                // separate writes, not as one change.
                записать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_LEFT, (ulong)Math.Max(value.X, 0));
                записать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_TOP, (ulong)Math.Max(value.Y, 0));
                записать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_WIDTH, (ulong)Math.Max(value.Width, 0));
                записать(GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_HEIGHT, (ulong)Math.Max(value.Height, 0));
            }
        }

        /// <summary>
        /// ValidValues limits the panel to 8, 16, 32 or 64, but the setter itself passes any int
        /// through.
        /// </summary>
        [Category("Детектор движения"), DisplayName("Размер зоны"), Description("Размер зоны детектора движения, точек.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpMD_ZONE_SIZE, typeof(TrackBar), ValidValues = new[] { 8, 16, 32, 64 }, CustomEditor = typeof(GarnelioDetectorEditor))]
        public int РазмерЗоныДД
        {
            get { return (int)прочитать(GARNELIO_CAM_PARAMETER.cpMD_ZONE_SIZE); }
            set { записать(GARNELIO_CAM_PARAMETER.cpMD_ZONE_SIZE, (ulong)value); }
        }

        /// <summary>The detector's zones, a bit a zone (8 x 8).</summary>
        [Category("Детектор движения"), DisplayName("Зоны"), Description("Зоны детектора движения.")]
        [GarnelioPropertyEditor(GARNELIO_CAM_PARAMETER.cpMD_MATRIX, typeof(GarnelioDetectorBitsControl))]
        public UInt64 Матрица
        {
            // The 64 bits map one to one onto the 8 x 8 zones and pass through with no conversion.
            get { return прочитать(GARNELIO_CAM_PARAMETER.cpMD_MATRIX); }
            set { записать(GARNELIO_CAM_PARAMETER.cpMD_MATRIX, value); }
        }

        public override string ToString()
        {
            // The empty text keeps the collapsed row of the expandable object blank in the grid.
            return "";
        }

        /// <summary>Lists the parameters that carry a GarnelioPropertyEditor as ПараметрыGarnelioPropertyDescriptor.</summary>
        public class Converter : ExpandableObjectConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Returning true lets the property grid expand the object and ask GetProperties
                // for its rows.
                return true;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                var результат = new PropertyDescriptorCollection(null);
                // A fresh collection is built on every call; the attribute filter the grid passes
                // is applied by TypeDescriptor before the editor check.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(value, attributes))
                {
                    // ВыдержкаПриФиксированномЗатворе and BLC_WINDOW carry no such attribute, so
                    // they never become rows here and are reached only from code.
                    var редактор = (GarnelioPropertyEditorAttribute)pd.Attributes[typeof(GarnelioPropertyEditorAttribute)];
                    if (редактор != null)
                        результат.Add(new ПараметрыGarnelioPropertyDescriptor(pd, редактор));
                }
                return результат;
            }
        }
    }
}
