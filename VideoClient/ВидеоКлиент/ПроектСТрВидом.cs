/*
 * Extends an XML project with an alarm view, named by ТРЕВОЖНЫЙ_ВИД, which is added to the view
 * list for non-anonymous users. Cell reads, writes and removals for that view are intercepted:
 * reads go first to a static dispatcher, writes also save per-camera viewing parameters, and
 * removals delete them. Those parameters live under a TimeGaps element of the document, as server
 * elements keyed by host that hold camera elements keyed by source number. They can be read back
 * into a cell or erased for one camera or one host. The dispatcher is used without a null check on
 * the read and remove paths, so it must be assigned first.
 */
using System;
using System.Collections.Generic;
using ВидеоКлиент.Imp.События;
using Domination.VideoOutput;
using vi;
using System.Xml;
using System.ServiceModel;
using ВидеоКлиент.Логика;
using ВидеоКлиент.Imp;
using System.Collections.ObjectModel;
using Domination.Net;
using ВидеоКлиент.UI.TreeOfViews;
using commonUtils;

namespace ВидеоКлиент
{
    public class ПроектСТрВидом : vi.XMLProject
    {
        /// <summary>
        /// Static, so assigning through any instance's property changes the dispatcher seen by
        /// every instance.
        /// </summary>
        private static ДиспетчерТрВида диспетчерТрВида;
        public ВидеоКлиент.Imp.События.ДиспетчерТрВида ДиспетчерТрВида
        {
            get { return ПроектСТрВидом.диспетчерТрВида; }
            set { ПроектСТрВидом.диспетчерТрВида = value; }
        }

        /// <summary>
        /// Each constructor call overwrites this, so it holds the most recently built project.
        /// </summary>
        static ПроектСТрВидом instance;
        public static ПроектСТрВидом Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The default timegap is read from StartupSettings once, when the project is built.
        /// </summary>
        public ПроектСТрВидом(string fn, Version version, TProject imp = null) :
            base(fn, version, new vi.XMLProject.Defaults { Timegap=StartupSettings.Instance.TimegapDefaultValue }, imp)
        {
            instance = this;
        }

        public const string ТРЕВОЖНЫЙ_ВИД = "Тревожный вид";

        /// <summary>
        /// Anonymous callers get the base list unchanged. Other callers get the alarm view at the
        /// front unless a view with that name already exists. For example, a base list [A, B]
        /// becomes [alarm, A, B].
        /// </summary>
        public override ReadOnlyCollection<vi.ВидType> GetViewList(bool вошлиАнонимно)
        {
            var r = base.GetViewList(вошлиАнонимно);
            if (вошлиАнонимно)
                return r;
            bool нетТревожныхВидов = true;
            foreach (var v in r)
                if ((string)v.имя == ТРЕВОЖНЫЙ_ВИД)
                {
                    нетТревожныхВидов = false;
                    break;
                }
            if (нетТревожныхВидов)
            {
                var n = new List<ВидType>(r);
                // SetView receives the field itself, while the list gets the value returned by
                // Сlone.
                this.SetView(ТревожныйВид);
                n.Insert(0, ТревожныйВид.Сlone());
                r = n.AsReadOnly();
            }

            return r;
        }
        private readonly vi.ВидType ТревожныйВид = new vi.ВидType(default(GridType), ТРЕВОЖНЫЙ_ВИД, true, 1, 1, "!");

        /// <summary>
        /// Skips the alarm-view redirection and reads directly from the base project storage.
        /// </summary>
        public bool GetCellAttributesBase(string view_name, int cell_no, out CellType Cell)
        {
            return base.GetCellAttributes(view_name, cell_no, out Cell);
        }
        /// <summary>
        /// For the alarm view the dispatcher is asked first. If it returns false, the base lookup
        /// runs as it does for any other view.
        /// </summary>
        public override bool GetCellAttributes(string view_name, int cell_no, out CellType Cell)
        {
            if (view_name == ТРЕВОЖНЫЙ_ВИД)
            {
                if (диспетчерТрВида.GetCellAttributes(cell_no, out Cell, this))
                    return true;
            }
            return base.GetCellAttributes(view_name, cell_no, out Cell);
        }

        /// <summary>
        /// Stores the cell through the base project only, without writing viewing parameters under
        /// TimeGaps.
        /// </summary>
        public void SetCellBase(string view_name, CellType Cell)
        {
            base.SetCell(view_name, Cell);
        }
        /// <summary>
        /// Alarm-view writes are dropped entirely while ИгнорироватьSetCell is true. Otherwise the
        /// parameters are saved before the base store runs.
        /// </summary>
        public override void SetCell(string view_name, CellType Cell)
        {
            if (view_name == ТРЕВОЖНЫЙ_ВИД)
            {
                if (ИгнорироватьSetCell)
                    return;
                сохранитьПараметрыПросмотра(Cell);
            }
            base.SetCell(view_name, Cell);
        }
        public override void RemoveCell(string view_name, int cell_no)
        {
            if (view_name == ТРЕВОЖНЫЙ_ВИД)
            {
                CellType ct;
                // Attributes are fetched before the dispatcher removes the cell, so the host and
                // source are still known when the TimeGaps entry is looked up.
                диспетчерТрВида.GetCellAttributes(cell_no, out ct, this);
                диспетчерТрВида.RemoveCell(cell_no, this);
                XmlNode tg = FindNodeByName(Document.FirstChild, "TimeGaps");
                if (tg != null && ct!=null)
                {
                    XmlNode srv = FindNodeByNameAttrValue(tg, "server", "host", ct.host.ToString());
                    if (srv != null)
                    {
                        XmlNode cam = FindNodeByNameAttrValue(srv, ТипИсточникаEnum.Камера.Имя(), "src", ct.source.ToString());
                        if (cam != null)
                            srv.RemoveChild(cam);
                        // A server element left with no cameras is removed as well, so empty hosts
                        // do not accumulate.
                        if (srv.ChildNodes.Count == 0)
                            tg.RemoveChild(srv);
                    }
                }
            }
            // Runs for every view, including after the alarm-view cleanup above.
            base.RemoveCell(view_name, cell_no);
        }

        /// <summary>
        /// Nesting counter: each true assignment increments it and each false assignment decrements
        /// it. Setting true, true, false leaves it at 1, so writes are still ignored.
        /// </summary>
        private int игнорироватьSetCell;
        public bool ИгнорироватьSetCell
        {
            get { return игнорироватьSetCell != 0; }
            set { if (value) игнорироватьSetCell++; else игнорироватьSetCell--; }
        }

        #region Параметры просмотра камеры
        /// <summary>
        /// Creates any missing TimeGaps, server and camera elements, so repeated saves for the same
        /// host and source reuse one element. The element name always comes from the camera source
        /// type.
        /// </summary>
        public void сохранитьПараметрыПросмотра(CellType cell)
        {
            XmlNode tg = FindNodeByName(Document.FirstChild, "TimeGaps");
            if (tg == null)
            {
                tg = Document.CreateElement("TimeGaps");
                Document.FirstChild.AppendChild(tg);
            }
            XmlNode srv = FindNodeByNameAttrValue(tg, "server", "host", cell.host.ToString());
            if (srv == null)
            {
                srv = Document.CreateElement("server");
                FindOrMakeAttribute(srv, "host").Value = cell.host.ToString();
                tg.AppendChild(srv);
            }
            XmlNode cam = FindNodeByNameAttrValue(srv, ТипИсточникаEnum.Камера.Имя(), "src", cell.source.ToString());
            if (cam == null)
            {
                cam = Document.CreateElement(ТипИсточникаEnum.Камера.Имя());
                FindOrMakeAttribute(cam, "src").Value = cell.source.ToString();
                srv.AppendChild(cam);
            }
            var xmlHelper = new XmlSerializeHelper(cam, Document);
            ВидеоКлиент.UI.TreeOfViews.TreeOfViewsSerializer.SerializeCellProperties(cell, xmlHelper, null);
        }

        /// <summary>
        /// FullFrame is true only when frames are the selected picture mode. Resolution and delta
        /// settings are copied only for IPКамера, and brightness, contrast and gamma only when
        /// image settings exist; otherwise those fields keep their CellType defaults.
        /// </summary>
        public static CellType CreateCellProperties(Видеовход камера)
        {
            CellType rc = new CellType();
            rc.timegap = камера.Скорость_просмотра;
            rc.FullFrame = камера.ПолучатьКартинку == utils.ПолучатьКартинкуEnum.Кадрами;
            rc.ИспользоватьУправляемуюPTZКамеру = камера.ИспользоватьУправляемуюPTZКамеру;
            rc.ПолучатьКадрыПоЗапросу = камера.ПолучатьКадрыПоЗапросу;
            rc.soundNo = камера.ВыводимыйЗвук;

            var ipcam = камера as Imp.IPКамера;
            if (ipcam != null)
            {
                rc.ResolutionStrategy = (int)ipcam.ResolutionStrategy;
                rc.ManyDeltaMode = (int)ipcam.ManyDeltaForUI;
            }

            if (камера.НастройкиИзображения != null)
            {
                rc.Яркость = камера.НастройкиИзображения.ЯркостьДекодера;
                rc.Контраст = камера.НастройкиИзображения.КонтрастДекодера;
                rc.Гамма = камера.НастройкиИзображения.ГаммаДекодера;
            }

            return rc;
        }

        /// <summary>
        /// Returns at the first missing level and leaves the cell untouched. The element name comes
        /// from the marker's own type, not always from the camera type.
        /// </summary>
        internal void получитьПараметрыПросмотра(МаркерИсточника камера, CellType cell)
        {
            XmlNode tg = FindNodeByName(Document.FirstChild, "TimeGaps");
            if (tg == null)
                return;
            XmlNode srv = FindNodeByNameAttrValue(tg, "server", "host", камера.Host.ToString());
            if (srv == null)
                return;
            XmlNode cam = FindNodeByNameAttrValue(srv, камера.Тип.Имя(), "src", камера.Номер.ToString());
            if (cam == null)
                return;
            var xmlHelper = new XmlDeserializeHelper(cam);
            TreeOfViewsSerializer.DeserializeCellProperties(cell, xmlHelper, null);
        }

        /// <summary>
        /// Removes only the camera element, so the server element stays even if it becomes empty,
        /// unlike in RemoveCell.
        /// </summary>
        public void стеретьTimeGaps(МаркерИсточника камера)
        {
            XmlNode tg = FindNodeByName(Document.FirstChild, "TimeGaps");
            if (tg == null)
                return;
            XmlNode srv = FindNodeByNameAttrValue(tg, "server", "host", камера.Host.ToString());
            if (srv == null)
                return;
            XmlNode cam = FindNodeByNameAttrValue(srv, камера.Тип.Имя(), "src", камера.Номер.ToString());
            if (cam == null)
                return;
            srv.RemoveChild(cam);
        }
        /// <summary>
        /// Drops the whole server element together with every camera stored under it.
        /// </summary>
        public void стеретьTimeGaps(Host host)
        {
            XmlNode tg = FindNodeByName(Document.FirstChild, "TimeGaps");
            if (tg == null)
                return;
            XmlNode srv = FindNodeByNameAttrValue(tg, "server", "host", host.ToString());
            if (srv == null)
                return;
            tg.RemoveChild(srv);
        }
        #endregion
    }
}
