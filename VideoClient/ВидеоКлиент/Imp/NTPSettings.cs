using System.ComponentModel;
using ServerElements = vi.ServerElements;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The server's clock sync (NTP) under "server.ntp.": the server the clock follows and the
    /// time-zone offset. Sync is on while a server address is set; switching it off erases the
    /// address.
    /// </summary>
    [TypeConverter(typeof(utils.Convertors.СложныйОбъектConverter))]
    [Editor(typeof(utils.Editors.NTPSettingsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class NTPSettings : ПередатчикКомманды
    {
        public NTPSettings(ПередатчикКомманды server)
            : base(server)
        {
        }

        protected override string строкаНастройки
        {
            get { return ServerElements.ServerDictionary.Server.Ntp.BranchName + "."; }
        }

        [DisplayName("NTP сервер")]
        public string ServerIp
        {
            get { return получитьНастройку(ServerElements.ServerDictionary.Server.Ntp.NtpServerIp, string.Empty); }
        }

        [DisplayName("Смещение часового пояса")]
        public int TzOffset
        {
            get { return получитьНастройкуInt(ServerElements.ServerDictionary.Server.Ntp.NtpTzOffset); }
        }

        [Browsable(false)]
        public bool IsEnabled
        {
            get { return !string.IsNullOrEmpty(ServerIp.Trim('"', ' ')); }
        }

        public void Disable()
        {
            стеретьНастройку(ServerElements.ServerDictionary.Server.Ntp.NtpServerIp);
        }

        public override string ToString()
        {
            return IsEnabled ? "Вкл" : "Выкл";
        }
    }
}
