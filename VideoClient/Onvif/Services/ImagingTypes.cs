/*
 * Describes, as public fields, the XML shapes of image settings, their accepted ranges and focus
 * moves, all in the schema namespace. XmlSerializer writes each field as an element. A value
 * paired with an [XmlIgnore] bool named after it plus Specified is written only when that flag is
 * true, and on reading the flag is set when the element was present. Fields of class type are left
 * out while null, so a caller fills in only the parts it wants to send.
 */
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>Image settings of a video source; optional values carry a ...Specified flag.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ImagingSettings20
    {
        public BacklightCompensation20 BacklightCompensation;
        public float Brightness;
        /// <summary>
        /// Setting Brightness = 50 alone sends nothing; BrightnessSpecified must also be true.
        /// After a read, a false flag means no value was sent, which is not the same as zero.
        /// </summary>
        [XmlIgnore] public bool BrightnessSpecified;
        public float ColorSaturation;
        [XmlIgnore] public bool ColorSaturationSpecified;
        public float Contrast;
        [XmlIgnore] public bool ContrastSpecified;
        public Exposure20 Exposure;
        public FocusConfiguration20 Focus;
        public IrCutFilterMode IrCutFilter;
        [XmlIgnore] public bool IrCutFilterSpecified;
        public float Sharpness;
        [XmlIgnore] public bool SharpnessSpecified;
        public WideDynamicRange20 WideDynamicRange;
        public WhiteBalance20 WhiteBalance;
        public ImagingSettingsExtension20 Extension;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class BacklightCompensation20
    {
        /// <summary>
        /// Mode has no Specified flag, so it is always written. A new instance sends the enum's
        /// first member.
        /// </summary>
        public BacklightCompensationMode Mode;
        public float Level;
        [XmlIgnore] public bool LevelSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Exposure20
    {
        public ExposureMode Mode;
        public ExposurePriority Priority;
        [XmlIgnore] public bool PrioritySpecified;
        public float MinExposureTime;
        [XmlIgnore] public bool MinExposureTimeSpecified;
        public float MaxExposureTime;
        [XmlIgnore] public bool MaxExposureTimeSpecified;
        public float MinGain;
        [XmlIgnore] public bool MinGainSpecified;
        public float MaxGain;
        [XmlIgnore] public bool MaxGainSpecified;
        public float ExposureTime;
        [XmlIgnore] public bool ExposureTimeSpecified;
        public float Gain;
        [XmlIgnore] public bool GainSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class FocusConfiguration20
    {
        public AutoFocusMode AutoFocusMode;
        public float DefaultSpeed;
        [XmlIgnore] public bool DefaultSpeedSpecified;
        public float NearLimit;
        [XmlIgnore] public bool NearLimitSpecified;
        public float FarLimit;
        [XmlIgnore] public bool FarLimitSpecified;
    }

    /// <summary>
    /// XmlSerializer writes enum members by name, so OFF and ON are the exact text on the wire.
    /// Renaming a member changes both what is sent and what can be read.
    /// </summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum WideDynamicMode
    {
        OFF,
        ON,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class WideDynamicRange20
    {
        /// <summary>
        /// A new WideDynamicRange20 has Mode set to OFF, the first member. Attaching one without
        /// setting Mode therefore sends OFF.
        /// </summary>
        public WideDynamicMode Mode;
        public float Level;
        [XmlIgnore] public bool LevelSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum WhiteBalanceMode
    {
        AUTO,
        MANUAL,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class WhiteBalance20
    {
        /// <summary>
        /// Mode defaults to AUTO. Each gain is written only when its own flag is set.
        /// </summary>
        public WhiteBalanceMode Mode;
        public float CrGain;
        [XmlIgnore] public bool CrGainSpecified;
        public float CbGain;
        [XmlIgnore] public bool CbGainSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ImagingSettingsExtension20
    {
        /// <summary>
        /// A null Extension is left out, and with it any image stabilization values.
        /// </summary>
        public ImageStabilization ImageStabilization;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ImageStabilization
    {
        public ImageStabilizationMode Mode;
        public float Level;
        [XmlIgnore] public bool LevelSpecified;
    }

    /// <summary>Ranges and modes the source accepts for each image setting.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ImagingOptions20
    {
        public FloatRange Brightness;
        public FloatRange ColorSaturation;
        public FloatRange Contrast;
        /// <summary>
        /// XmlElement writes one IrCutFilterModes element per item, with no enclosing array
        /// element. A null or empty array writes none.
        /// </summary>
        [XmlElement("IrCutFilterModes")] public IrCutFilterMode[] IrCutFilterModes;
        public FloatRange Sharpness;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class FocusMove
    {
        /// <summary>
        /// Each of Absolute, Relative and Continuous is written only when it is not null. Set only
        /// the kinds of move you mean to send.
        /// </summary>
        public AbsoluteFocus Absolute;
        public RelativeFocus Relative;
        public ContinuousFocus Continuous;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class AbsoluteFocus
    {
        /// <summary>
        /// Position has no flag and is always written, as 0 when unset. Speed goes out only when
        /// SpeedSpecified is true.
        /// </summary>
        public float Position;
        public float Speed;
        [XmlIgnore] public bool SpeedSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class RelativeFocus
    {
        /// <summary>
        /// Neither float has a flag, so both are always written. An unset Speed is sent as 0.
        /// </summary>
        public float Distance;
        public float Speed;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ContinuousFocus
    {
        /// <summary>
        /// Always written; the default is 0.
        /// </summary>
        public float Speed;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class MoveOptions20
    {
        /// <summary>
        /// Kinds of move that the reply lacks stay null after reading. Test each one before using
        /// its ranges.
        /// </summary>
        public AbsoluteFocusOptions Absolute;
        public RelativeFocusOptions20 Relative;
        public ContinuousFocusOptions Continuous;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class AbsoluteFocusOptions
    {
        public FloatRange Position;
        public FloatRange Speed;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class RelativeFocusOptions20
    {
        public FloatRange Distance;
        public FloatRange Speed;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ContinuousFocusOptions
    {
        public FloatRange Speed;
    }
}
