using System;
using System.Collections;
using commonUtils;
using System.Windows.Forms;

namespace TimeSync
{
    public class Project : vi.XMLProject
    {
        public Project(string fn, Version version) : base(fn, version) { }

        public override ArrayList GetViewList(bool неЗалогинились) { return new ArrayList(); }

        /// <summary>
        /// Storage addresses from the base list go into KillList before Process(). The count is
        /// read only after Process() has run.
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

        public override int ИндексКнопкиПереключенияВидов { get { return 0; } set { } }

        public bool ShowHelpOnStart
        {
            get
            {
                var showHelpOnStart = Doc.FirstChild.Attributes["ShowHelpOnStart"];
                if (showHelpOnStart != null)
                    try { return bool.Parse(showHelpOnStart.Value); }
                    catch { }
                // A missing or unparsable attribute falls back to showing help.
                return true;
            }
        }
    }
}
