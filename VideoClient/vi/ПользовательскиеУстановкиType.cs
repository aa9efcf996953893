/*
 * Holds one user's client settings: window geometry, volume, alarm sound, file paths, titles,
 * rendering and aspect-ratio options, panel sizes, the PTZ dialog layout and an event-log
 * threshold. Most values are private fields with pass-through properties, and their defaults are
 * set in initializers. The object inspector's real-time size and the event window's size record
 * visibility in their sign: a positive size means visible, and a negative size means hidden while
 * keeping the last size. GetTitlesSettings and GetVideoPanelSettings build new settings objects
 * for the video panels from the current values.
 */
using System;
using System.Drawing;

using Domination.VideoOutput;
using Domination.Net;

using vi.VideoPanel;

namespace vi {
	/// <summary>
	/// Пользовательские установки
	/// </summary>
	public class ПользовательскиеУстановкиType
    {
        /// <summary>
        /// Присутствует в реестре, в отличии от других параметров, так как другие параметры используются
        /// начиная с релиза, но раньше вытаскивались и отсюда в релизе. Его никогда не было.
        /// </summary>
        public const bool групповаяПодводкаВремениDefaultValue = false;
        public bool ГрупповаяПодводкаВремени { get { return ГрупповаяПодводкаВремениданные; } set { ГрупповаяПодводкаВремениданные = value; } }
        private bool ГрупповаяПодводкаВремениданные = false;

        public const string monitorDefaultValue = "";
        public string Monitor { get { return monitor; } set { monitor = value; } }
		private string monitor = "";

        private int громкость;
        public int Громкость { get { return громкость; } set { громкость = value; } }

		private float отношениеРазмеровДереваОбъектовИПанелиСвойствReal = -1;
		/// <summary>
		/// Вертикальный разделитель между панелью объектов сервера и панелью свойств
		/// </summary>
		public float ОтношениеРазмеровДереваОбъектовИПанелиСвойствReal {
			get { return отношениеРазмеровДереваОбъектовИПанелиСвойствReal; }
			set { отношениеРазмеровДереваОбъектовИПанелиСвойствReal = value; }
		}

		private float отношениеРазмеровДереваОбъектовИПанелиСвойствArch = -1;
		/// <summary>
		/// Вертикальный разделитель между панелью объектов сервера и панелью свойств
		/// </summary>
		public float ОтношениеРазмеровДереваОбъектовИПанелиСвойствArch {
			get { return отношениеРазмеровДереваОбъектовИПанелиСвойствArch; }
			set { отношениеРазмеровДереваОбъектовИПанелиСвойствArch = value; }
		}

		private Point положениеОкна = Point.Empty;
        public Point ПоложениеОкна { get { return положениеОкна; } set { положениеОкна = value; } }

		private Size размерОкна = Size.Empty;
		/// <summary>
		/// A negative width or height resets the whole size to Size.Empty, so (-1, 600) is stored
		/// as (0, 0); zero sizes are accepted as given.
		/// </summary>
		public Size РазмерОкна { get { return размерОкна; } set { if (value.Width < 0 || value.Height < 0) { размерОкна = Size.Empty; } else { размерОкна = value; } } }

		private bool maximized = true;
		public bool Maximized { get { return maximized; } set { maximized = value; } }

		private string звукТревоги;
		public string ЗвукТревоги { get { return звукТревоги; } set { звукТревоги = value; } }

		private string путьДляЗаписей;
        public string ПутьДляЗаписей { get { return путьДляЗаписей; } set { путьДляЗаписей = value; } }

		private string путьДляСнимков;
        public string ПутьДляСнимков { get { return путьДляСнимков; } set { путьДляСнимков = value; } }

		private bool титры;
        public bool Титры { get { return титры; } set { титры = value; } }

		/// <summary>
		/// The default title color is read from TVideoPanel when this class is first initialised.
		/// </summary>
		public static readonly Color ЦветТитровDefaultValue = Cells.TVideoPanel.ЦветТитровПоУмолчанию;
        private Color цветТитров = ЦветТитровDefaultValue;
        public Color ЦветТитров { get { return цветТитров; } set { цветТитров = value; } }

        private bool цветФонаТитровСтандартный = true;
        public bool ЦветФонаТитровСтандартный { get { return цветФонаТитровСтандартный; } set { цветФонаТитровСтандартный = value; } }

		private Color цветФонаТитров = Color.LightGray;
        public Color ЦветФонаТитров { get { return цветФонаТитров; } set { цветФонаТитров = value; } }

        public float TitlesScaleFactor = 1.0f;

		private bool времяВТитрах;
        public bool ВремяВТитрах { get { return времяВТитрах; } set { времяВТитрах = value; } }

		private bool датаВТитрах;
        public bool ДатаВТитрах { get { return датаВТитрах; } set { датаВТитрах = value; } }

		private bool logOutOnMinimaze = true;
        public bool LogOutOnMinimaze { get { return logOutOnMinimaze; } set { logOutOnMinimaze = value; } }

		private bool autoLogin;
		public bool AutoLogin { get { return autoLogin; } set { autoLogin = value; } }

		private bool автопоискСерверов = true;
        public bool АвтопоискСерверов { get { return автопоискСерверов; } set { автопоискСерверов = value; } }

		private bool использоватьПропорциональныеРазмерыЛога = true;
		public bool	 ИспользоватьПропорциональныеРазмерыЛога {
			get { return использоватьПропорциональныеРазмерыЛога; }
			set { использоватьПропорциональныеРазмерыЛога = value; }
		}
		PathString localHDD_Folder = PathString.Empty;
		public PathString LocalHDD_Folder {
			get { return localHDD_Folder; }
			set { localHDD_Folder = value; }
		}

        SurfacesAllocation графУскорение = ГрафУскорение_DefaultValue;
        public SurfacesAllocation ГрафУскорение { get { return графУскорение; } set { графУскорение = value; } }
        public const SurfacesAllocation ГрафУскорение_DefaultValue = SurfacesAllocation.Subtitled;

		private bool fullScreen;
		public bool FullScreen { get { return fullScreen; } set { fullScreen = value; } }

        public bool ManyDelta { get; set; }

		public const KeepFrameRatioMethod KeepFrameRatio_DefaultValue = KeepFrameRatioMethod.FitToControl;
		private KeepFrameRatioMethod keepFrameRatio = KeepFrameRatio_DefaultValue;
		public KeepFrameRatioMethod KeepFrameRatio { get { return keepFrameRatio; } set { keepFrameRatio = value; } }

        public bool DrawTrueImageSize { get; set; }

		private Size отношениеСторон = ОтношениеСторон_DefaultValue;
		public Size ОтношениеСторон { get { return отношениеСторон; } set { отношениеСторон = value; } }
		/// <summary>
		/// This field is static, so it is already set when the instance initializer above runs,
		/// even though it is declared after it.
		/// </summary>
		public static readonly Size ОтношениеСторон_DefaultValue = new Size(4, 3);

		private bool использоватьПропорциональныеРазмерыИнспектора = true;
		public bool ИспользоватьПропорциональныеРазмерыИнспектора {
			get { return использоватьПропорциональныеРазмерыИнспектора; }
			set { использоватьПропорциональныеРазмерыИнспектора = value; }
		}
        /// <summary>
        /// This stays null until it is assigned.
        /// </summary>
        public JoystickSettings JoystickSettings { get; set; }

        /// <summary>
        /// Archive and real-time sizes are stored separately. Only the real-time Max value is used,
        /// to restore a zero-size inspector when visibility is set.
        /// </summary>
        internal int размерИнспектораОбъектовNormalArch = 120;
		internal int размерИнспектораОбъектовMaxArch = 120;

		internal int размерИнспектораОбъектовNormalRealTime = 200;
		internal int размерИнспектораОбъектовMaxRealTime = 200;

		public bool ИнспектораОбъектовВидим {
			get { return размерИнспектораОбъектовNormalRealTime > 0; }
			// A size of 0 is first replaced by the Max size so that the hidden state can be stored
			// as a negative number. For example, 200 set to hidden becomes -200 and back to
			// visible becomes 200; 0 set to hidden becomes -200.
			set { if (размерИнспектораОбъектовNormalRealTime == 0) размерИнспектораОбъектовNormalRealTime = размерИнспектораОбъектовMaxRealTime; размерИнспектораОбъектовNormalRealTime = (value) ? Math.Abs(размерИнспектораОбъектовNormalRealTime) : -Math.Abs(размерИнспектораОбъектовNormalRealTime); }
		}
		public uint getРазмерИнспектораОбъектов(bool realTime) {
			int result = 0;
			if (realTime) result = размерИнспектораОбъектовNormalRealTime;
			else result = размерИнспектораОбъектовNormalArch;
			// The magnitude is returned whether the inspector is visible or not, so a hidden
			// inspector still reports its last width.
			return (uint) Math.Abs(result);
		}
		public void setРазмерИнспектораОбъектов(uint value, bool realTime) {
			// In real time, the new size keeps the current sign, so resizing a hidden inspector
			// leaves it hidden; the archive size is stored as given.
			if (realTime) размерИнспектораОбъектовNormalRealTime = (ИнспектораОбъектовВидим) ? (int) value : -(int) value;
			else размерИнспектораОбъектовNormalArch = (int) value;
		}

		internal int размерОкнаСобытийNormal = 180;
		internal int размерОкнаСобытийMax = 180;
		public bool ОкноСобытийВидимо {
			get { return размерОкнаСобытийNormal > 0; }
			// Unlike the inspector, there is no zero handling here: a size of 0 stays 0 and always
			// reads as hidden.
			set { размерОкнаСобытийNormal = (value) ? Math.Abs(размерОкнаСобытийNormal) : -Math.Abs(размерОкнаСобытийNormal); }
		}
		public uint РазмерОкнаСобытийNormal {
			get { return (uint) Math.Abs(размерОкнаСобытийNormal); }
			// The sign of the current value is kept, so changing the size does not change
			// visibility.
			set { размерОкнаСобытийNormal = (ОкноСобытийВидимо) ? (int) value : -(int) value; }
		}
		uint РазмерОкнаСобытийMax {
			get { return (uint) Math.Abs(размерОкнаСобытийMax); }
			set { размерОкнаСобытийMax = (int) value; }
		}
		public uint getРазмерОкнаСобытий() {
			return РазмерОкнаСобытийNormal;
		}
		public void setРазмерОкнаСобытий(uint value) {
			РазмерОкнаСобытийNormal = value;
		}

        private bool _AXIS_PTZ_IsRelative;
        public bool AXIS_PTZ_IsRelative { get { return _AXIS_PTZ_IsRelative; } set { _AXIS_PTZ_IsRelative = value; } }

        private Rectangle _AXIS_PTZ_DialogBounds;
        public Rectangle AXIS_PTZ_DialogBounds { get { return _AXIS_PTZ_DialogBounds; } set { _AXIS_PTZ_DialogBounds = value; } }

        public const int AXIS_PTZ_SplitPosition_DefaultValue = 288;
        private int _AXIS_PTZ_SplitPosition = AXIS_PTZ_SplitPosition_DefaultValue;
        public int AXIS_PTZ_SplitPosition { get { return _AXIS_PTZ_SplitPosition; } set { _AXIS_PTZ_SplitPosition = value; } }

        public bool ExtendedStatistic { get; set; }
        public bool CollapseTreeOfViews { get; set; }

        /// <summary>
        /// The LogEventsThreshold property starts at the enum's default value; this constant is not
        /// applied to it here.
        /// </summary>
        public const ТипСобытияEnum LogEventsThreshold_Default = ТипСобытияEnum.ТревогаВСистеме;
        public ТипСобытияEnum LogEventsThreshold { get; set; }
        public bool ShowNoSignalBanner { get; set; }

        public ITitlesSettings GetTitlesSettings() {
            return new VideoPanel.TitlesSettings() {
                NeedCaptionsOutput = Титры,
                NeedTimeCaptionsOutput = ВремяВТитрах,
                NeedDateCaptionsOutput = ДатаВТитрах,
                TitleColor = ЦветТитров,
                TitleBackColor = ЦветФонаТитровСтандартный ? SystemColors.ControlLight : ЦветФонаТитров,
                UserScaleFactor = TitlesScaleFactor
            };
        }

        public IVideoPanelSettings GetVideoPanelSettings() {
            // Each call builds new objects, so changes made to this instance afterwards do not
            // reach panels already configured.
            return new VideoPanel.VideoPanelSettings() {
                TitlesSettings = GetTitlesSettings(),
                DrawTrueImageSize = this.DrawTrueImageSize,
                KeepFrameRatio = keepFrameRatio,
                ShowNoSignalBanner = ShowNoSignalBanner
            };
        }
	}
}
