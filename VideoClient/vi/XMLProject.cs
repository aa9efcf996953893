/*
 * Keeps the project as an XML document under a root Проект element: servers in Серверы, views with
 * their panels and cells in Виды, and per-user ProjectSettings under НастройкиПользователя.
 * Per-user layout values go under UserSettings, and each user element is picked by its имя
 * attribute. Load replaces Doc and fires AfterLoad. Save fires BeforeSave, writes the current
 * user's settings into Doc and only then writes the file. When imp is set, view and cell calls go
 * to it instead of Doc, while servers and settings stay in the XML; section lookups through
 * GetNode add missing sections, so even reads can add empty elements to Doc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Domination.Net;
using Domination.VideoOutput;
using vi.Settings;

namespace vi
{
    /// <summary>
    /// The project kept in an XML file: servers, views with their cells, and the user's layout
    /// settings. Other parts keep their own sections through GetNode. What it does not store itself
    /// goes to the inner project (imp), as in TProject.
    /// </summary>
    public class XMLProject : TProject, IXmlStorage
    {
        /// <summary>
        /// Values a new cell gets when the file says nothing.
        /// </summary>
        public class Defaults
        {
            /// <summary>
            /// GetCellAttributes uses this when a cell element has no readable timegap attribute; a
            /// fresh Defaults leaves it at 0.
            /// </summary>
            public int Timegap;
        }

        /// <summary>
        /// Renaming RootName makes Load discard files written under the old name, and renaming the
        /// other names leaves old sections unread.
        /// </summary>
        private const string RootName = "Проект";
        private const string ServersName = "Серверы";
        private const string ServerName = "Сервер";
        private const string ViewsName = "Виды";
        private const string ViewName = "Вид";
        private const string PanelName = "Панель";
        private const string CellName = "Ячейка";
        private const string SettingsName = "НастройкиПользователя";

        private readonly string fileName;
        private readonly Version version;
        private readonly Defaults defaults;
        /// <summary>
        /// Selects which Пользователь element the settings methods use; it stays empty until Load
        /// sets it, and a null user is stored as empty.
        /// </summary>
        private string user = string.Empty;
        /// <summary>
        /// Save writes the file only while this is true, but settings are still written into Doc.
        /// </summary>
        private bool savable = true;

        public XMLProject(string fileName, Version version)
            : this(fileName, version, new Defaults(), null)
        {
        }

        public XMLProject(string fileName, Version version, Defaults defaults, TProject imp = null)
            : base(imp)
        {
            this.fileName = fileName;
            this.version = version;
            // A null defaults becomes a fresh Defaults, so cell reads always have a timegap
            // fallback.
            this.defaults = defaults ?? new Defaults();
            // A root-only document is ready at once, so GetNode and the server and view methods
            // work before Load.
            Doc = newDocument();
        }

        public event Action<IXmlStorage> AfterLoad;
        public event Action<IXmlStorage> BeforeSave;
        public event Action<IXmlStorage, Host> OnRemoveServer;
        public event Action<IXmlStorage, Host, Host> OnReplaceServer;

        public XmlDocument Doc { get; private set; }

        public XmlDocument Document { get { return Doc; } }

        public Defaults DefaultValues { get { return defaults; } }

        private XmlDocument newDocument()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement(RootName);
            // A null version is written as an empty attribute; Load does not read this attribute
            // back.
            root.SetAttribute("version", version == null ? string.Empty : version.ToString());
            doc.AppendChild(root);
            return doc;
        }

        /// <summary>
        /// The section of the root with that name, made when missing.
        /// </summary>
        public XmlNode GetNode(string caption)
        {
            // Only direct children of the root are searched. A missing section is appended at the
            // end of the root, so calling this just to read still changes Doc.
            var root = Doc.DocumentElement;
            var node = FindNodeByName(root, caption);
            if (node == null)
                node = root.AppendChild(Doc.CreateElement(caption));
            return node;
        }

        /// <summary>
        /// Returns the first direct child with that name, without a deep search; a null parent
        /// gives null, so callers can chain this on a section that may be missing.
        /// </summary>
        public static XmlNode FindNodeByName(XmlNode parent, string name)
        {
            if (parent == null)
                return null;
            foreach (XmlNode child in parent.ChildNodes)
                if (child.Name == name)
                    return child;
            return null;
        }

        /// <summary>
        /// The node's attribute of that name, added (empty) when it has none.
        /// </summary>
        public static XmlAttribute FindOrMakeAttribute(XmlNode node, string name)
        {
            // Appends an attribute with an empty value when the node has none; the node needs an
            // owner document and an attribute collection.
            var attribute = node.Attributes[name];
            if (attribute == null)
                attribute = node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));
            return attribute;
        }

        /// <summary>
        /// Returns the first direct child whose element name and exact attribute value both match;
        /// children without that attribute are passed over.
        /// </summary>
        public static XmlNode FindNodeByNameAttrValue(XmlNode parent, string name, string attribute, string value)
        {
            if (parent == null)
                return null;
            foreach (XmlNode child in parent.ChildNodes)
                if (child.Name == name && child.Attributes != null && child.Attributes[attribute] != null
                    && child.Attributes[attribute].Value == value)
                    return child;
            return null;
        }

        public override bool Savable
        {
            get { return savable; }
            set { savable = value; }
        }

        /// <summary>
        /// Reads the file (a new project when there is none or it cannot be read) and the user's
        /// settings.
        /// </summary>
        public override void Load(string user)
        {
            // The user is stored before reading, so the settings lookup below finds this user's
            // element.
            this.user = user ?? string.Empty;
            // Doc is reset first, so a missing file, an XmlException or a root other than Проект
            // all leave a new empty project; other exceptions from reading the file are not
            // caught.
            Doc = newDocument();
            if (File.Exists(fileName))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(fileName);
                    if (doc.DocumentElement != null && doc.DocumentElement.Name == RootName)
                        Doc = doc;
                }
                catch (XmlException)
                {
                }
            }
            // Settings that are absent or fail to deserialize fall back to a new ProjectSettings;
            // AfterLoad then runs so subscribers can read their sections from the loaded Doc.
            Settings = readSettings() ?? new ProjectSettings();
            AfterLoad?.Invoke(this);
        }

        public override void Save()
        {
            // BeforeSave comes first, so subscribers can write their sections into Doc before it
            // goes to disk.
            BeforeSave?.Invoke(this);
            // Settings go into Doc even when the file is not written.
            writeSettings();
            if (!Savable || string.IsNullOrEmpty(fileName))
                return;
            Doc.Save(fileName);
        }

        private const string UserSettingsName = "UserSettings";

        /// <summary>
        /// The user's settings (presets, layout) from the user's element of the UserSettings
        /// section: each simple property kept as an attribute; what is not kept stays at its default.
        /// </summary>
        public override ПользовательскиеУстановкиType GetПользовательскиеУстановки()
        {
            var установки = new ПользовательскиеУстановкиType();
            // A missing UserSettings section gives a null parent, which FindNodeByNameAttrValue
            // turns into null. A user with no saved element therefore gets a default object, and
            // Doc is not changed.
            var node = FindNodeByNameAttrValue(FindNodeByName(Doc.DocumentElement, UserSettingsName), "Пользователь", "имя", user) as XmlElement;
            if (node == null)
                return установки;
            foreach (var property in userSettingsProperties())
            {
                // An attribute absent from the element leaves the property at its default; the
                // setter removes the attribute for null values, so those come back as defaults.
                if (!node.HasAttribute(property.Name))
                    continue;
                try
                {
                    // The invariant-string converters match the ConvertToInvariantString calls in
                    // the setter, so numbers and colours read back the same under any culture.
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
                    property.SetValue(установки, converter.ConvertFromInvariantString(node.GetAttribute(property.Name)), null);
                }
                catch (Exception)
                {
                    // An unreadable value keeps its default.
                }
            }
            // The joystick settings are the JoystickSettings child element, read with
            // XmlSerializer; unlike the attributes, errors from this read propagate.
            var joystick = node["JoystickSettings"];
            if (joystick != null)
                установки.JoystickSettings = (JoystickSettings)new XmlSerializer(typeof(JoystickSettings)).Deserialize(new XmlNodeReader(joystick));
            return установки;
        }

        public override void SetПользовательскиеУстановки(ПользовательскиеУстановкиType установки)
        {
            // Unlike the getter, this adds the UserSettings section and the user's element when
            // they are missing.
            var section = GetNode(UserSettingsName);
            var node = FindNodeByNameAttrValue(section, "Пользователь", "имя", user) as XmlElement;
            if (node == null)
            {
                node = Doc.CreateElement("Пользователь");
                node.SetAttribute("имя", user);
                section.AppendChild(node);
            }
            foreach (var property in userSettingsProperties())
            {
                // Each property the getter reads is written as an invariant string, and a null
                // value removes the attribute instead of storing empty text.
                var value = property.GetValue(установки, null);
                if (value == null)
                    node.RemoveAttribute(property.Name);
                else
                    node.SetAttribute(property.Name, System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value));
            }
            // the joystick's settings are kept as an element of their own
            if (node["JoystickSettings"] != null)
                node.RemoveChild(node["JoystickSettings"]);
            // The old element was removed above, so at most one JoystickSettings child remains.
            // The object is serialized into a separate document with an empty namespace list and
            // then imported, because a node must belong to Doc before it can be appended there.
            if (установки.JoystickSettings != null)
            {
                var joystick = new XmlDocument();
                using (var writer = joystick.CreateNavigator().AppendChild())
                    new XmlSerializer(typeof(JoystickSettings)).Serialize(writer, установки.JoystickSettings, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                node.AppendChild(Doc.ImportNode(joystick.DocumentElement, true));
            }
        }

        /// <summary>The settings' properties that read and write as text (simple values, colours, sizes).</summary>
        private static IEnumerable<System.Reflection.PropertyInfo> userSettingsProperties()
        {
            // Only read-write, non-indexed properties of these types are kept as attributes;
            // properties of other types are skipped by both the getter and the setter.
            return typeof(ПользовательскиеУстановкиType).GetProperties()
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Where(p => p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)
                            || p.PropertyType == typeof(System.Drawing.Color) || p.PropertyType == typeof(System.Drawing.Size)
                            || p.PropertyType == typeof(System.Drawing.Point) || p.PropertyType == typeof(System.Drawing.Rectangle));
        }

        private XmlNode settingsNode(bool create)
        {
            // With create false nothing is added, so reading settings never changes Doc; with
            // create true, the НастройкиПользователя section and the user's element are made as
            // needed.
            var section = create ? GetNode(SettingsName) : FindNodeByName(Doc.DocumentElement, SettingsName);
            var node = FindNodeByNameAttrValue(section, "Пользователь", "имя", user);
            if (node == null && create)
            {
                var element = Doc.CreateElement("Пользователь");
                element.SetAttribute("имя", user);
                node = section.AppendChild(element);
            }
            return node;
        }

        private ProjectSettings readSettings()
        {
            var node = settingsNode(false);
            // The serialized settings are the element's first child, and an element with no
            // children means no saved settings.
            if (node == null || node.FirstChild == null)
                return null;
            try
            {
                using (var reader = new XmlNodeReader(node.FirstChild))
                    return (ProjectSettings)new XmlSerializer(typeof(ProjectSettings)).Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports unreadable content as InvalidOperationException, and Load
                // then uses a new ProjectSettings.
                return null;
            }
        }

        private void writeSettings()
        {
            var node = settingsNode(true);
            // RemoveAll also drops attributes, so the имя attribute must be set again or the
            // element would no longer be found for this user.
            node.RemoveAll();
            ((XmlElement)node).SetAttribute("имя", user);
            var nav = node.CreateNavigator();
            using (var writer = nav.AppendChild())
            {
                writer.WriteWhitespace("");
                // The serialized Settings is written into the emptied user element, where
                // readSettings reads it back.
                new XmlSerializer(typeof(ProjectSettings)).Serialize(writer, Settings);
            }
        }

        #region Servers

        private IEnumerable<XmlElement> servers()
        {
            // Only Сервер elements directly under Серверы count. The sequence is lazy over
            // ChildNodes, so callers that move nodes take a list first.
            return GetNode(ServersName).ChildNodes.OfType<XmlElement>().Where(e => e.Name == ServerName);
        }

        private XmlElement serverNode(Host host)
        {
            // Servers are matched by the host's text, the same text SetServer writes to the host
            // attribute.
            string text = host.ToString();
            return servers().FirstOrDefault(e => e.GetAttribute("host") == text);
        }

        private static ServerAttributes readServer(XmlElement e)
        {
            // A missing or unparsable host gives Host.Empty. checked is true unless the attribute
            // is exactly false, and autosync is true only when it is exactly true, so a bare
            // Сервер element reads as checked and not synced.
            var attr = new ServerAttributes(Host.TryParse(e.GetAttribute("host")) ?? Host.Empty,
                e.GetAttribute("checked") != "false", new PathString(e.GetAttribute("export")),
                e.GetAttribute("autosync") == "true");
            ulong value;
            // The limits and overflow keep the values ServerAttributes starts with when the
            // attribute is missing or not a number.
            if (ulong.TryParse(e.GetAttribute("limit"), out value)) attr.Limit = value;
            if (ulong.TryParse(e.GetAttribute("memoryRealtime"), out value)) attr.MemoryLimitRealtime = value;
            if (ulong.TryParse(e.GetAttribute("memoryPlayer"), out value)) attr.MemoryLimitPlayer = value;
            int behavior;
            if (int.TryParse(e.GetAttribute("overflow"), out behavior)) attr.OverflowBehavior = behavior;
            return attr;
        }

        public override int GetServerList(ref List<Host> result)
        {
            // Elements whose host does not parse are dropped, so the count can be smaller than the
            // number of Сервер elements; the list passed in is replaced, not filled.
            result = servers().Select(e => Host.TryParse(e.GetAttribute("host"))).Where(h => h != null).ToList();
            return result.Count;
        }

        /// <summary>
        /// The servers as their address texts.
        /// </summary>
        public virtual int GetServerList(ref ArrayList result)
        {
            // Unlike the List overload, this returns the raw attribute texts, unparsable ones
            // included.
            result = new ArrayList(servers().Select(e => e.GetAttribute("host")).ToList());
            return result.Count;
        }

        public override ServerAttributes GetServerAttributes(Host host)
        {
            var node = serverNode(host);
            return node == null ? null : readServer(node);
        }

        public override void SetServer(ServerAttributes attr)
        {
            // An existing element for the same host text is updated in place and keeps its
            // position; a new host is appended at the end.
            var node = serverNode(attr.Host);
            if (node == null)
            {
                node = Doc.CreateElement(ServerName);
                GetNode(ServersName).AppendChild(node);
            }
            node.SetAttribute("host", attr.Host.ToString());
            node.SetAttribute("checked", attr.Checked ? "true" : "false");
            node.SetAttribute("export", attr.Export == null ? string.Empty : attr.Export.ToString());
            node.SetAttribute("autosync", attr.AutoSync ? "true" : "false");
            // Numbers are written with the invariant culture, and every attribute is rewritten, so
            // the element holds the full set after this call.
            node.SetAttribute("limit", attr.Limit.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("overflow", attr.OverflowBehavior.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("memoryRealtime", attr.MemoryLimitRealtime.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("memoryPlayer", attr.MemoryLimitPlayer.ToString(CultureInfo.InvariantCulture));
        }

        public override void MoveServer(Host host, int new_index)
        {
            var node = serverNode(host);
            if (node == null)
                return;
            var parent = node.ParentNode;
            // The node is taken out before the list is built, so new_index counts among the other
            // servers. With A, B, C, moving A to 1 inserts it before C, giving B, A, C; an index
            // out of range puts it last.
            parent.RemoveChild(node);
            var others = servers().ToList();
            if (new_index < 0 || new_index >= others.Count)
                parent.AppendChild(node);
            else
                parent.InsertBefore(node, others[new_index]);
        }

        public override void SortServers(Func<string, string> getNameFunc = null)
        {
            var parent = GetNode(ServersName);
            // OrderBy is stable, so servers with equal names keep their order; the sorted list is
            // materialized first because moving nodes changes the ChildNodes that servers() reads.
            var sorted = servers().OrderBy(e => getNameFunc == null ? e.GetAttribute("host") : getNameFunc(e.GetAttribute("host")),
                StringComparer.CurrentCulture).ToList();
            foreach (var e in sorted)
            {
                // Appending each element in sorted order rebuilds their order, and other children
                // of Серверы end up ahead of the servers.
                parent.RemoveChild(e);
                parent.AppendChild(e);
            }
        }

        public override void RemoveServer(Host host)
        {
            var node = serverNode(host);
            if (node != null)
                node.ParentNode.RemoveChild(node);
            // The event fires even when no element matched, and cells that use this host are left
            // as they are.
            OnRemoveServer?.Invoke(this, host);
        }

        public override void ReplaceServer(Host oldHost, Host newHost)
        {
            var node = serverNode(oldHost);
            if (node != null)
                node.SetAttribute("host", newHost.ToString());
            string oldText = oldHost.ToString(), newText = newHost.ToString();
            // Every Ячейка in the document is searched across all views, so cells keep pointing at
            // the server after its address changes.
            foreach (var cell in Doc.GetElementsByTagName(CellName).OfType<XmlElement>())
                if (cell.GetAttribute("host") == oldText)
                    cell.SetAttribute("host", newText);
            OnReplaceServer?.Invoke(this, oldHost, newHost);
        }

        #endregion

        #region Views and cells

        private IEnumerable<XmlElement> views()
        {
            // Only Вид children of Виды count; like servers(), this adds the Виды section if it is
            // missing.
            return GetNode(ViewsName).ChildNodes.OfType<XmlElement>().Where(e => e.Name == ViewName);
        }

        private XmlElement viewNode(string name)
        {
            return views().FirstOrDefault(e => e.GetAttribute("имя") == name);
        }

        private static int intAttribute(XmlElement e, string name, int defaultValue)
        {
            int value;
            // Parsing uses the invariant culture, and a missing or malformed attribute returns
            // defaultValue; for example, a Панель with no строк reads as 1 row.
            return int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static ВидType readView(XmlElement e)
        {
            // Panels come from the Панель children in document order, and type, rows and columns
            // default to 0, 1 and 1.
            var panels = e.ChildNodes.OfType<XmlElement>().Where(p => p.Name == PanelName)
                .Select(p => new PanelConfiguration
                {
                    Type = (GridType)intAttribute(p, "тип", 0),
                    Rows = intAttribute(p, "строк", 1),
                    Columns = intAttribute(p, "колонок", 1),
                }).ToArray();
            // A view with no Панель gets a single OneToOne panel. реальноеВремя is true unless it
            // is exactly false, and a missing иконка gives -1.
            var view = new ВидType(e.GetAttribute("имя"), e.GetAttribute("реальноеВремя") != "false",
                panels.Length > 0 ? panels : new[] { PanelConfiguration.OneToOne });
            view.Символ = e.GetAttribute("символ");
            view.ImageIndex = intAttribute(e, "иконка", -1);
            return view;
        }

        // With an inner project (the views tree of the client) the views and their cells are the
        // inner project's; without one they are kept in Виды.

        public override ReadOnlyCollection<ВидType> GetViewList(bool вошлиАнонимно)
        {
            // With imp set, the XML Виды section is not consulted.
            if (imp != null)
                return base.GetViewList(вошлиАнонимно);
            return views().Select(readView).ToList().AsReadOnly();
        }

        public override ВидType GetViewAttributes(string name)
        {
            if (imp != null)
                return base.GetViewAttributes(name);
            var node = viewNode(name);
            return node == null ? null : readView(node);
        }

        public override void SetView(ВидType вид)
        {
            if (imp != null)
            {
                base.SetView(вид);
                return;
            }
            string name = (string)вид.имя;
            // The element is looked up by name, so setting a view under a new name adds a second
            // element instead of renaming; ReplaceView handles renames.
            var node = viewNode(name);
            if (node == null)
            {
                node = Doc.CreateElement(ViewName);
                GetNode(ViewsName).AppendChild(node);
            }
            // Old panels are removed while cell elements and other children stay, so rewriting a
            // view keeps its cells; the list is taken first because removal changes ChildNodes.
            foreach (var panel in node.ChildNodes.OfType<XmlElement>().Where(p => p.Name == PanelName).ToList())
                node.RemoveChild(panel);
            node.SetAttribute("имя", name);
            node.SetAttribute("реальноеВремя", вид.вРеальномВремени ? "true" : "false");
            node.SetAttribute("символ", вид.Символ ?? string.Empty);
            node.SetAttribute("иконка", вид.ImageIndex.ToString(CultureInfo.InvariantCulture));
            foreach (var panel in вид.Panels ?? new PanelConfiguration[0])
            {
                var p = Doc.CreateElement(PanelName);
                p.SetAttribute("тип", ((int)panel.Type).ToString(CultureInfo.InvariantCulture));
                p.SetAttribute("строк", panel.Rows.ToString(CultureInfo.InvariantCulture));
                p.SetAttribute("колонок", panel.Columns.ToString(CultureInfo.InvariantCulture));
                // Panels are inserted at the front, which keeps them ahead of the cell elements.
                node.InsertBefore(p, node.FirstChild);
            }
        }

        public override void RemoveView(string name, int индексКнопкиПереключенияВидов)
        {
            if (imp != null)
            {
                base.RemoveView(name, индексКнопкиПереключенияВидов);
                return;
            }
            var node = viewNode(name);
            // Removing the element removes its cells with it.
            if (node != null)
                node.ParentNode.RemoveChild(node);
        }

        public override void ReplaceView(ВидType старыйВид, ВидType новыйВид)
        {
            if (imp != null)
            {
                base.ReplaceView(старыйВид, новыйВид);
                return;
            }
            // The old node is found before SetView, since SetView may add a new element under the
            // new name; when the names match, both lookups return the same node and nothing is
            // moved.
            var node = viewNode((string)старыйВид.имя);
            SetView(новыйВид);
            var newNode = viewNode((string)новыйВид.имя);
            if (node != null && !ReferenceEquals(node, newNode))
            {
                // Cells are moved, not copied, into the new view, and then the old element is
                // dropped. Renaming A to B with two cells leaves one element B holding both.
                foreach (var cell in node.ChildNodes.OfType<XmlElement>().Where(c => c.Name == CellName).ToList())
                    newNode.AppendChild(cell);
                node.ParentNode.RemoveChild(node);
            }
        }

        public override void CloneView(ВидType старыйВид, ВидType новыйВид)
        {
            if (imp != null)
            {
                base.CloneView(старыйВид, новыйВид);
                return;
            }
            var node = viewNode((string)старыйВид.имя);
            SetView(новыйВид);
            var newNode = viewNode((string)новыйВид.имя);
            // Works like ReplaceView, but deep copies of the cells are appended and the old view
            // is kept.
            if (node != null && !ReferenceEquals(node, newNode))
                foreach (var cell in node.ChildNodes.OfType<XmlElement>().Where(c => c.Name == CellName))
                    newNode.AppendChild(cell.CloneNode(true));
        }

        private XmlElement cellNode(XmlElement view, int cell_no)
        {
            // Cells are matched by номер, and a cell with a missing or malformed номер reads as
            // -1.
            return view.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(c => c.Name == CellName && intAttribute(c, "номер", -1) == cell_no);
        }

        public override bool GetCellAttributes(string view_name, int cell_no, out CellType Cell)
        {
            Cell = null;
            if (imp != null)
            {
                // With imp set, the cell is looked up in the inner project's view; a missing view
                // or cell returns false with Cell null.
                Cell = imp.GetViewAttributes(view_name)?.Cells.FirstOrDefault(c => c.cell_no == cell_no);
                return Cell != null;
            }
            var view = viewNode(view_name);
            var node = view == null ? null : cellNode(view, cell_no);
            if (node == null)
                return false;
            // Missing attributes fall back as follows: host to Host.Empty, source to 0, timegap to
            // DefaultValues.Timegap, поЗапросу to false and звук to CellType.soundNoDefaultValue.
            Cell = new CellType(cell_no, Host.TryParse(node.GetAttribute("host")) ?? Host.Empty,
                intAttribute(node, "источник", 0), intAttribute(node, "timegap", defaults.Timegap),
                node.GetAttribute("поЗапросу") == "true");
            Cell.soundNo = intAttribute(node, "звук", CellType.soundNoDefaultValue);
            return true;
        }

        public override void SetCell(string view_name, CellType Cell)
        {
            if (imp != null)
            {
                var вид = imp.GetViewAttributes(view_name);
                if (вид == null)
                    return;
                // Any cell with the same number is removed before adding, so the view holds one
                // cell per number; a view the inner project does not know is ignored.
                вид.Cells.RemoveAll(c => c.cell_no == Cell.cell_no);
                вид.Cells.Add(Cell);
                return;
            }
            var view = viewNode(view_name);
            // Cells are written only into an existing view, so nothing is added for an unknown
            // view name.
            if (view == null)
                return;
            var node = cellNode(view, Cell.cell_no);
            if (node == null)
            {
                node = Doc.CreateElement(CellName);
                view.AppendChild(node);
            }
            node.SetAttribute("номер", Cell.cell_no.ToString(CultureInfo.InvariantCulture));
            // A null host is stored as empty text.
            node.SetAttribute("host", Cell.host == null ? string.Empty : Cell.host.ToString());
            node.SetAttribute("источник", Cell.source.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("timegap", Cell.timegap.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("поЗапросу", Cell.ПолучатьКадрыПоЗапросу ? "true" : "false");
            node.SetAttribute("звук", Cell.soundNo.ToString(CultureInfo.InvariantCulture));
        }

        public override void RemoveCell(string view_name, int cell_no)
        {
            if (imp != null)
            {
                // A missing view is ignored here and in the XML branch below.
                imp.GetViewAttributes(view_name)?.Cells.RemoveAll(c => c.cell_no == cell_no);
                return;
            }
            var view = viewNode(view_name);
            var node = view == null ? null : cellNode(view, cell_no);
            if (node != null)
                view.RemoveChild(node);
        }

        #endregion
    }
}
