/*
 * Exposes the server's SNMP trap settings as properties under the fixed "snmp." prefix, using the
 * base-class setting helpers. The port reads as 162 when it is unset or zero, and setting it to
 * zero erases the stored key. опознатьНастройку claims every name with the prefix and raises no
 * change notification.
 */
namespace ВидеоКлиент.Imp
{
    using commonUtils;
    using MyMenu;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using vi;
    using ServerElements = vi.ServerElements;
    using ВидеоКлиент.utils;
    using ВидеоКлиент.utils.Convertors;
    using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

    [TypeConverter(typeof(SnmpTrapSettingsConverter))]
    public class SnmpTrapSettings : ПередатчикКомманды
    {
        protected override string строкаНастройки
        {
            get { return "snmp."; }
        }

        public SnmpTrapSettings(ПередатчикКомманды server)
            : base(server)
        {
        }

        public bool Enabled
        {
            get { return получитьНастройкуBool("enabled"); }
            set { изменитьНастройку("enabled", value); }
        }

        [DisplayName("SNMP Trap IP-адрес")]
        public string Ip
        {
            get { return получитьНастройку(ServerElements.ServerDictionary.Server.Snmp.TrapIp); }
            set { изменитьНастройку(ServerElements.ServerDictionary.Server.Snmp.TrapIp, value); }
        }

        [DisplayName("SNMP Trap порт")]
        public int Port
        {
            get
            {
                // 162 is both the default for a missing key and the substitute for a stored 0, so
                // Port never returns 0.
                var port = получитьНастройкуInt(ServerElements.ServerDictionary.Server.Snmp.TrapPort, 162);
                return port != 0 ? port : 162;
            }
            set
            {
                // Zero erases the key instead of storing 0, so the next read returns 162.
                if (value == 0)
                {
                    стеретьНастройку(ServerElements.ServerDictionary.Server.Snmp.TrapPort);
                    return;
                }
                изменитьНастройку(ServerElements.ServerDictionary.Server.Snmp.TrapPort, value);
            }
        }

        public bool Exist
        {
            // Read-only: there is no setter.
            get { return получитьНастройкуBool(ServerElements.ServerDictionary.Server.Snmp.Exist); }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // Claims matching names but does not strip the prefix or raise any change
            // notification.
            return настройка.StartsWith(строкаНастройки);
        }
    }
}
