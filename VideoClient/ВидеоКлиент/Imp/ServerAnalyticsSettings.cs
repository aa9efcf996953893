/*
 * Exposes the analytics settings of one numbered analytics channel on a server as property-grid
 * properties. Each property reads or writes a setting key through the base-class helpers, and the
 * channel's name prefix is built from ПорядковыйНомер. FaceSize wraps one key and routes every
 * read and write through the owning instance, so the grid always shows the current stored value.
 * опознатьНастройку takes incoming setting names that carry this channel's prefix and strips the
 * prefix. For "source" it raises CameraChanged first, then passes the short name to
 * OnParameterChanged.
 */
namespace ВидеоКлиент.Imp
{
    using commonUtils;
    using MyMenu;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using vi;
    using ВидеоКлиент.utils;
    using ВидеоКлиент.utils.Convertors;
    using ВидеоКлиент.utils.Editors;
    using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

    [TypeConverter(typeof(ServerAnalyticsSettingsConverter))]
    public class ServerAnalyticsSettings : ПередатчикКомманды
    {
        private readonly Сервер server;

        /// <summary>
        /// Stores no number of its own: Value reads and writes the owner's setting named by param
        /// on every access, so two FaceSize objects with the same key always agree.
        /// </summary>
        public class FaceSize
        {
            private readonly string param;

            public int Value
            {
                get { return Instance.получитьНастройкуInt(param); }
                set
                {
                    // Reading Value first means assigning the stored number again makes no
                    // изменитьНастройку call.
                    if (value != Value)
                        Instance.изменитьНастройку(param, value);
                }
            }

            public ServerAnalyticsSettings Instance { get; private set; }

            public FaceSize(ServerAnalyticsSettings instance, string param)
            {
                this.param = param;
                Instance = instance;
            }

            public override string ToString()
            {
                // Shows the stored number divided by ten and rounded to even: 157 gives 15.7, then
                // "16", and 25 gives 2.5, then "2". A stored value below 5 rounds to 0, which the
                // "###" format renders as an empty string.
                return System.Math.Round(Value / 10.0).ToString("###");
            }
        }

        private FaceSize minFaceSize;
        private FaceSize maxFaceSize;

        /// <summary>
        /// With ПорядковыйНомер 2 this gives "anal.[2].", the prefix that опознатьНастройку looks
        /// for and strips from incoming names.
        /// </summary>
        protected override string строкаНастройки
        {
            get { return string.Format("{0}.[{1}].", "anal", ПорядковыйНомер); }
        }

        public ServerAnalyticsSettings(Сервер server, ПередатчикКомманды commandsDispatcher)
            : base(commandsDispatcher)
        {
            this.server = server;
            minFaceSize = new FaceSize(this, "face_minsize");
            maxFaceSize = new FaceSize(this, "face_maxsize");
        }

        public bool Enabled
        {
            get { return получитьНастройкуBool("enabled"); }
            set
            {
                изменитьНастройку("enabled", value);
            }
        }

        public event Action<ServerAnalyticsSettings> CameraChanged;

        [ПорядокAttribute(1)]
        [DisplayName("Камера")]
        [TypeConverter(typeof(CamMarkerWithoutServerConverter))]
        [Editor(typeof(МаркерКамерыДляPropertyGridEditor), typeof(UITypeEditor))]
        [Description("Камера, для видео с которой производится аналитика.")]
        public МаркерИсточника Camera
        {
            get
            {
                // Builds a new marker on every read from the server's host and the stored "source"
                // number. The setter stores only Номер, so the host and source type of an assigned
                // marker are dropped.
                return new МаркерИсточника(server.Host, получитьНастройкуInt("source"), ТипИсточникаEnum.Камера);
            }
            set
            {
                изменитьНастройку("source", value.Номер);
            }
        }

        [ПорядокAttribute(2)]
        [TypeConverter(typeof(myEnumConverter))]
        [DisplayName("Поток")]
        [Description("Видеопоток камеры, который используется для аналитики.")]
        public IPCamStreamIndex CamStream
        {
            // The stored int is cast straight to the enum with no range check, so an unknown
            // number comes back as an undefined enum value.
            get { return (IPCamStreamIndex)получитьНастройкуInt("stream"); }
            set
            {
                изменитьНастройку("stream", (int)value);
            }
        }

        [ПорядокAttribute(3)]
        [TypeConverter(typeof(FaceAlgorithmConverter))]
        [DisplayName("Модуль")]
        [Description("Модуль аналитики.")]
        public FaceAlgorithm FaceAlgorithm
        {
            get { return (FaceAlgorithm)получитьНастройкуInt("face_algo"); }
            set
            {
                изменитьНастройку("face_algo", (int)value);
            }
        }

        [ПорядокAttribute(4)]
        [TypeConverter(typeof(myEnumConverter))]
        [DisplayName("Направление входа")]
        [Description("Направление движение объекта, считающееся за \"вход\" объекта.")]
        public PeopleCounterDirection Direction
        {
            get { return (PeopleCounterDirection)получитьНастройкуInt("counter.direction"); }
            set
            {
                изменитьНастройку("counter.direction", (int)value);
            }
        }

        [ПорядокAttribute(5)]
        [TypeConverter(typeof(Int32ToStringConverter))]
        [Editor(typeof(MinFaceSizeEditor), typeof(UITypeEditor))]
        [DisplayName("Минимальный размер лица")]
        [Description("Минимальный размер лица в % от кадра.")]
        public FaceSize MinFaceSize
        {
            get { return minFaceSize; }
            // Assignment is ignored and the FaceSize instance created in the constructor stays
            // fixed; the size changes only through that instance's Value.
            set { }
        }

        [ПорядокAttribute(6)]
        [TypeConverter(typeof(Int32ToStringConverter))]
        [Editor(typeof(MaxFaceSizeEditor), typeof(UITypeEditor))]
        [DisplayName("Максимальный размер лица")]
        [Description("Максимальный размер лица в % от кадра.")]
        public FaceSize MaxFaceSize
        {
            get { return maxFaceSize; }
            set { }
        }

        public void ResetCounter()
        {
            // Writes 1 to "counter.reset" on every call, with no comparison to the current value.
            изменитьНастройку("counter.reset", 1);
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // Names outside this channel's prefix return false and are left unclaimed. Every name
            // that matches is claimed, whatever key follows the prefix.
            if (настройка.StartsWith(строкаНастройки))
            {
                настройка = настройка.Substring(строкаНастройки.Length);

                // For "source", CameraChanged fires before OnParameterChanged, so its handlers
                // read Camera with the new number already delivered.
                if (настройка == "source")
                    CameraChanged?.Invoke(this);

                OnParameterChanged(настройка, value);
                return true;
            }

            return false;
        }
    }
}
