using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// More of the server: the settings groups its property grid and editors open (statistics,
    /// SNMP, NTP, archive encryption, analytics, tunnel, local monitors) and the commands they send.
    /// </summary>
    public partial class Сервер
    {
        private СтатистикаСервера статистика;
        private SnmpTrapSettings snmpTrapSettings;
        private NTPSettings ntpSettings;
        private ArchiveEncryptionSettings archiveEncryption;
        private ServerAnalyticsSettings analyticsSettings;
        private TunnelStatistic tunnelStatistic;
        private DahuaRegistrator.DahuaEncoderManager dahuaEncoderManager;
        private DahuaRegistrator.DahuaEncoderHybridManager dahuaEncoderHybridManager;
        private ZenroRixRegistrator.XMRegistratorsManager XMRegistratorsManager;
        private PassThroughTheServer.PassThroughTheServerInteractionManager passThroughManager;
        private Onvif.IOnvifServerInteractionManager onvifServerInteractionManager;

        [Browsable(false)]
        public СтатистикаСервера Статистика
        {
            get { return статистика ?? (статистика = new СтатистикаСервера(this)); }
        }

        [Category("Сеть")]
        [utils.Convertors.DisplayName("SNMP Trap")]
        [Editor(typeof(utils.Editors.SNMPTrapEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SnmpTrapSettings SnmpTrapSettings
        {
            get { return snmpTrapSettings ?? (snmpTrapSettings = new SnmpTrapSettings(this)); }
        }

        [Category("Время")]
        [utils.Convertors.DisplayName("NTP")]
        public NTPSettings NTPSettings
        {
            get { return ntpSettings ?? (ntpSettings = new NTPSettings(this)); }
        }

        [Category("Носители")]
        [utils.Convertors.DisplayName("Шифрование архива")]
        [Editor(typeof(utils.Editors.ArchiveEcryptionSettingsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ArchiveEncryptionSettings ArchiveEncryption
        {
            get { return archiveEncryption ?? (archiveEncryption = new ArchiveEncryptionSettings(this)); }
        }

        /// <summary>
        /// The server's analytics channel ("anal.[0]."), a root key like "video." and "audio.".
        /// </summary>
        [Category("Служебные")]
        [utils.Convertors.DisplayName("Аналитика")]
        [Editor(typeof(utils.Editors.ServerAnalyticsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ServerAnalyticsSettings AnalyticsSettings
        {
            get { return analyticsSettings ?? (analyticsSettings = new ServerAnalyticsSettings(this, соединение)); }
        }

        [Category("Туннель")]
        [utils.Convertors.DisplayName("Статистика туннеля")]
        public TunnelStatistic TunnelStatistic
        {
            get { return tunnelStatistic ?? (tunnelStatistic = new TunnelStatistic(this)); }
        }

        #region регистраторы и устройства за сервером

        /// <summary>
        /// Changes the number of IP camera slots (a registrator's channels take slots).
        /// </summary>
        private void изменитьЧислоIPКамер(int число)
        {
            соединение.изменитьНастройку("video.ipcams", число);
        }

        [Browsable(false)]
        public DahuaRegistrator.DahuaEncoderManager DahuaEncoderManager
        {
            get
            {
                return dahuaEncoderManager ?? (dahuaEncoderManager = new DahuaRegistrator.DahuaEncoderManager(
                    видеоустройства, системныеОбъекты, () => ЧислоIPКамер, () => ОбщееЧислоВидеоВходов, изменитьЧислоIPКамер));
            }
        }

        /// <summary>
        /// Encoders of a hybrid server; the server's "hybrid" setting tells which kind it is.
        /// </summary>
        [Browsable(false)]
        public DahuaRegistrator.DahuaEncoderHybridManager DahuaEncoderHybridManager
        {
            get
            {
                return dahuaEncoderHybridManager ?? (dahuaEncoderHybridManager = new DahuaRegistrator.DahuaEncoderHybridManager(
                    видеоустройства, системныеОбъекты, () => ЧислоIPКамер, () => ОбщееЧислоВидеоВходов, изменитьЧислоIPКамер,
                    () => (получитьНастройку("hybrid", string.Empty) ?? string.Empty).Trim('"')));
            }
        }

        [Browsable(false)]
        public ZenroRixRegistrator.XMRegistratorsManager xmRegistratorsManager
        {
            get
            {
                return XMRegistratorsManager ?? (XMRegistratorsManager = new ZenroRixRegistrator.XMRegistratorsManager(
                    видеоустройства, системныеОбъекты, () => ЧислоIPКамер, () => ОбщееЧислоВидеоВходов, изменитьЧислоIPКамер));
            }
        }

        /// <summary>
        /// Raw requests to devices behind the server.
        /// </summary>
        [Browsable(false)]
        public PassThroughTheServer.PassThroughTheServerInteractionManager passThroughTheServerInteractionManager
        {
            get
            {
                return passThroughManager ?? (passThroughManager = new PassThroughTheServer.PassThroughTheServerInteractionManager(
                    new ServerBridge(соединение.Server)));
            }
        }

        /// <summary>
        /// ONVIF requests and discovery of this server's cameras.
        /// </summary>
        [Browsable(false)]
        public Onvif.IOnvifServerInteractionManager OnvifServerInteractionManager
        {
            get
            {
                return onvifServerInteractionManager ?? (onvifServerInteractionManager =
                    Onvif.OnvifDependencyResolver.Instance.GetOnvifServerInteractionManager(this));
            }
        }

        #endregion

        /// <summary>
        /// Offers a setting to the groups above; true when one of them took it.
        /// </summary>
        private bool опознатьНастройкуГрупп(string настройка, string value)
        {
            if (Статистика.опознатьНастройку(настройка, value))
                return true;
            if (AnalyticsSettings.опознатьНастройку(настройка, value))
                return true;
            return false;
        }

        #region локальные мониторы сервера

        /// <summary>
        /// Layout of the server's local (debug) monitor; the key is a guess, no first-commit file
        /// names it.
        /// </summary>
        [Category("Служебные")]
        [utils.Convertors.DisplayName("Локальный монитор")]
        public ОтладочныйМониторType Отладочный_монитор
        {
            get { return (ОтладочныйМониторType)получитьНастройкуInt("monitor", (int)ОтладочныйМониторType.Выкл); }
            set { изменитьНастройку("monitor", (int)value); }
        }

        /// <summary>
        /// Layout of the local monitor in archive (field player) mode; -1 follows the live layout.
        /// </summary>
        [Category("Служебные")]
        [utils.Convertors.DisplayName("Архивный монитор")]
        public ОтладочныйМониторType Архивный_монитор
        {
            get { return (ОтладочныйМониторType)получитьНастройкуInt("monitor.player", (int)ОтладочныйМониторType.Выкл); }
            set { изменитьНастройку("monitor.player", (int)value); }
        }

        /// <summary>
        /// What the local monitor shows now: the live layout when it is on, else the archive one.
        /// </summary>
        public РежимОтладочногоМонитораEnum РежимОтладочногоМонитора
        {
            get
            {
                if (Отладочный_монитор != ОтладочныйМониторType.Выкл)
                    return РежимОтладочногоМонитораEnum.Реальный;
                if (Архивный_монитор != ОтладочныйМониторType.Выкл)
                    return РежимОтладочногоМонитораEnum.Архивный;
                return РежимОтладочногоМонитораEnum.Выкл;
            }
        }

        #endregion

        /// <summary>
        /// Inputs whose source the server lets the user choose (phantom inputs, Видеовход.IsPhantom):
        /// each keeps an IP slot, so they are the lower bound of ЧислоIPКамер.
        /// </summary>
        public int PhantomIPcams
        {
            get { return видеоустройства.OfType<Видеовход>().Count(камера => камера.IsPhantom); }
        }

        public byte? СостояниеКонтактов
        {
            get { return соединение.СостояниеКонтактов; }
        }

        /// <summary>
        /// The I/O devices are built when the server is ready; a test of them may need them before.
        /// </summary>
        public void CreateIODevicesForTest()
        {
            if (ioDevices == null)
                ioDevices = new IODevices(this);
        }

        /// <summary>
        /// Asks for the detector masks of every zone of the cameras marked, the answers come as
        /// ПолучилиДанныеДетектора. The map [camera, zone] marks what has arrived (the cameras not
        /// asked for are marked at once).
        /// </summary>
        public void экспортЗонДетектора(bool[] камеры, out Array картаПолученныхЗон)
        {
            var карта = new bool[камеры.Length, ЧислоВременныхЗон];
            for (int i = 0; i < камеры.Length; i++)
                for (int j = 0; j < ЧислоВременныхЗон; j++)
                    карта[i, j] = !камеры[i];
            картаПолученныхЗон = карта;
            for (int i = 0; i < камеры.Length; i++)
                if (камеры[i])
                    for (int j = 0; j < ЧислоВременныхЗон; j++)
                        соединение.получитьДанныеДекодера(i, j);
        }

        /// <summary>
        /// Makes the server keep its present configuration as its system (factory) one: the
        /// protocol's save-configuration command; its argument naming the system set is a guess.
        /// </summary>
        [Безопасность_Настройка]
        public void сохранитьКонфигурациюСистемную(object sender, EventArgs e)
        {
            послатьКомманду((byte)vi.МножествоКомманд.SAVECONFIGURATION, "system");
        }

        /// <summary>
        /// A text message to the operators of one camera (or all, -1): the server hands it to every
        /// client as a user message (version 1, type, index, text).
        /// </summary>
        public void SendUserMessage(byte messageId, int camNumber, string message)
        {
            послатьКомманду(1, string.Format(CultureInfo.InvariantCulture, "signal usermsg={0},{1},\"{2}\"", messageId, camNumber, message));
        }

        /// <summary>
        /// Opens the server's disk list at the side in the inspector's place: the extended viewer where the
        /// server reports disk details, the plain one otherwise (as the quality-check dialog chooses, which
        /// also holds it at the side); its details ("Дополнительно") come over the video and go back to it.
        /// </summary>
        public void ПоказатьДиалогНосителей()
        {
            var so = СистемныеОбъекты;
            var менеджер = so.диалогManager;
            CommonControls.Dialogs.ДиалогBase viewer;
            if (Версия.ПоддерживаемРасширеннуюИнформациюОНосителях)
                viewer = new utils.Dialogs.ВинтыРасширенныйViewer(this, менеджер, so.synchronizeInvoke, so.настройки.ПоказыватьКомандыОТК);
            else
                viewer = new utils.Dialogs.ВинтыViewer(this, менеджер, so.synchronizeInvoke);
            менеджер.показатьДиалогСбоку(viewer, (sender, m) => m.закрытьДиалогСбоку());
        }
    }
}
