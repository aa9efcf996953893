/*
 * Project file for the time-sync program, built on vi.XMLProject. It offers no views and narrows
 * the server list through a KillList. The help-on-start flag is an attribute of the XML root, the
 * minimise behaviour lives in the user settings, and the login sits in a Login node. TimeSyncForm
 * reads the login when the profile opens and writes it back before each save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using commonUtils;
using System.Windows.Forms;

namespace TimeSync
{
    public class Project : vi.XMLProject
    {
        public Project(string fn, Version version) : base(fn, version) { }

        public override ReadOnlyCollection<vi.ВидType> GetViewList(bool неЗалогинились) { return new List<vi.ВидType>().AsReadOnly(); }

        /// <summary>
        /// The base call fills result first. Each address that Clients.StorageReader.isStorage
        /// accepts is added to a KillList built over that same list. The returned count is read
        /// from result only after list.Process() has run.
        /// </summary>
        public override int GetServerList(ref ArrayList result)
        {
            base.GetServerList(ref result);
            var list = new KillList(result);
            foreach (string ip in result)
            {
                if (Clients.StorageReader.isStorage(ip))
                    list.Add(ip);
            }
            list.Process();
            return result.Count;
        }

        /// <summary>
        /// Always 0, and assignments are ignored.
        /// </summary>
        public override int ИндексКнопкиПереключенияВидов { get { return 0; } set { } }

        public bool ShowHelpOnStart
        {
            get
            {
                // A missing attribute and a value that bool.Parse rejects (for example "yes") both
                // give true, so help keeps showing until False is stored. The setter writes "True"
                // or "False", which bool.Parse reads back.
                var showHelpOnStart = Doc.DocumentElement.Attributes["ShowHelpOnStart"];
                if (showHelpOnStart != null)
                    try { return bool.Parse(showHelpOnStart.Value); }
                    catch { }
                return true;
            }
            set { Doc.DocumentElement.SetAttribute("ShowHelpOnStart", value.ToString()); }
        }

        /// <summary>
        /// The window asks the password again each time it comes back from the tray (kept in the
        /// user settings).
        /// </summary>
        public bool LogOutOnMinimaze
        {
            get { return GetПользовательскиеУстановки().LogOutOnMinimaze; }
            set
            {
                var установки = GetПользовательскиеУстановки();
                установки.LogOutOnMinimaze = value;
                SetПользовательскиеУстановки(установки);
            }
        }

        /// <summary>The name and password the program logs in with (the password kept encrypted).</summary>
        public void запомнитьЛогин(string имя, string пароль)
        {
            var узел = (System.Xml.XmlElement)GetNode("Login");
            // A null name or password is stored as an empty string, so the name attribute exists
            // after every save.
            узел.SetAttribute("name", имя ?? string.Empty);
            узел.SetAttribute("password", Utils.CryptHelper.encrypt(пароль ?? string.Empty, new RijndaelManaged()));
        }

        /// <summary>The stored name and password, when there are any; otherwise both stay as they are.</summary>
        public void извлечьЛогин(ref string имя, ref string пароль)
        {
            var узел = (System.Xml.XmlElement)GetNode("Login");
            if (!узел.HasAttribute("name"))
                return;
            имя = узел.GetAttribute("name");
            пароль = Utils.CryptHelper.decrypt(узел.GetAttribute("password"), new RijndaelManaged());
        }
    }
}
