/*
 * Converts a tree of view folders and views to and from the "views" block of an XMLProject; each
 * tree node's Data is either a string folder title or a ВидType view. Serialize clears the block
 * and walks the tree recursively, writing Folder and view elements: each view gets its attributes,
 * panel layouts, cells, an optional sound element and per-host filters. Deserialize reads the same
 * shape back, adding nested folders as it meets them and the views of each folder after them.
 * Attribute errors go to LogHandler, which records an event, but a cell's no/host/source use
 * ErrorHandler, which also rethrows so that cell is dropped. The stub class writes nothing and
 * reads back an empty root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Domination.Net;
using Domination.VideoOutput;
using commonUtils;
using System.Xml;
using System.Windows.Forms;
using vi;
using GridType = Domination.VideoOutput.GridType;

namespace ВидеоКлиент.UI.TreeOfViews
{
    public class TreeOfViewsSerializer : ISerializer<TreeNode<object>>
    {
        /// <summary>
        /// Its Document creates every element, and its "views" node is both the write target and
        /// the read source.
        /// </summary>
        private readonly XMLProject project;
        private readonly ILogSystem logSystem;
        /// <summary>
        /// When true, real-time views are dropped while loading, so only archive views reach the
        /// tree.
        /// </summary>
        private readonly bool isAnonymous;

        public TreeOfViewsSerializer(XMLProject project, ILogSystem logSystem, bool isAnonymous)
        {
            this.project = project;
            this.logSystem = logSystem;
            this.isAnonymous = isAnonymous;
        }

        /// <summary>
        /// RemoveAll clears both the child nodes and the attributes of the block before rewriting,
        /// so nothing from an earlier save survives. The root node's own Data is not written; its
        /// children go under a folder titled "root".
        /// </summary>
        public void Serialize(TreeNode<object> tree)
        {
            var xmlNode = project.GetNode("views");
            xmlNode.RemoveAll();
            SerializeFolder(tree.Children, xmlNode, "root");
        }

        /// <summary>
        /// Writes the title, then one element per child, recursing into folders. A child whose Data
        /// is neither a ВидType nor a string leaves viewNode null and is skipped.
        /// </summary>
        private void SerializeFolder(IEnumerable<TreeNode<object>> tree, XmlNode xmlNode, string folderTitle)
        {
            XmlSerializeHelper.serializeValue(folderTitle, "Title", xmlNode, project.Document);
            foreach (var item in tree)
            {
                XmlNode viewNode = null;
                var view = item.Data as ВидType;
                if (view != null)
                {
                    viewNode = project.Document.CreateElement("view");
                    SerializeView(view, viewNode);
                }

                var folder = item.Data as string;
                if (folder != null)
                {
                    viewNode = project.Document.CreateElement("Folder");
                    SerializeFolder(item.Children, viewNode, folder);
                }

                if (viewNode != null)
                {
                    xmlNode.AppendChild(viewNode);
                }
            }
        }

        private void SerializeView(ВидType view, XmlNode viewNode)
        {
            var titleHelper = new XmlSerializeHelper(viewNode, project.Document);
            titleHelper.serialize("name", view.имя.FullName, string.Empty, LogHandler);
            // The real-time flag is stored as the string "real" or "arch"; on load, any value
            // other than "real" means archive.
            titleHelper.serialize("type", view.вРеальномВремени ? "real" : "arch", "real", LogHandler);
            titleHelper.serialize("autoplay", view.Autoplay, false, LogHandler);
            titleHelper.serialize("exportPath", view.ПутьЭкспорта, string.Empty, LogHandler);
            titleHelper.serialize("imageIndex", view.ImageIndex, -1, LogHandler);
            titleHelper.serialize("iconName", view.IconName, string.Empty, LogHandler);
            // The Keys value is stored as its integer form and cast back on load.
            titleHelper.serialize("HotKey", (int)view.горячаяКлавиша, 0, LogHandler);
            titleHelper.serialize("Load", view.MaxНагрузка, 80, LogHandler);
            titleHelper.serialize("HoldTime", view.ВремяУдержания, 2, LogHandler);
            titleHelper.serialize("symbol", view.Символ, string.Empty, LogHandler);

            // для каждой панели в одном блоке describeView
            for (var i = 0; i < view.Panels.Length; i++)
            {
                // Panel 0 uses the unsuffixed names grid/rows/cols; panel 2, for example, uses
                // grid2/rows2/cols2. The invariant culture keeps the digits in a form the reader's
                // loop can rebuild.
                var suffix = i == 0 ? string.Empty : i.ToString(CultureInfo.InvariantCulture);
                var panelType = view.Panels[i];
                titleHelper.serialize("grid" + suffix, panelType.Type, (GridType)(-1), LogHandler);
                // Only grid-type panels carry a size; on load a missing rows or cols value becomes
                // 1.
                if (panelType.Type == GridType.gtGrid)
                {
                    // записываем количество строк и колонок, только если тип == grid
                    titleHelper.serialize("rows" + suffix, panelType.Rows, 0, LogHandler);
                    titleHelper.serialize("cols" + suffix, panelType.Columns, 0, LogHandler);
                }
            }

            foreach (var cell in view.Cells)
            {
                var cellNode = project.Document.CreateElement("cell");
                SerializeCell(cell, cellNode);
                viewNode.AppendChild(cellNode);
            }

            // A sound element is written only for a non-empty host and a source index of 0 or
            // more; a source of -1 writes nothing.
            if (view.Sound != null && !view.Sound.Item1.IsEmpty && view.Sound.Item2 >= 0)
            {
                var soundElement = project.Document.CreateElement("sound");
                viewNode.AppendChild(soundElement);
                var soundNode = new XmlSerializeHelper(soundElement, project.Document);
                soundNode.serialize("host", view.Sound.Item1, Host.Empty, LogHandler);
                soundNode.serialize("source", view.Sound.Item2, 0, LogHandler);
            }

            // Filters is lazy: if its list was never created, no Filters element is written, and
            // reading never creates the list just to check it.
            if (view.Filters.IsValueCreated)
            {
                var node = project.Document.CreateElement("Filters");
                viewNode.AppendChild(node);
                // Groups filters by host. The first filter for a host creates its server element;
                // later ones reuse it, so each host appears once whatever the order of filters.
                var hosts = new Dictionary<Host, XmlNode>();
                foreach (var filter in view.Filters.Value)
                {
                    XmlNode serverNode;
                    var host = filter.Item1.Host;
                    if (!hosts.ContainsKey(host))
                    {
                        serverNode = project.Document.CreateElement("server");
                        XmlSerializeHelper.serializeValue(host.ToString(), "host", serverNode, project.Document);
                        hosts.Add(host, serverNode);
                        node.AppendChild(serverNode);
                    }
                    else
                    {
                        serverNode = hosts[host];
                    }

                    serverNode.AppendChild(SerializeFilter(filter));
                }
            }
        }

        /// <summary>
        /// Identity attributes come first, then the property set shared with
        /// SerializeCellProperties.
        /// </summary>
        private void SerializeCell(CellType cell, XmlElement cellNode)
        {
            var titleHelper = new XmlSerializeHelper(cellNode, project.Document);
            titleHelper.serialize("no", cell.cell_no, -1, LogHandler);
            titleHelper.serialize("host", cell.host, Host.Empty, LogHandler);
            titleHelper.serialize("source", cell.source, -1, LogHandler);
            SerializeCellProperties(cell, titleHelper, LogHandler);
        }

        /// <summary>
        /// Public and static so other code can write the same cell property set with its own log
        /// handler; DeserializeCellProperties reads it back under the same names.
        /// </summary>
        public static void SerializeCellProperties(CellType cell, XmlSerializeHelper s, Action<string, Exception> LogHandler)
        {
            s.serialize("timegap", cell.timegap, 0, LogHandler);
            s.serialize("FullFrame", cell.FullFrame, true, LogHandler);
            s.serialize("brightness", cell.Яркость, (sbyte)0, LogHandler);
            s.serialize("contrast", cell.Контраст, (sbyte)0, LogHandler);
            s.serialize("gamma", cell.Гамма, 1.0, LogHandler);
            s.serialize("SoundHost", cell.soundHost, Host.Empty, LogHandler);
            // SoundNo is tied to SoundHost: written only when a sound host is set, and read back
            // under the same condition.
            if (!cell.soundHost.IsEmpty)
                s.serialize("SoundNo", cell.soundNo, -1, LogHandler);
            s.serialize("FrameOnRequest", cell.ПолучатьКадрыПоЗапросу, false, LogHandler);
            s.serialize("UseAttachmentPTZCam", cell.ИспользоватьУправляемуюPTZКамеру, true, LogHandler);
            s.serialize("ResolutionStrategy", cell.ResolutionStrategy, 0, LogHandler);
            s.serialize("ManyDeltaMode", cell.ManyDeltaMode, 0, LogHandler);
        }

        /// <summary>
        /// The element name encodes the source type. The reader parses that name back as
        /// ТипИсточникаEnum, so a filter survives a save and load only if Имя() yields a name that
        /// parse accepts. A null log handler is passed here.
        /// </summary>
        private XmlNode SerializeFilter(Tuple<МаркерИсточника, int> filter)
        {
            var node = project.Document.CreateElement(filter.Item1.Тип.Имя());
            var ser = new XmlSerializeHelper(node, project.Document);
            ser.serialize("src", filter.Item1.Номер, 0, null);
            ser.serialize("filter", filter.Item2, 0, null);
            return node;
        }

        /// <summary>
        /// Returns a node whose Data is the stored Title of the block, with nested folders and
        /// views as children.
        /// </summary>
        public TreeNode<object> Deserialize()
        {
            var block = project.GetNode("views");
            return DeserializeFolder(block);
        }

        /// <summary>
        /// Logs the attribute name and full exception text as a system error event and lets
        /// processing continue with the helper's result.
        /// </summary>
        private void LogHandler(string attributeName, Exception ex)
        {
            var message =
                "Ошибка чтения/записи аттрибута \"" + attributeName + "\" в блоке дерева видов: " + ex;
            logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
        }

        /// <summary>
        /// Logs like LogHandler but then rethrows. It is used only for a cell's identity
        /// attributes, so a bad value aborts that cell, and DeserializeView catches this.
        /// </summary>
        private void ErrorHandler(string attributeName, Exception ex)
        {
            LogHandler(attributeName, ex);
            throw ex;
        }

        /// <summary>
        /// Folders are added as soon as they are met, while views are collected and added after the
        /// loop. So within any folder, subfolders come before views whatever their order in the
        /// XML.
        /// </summary>
        private TreeNode<object> DeserializeFolder(XmlNode xmlNode)
        {
            var uiNode = new TreeNode<object>(XmlDeserializeHelper.deserializeValue(string.Empty, "Title", xmlNode));
            var views = new List<ВидType>();
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                if (node.Name == "view")
                {
                    var view = DeserializeView(node);
                    if (view != null)
                    {
                        // In anonymous mode only archive views are kept; otherwise every view is
                        // kept.
                        if (!isAnonymous || !view.вРеальномВремени)
                            // add nested first and other views after
                            views.Add(view);
                    }
                }

                if (node.Name == "Folder")
                {
                    uiNode.AddDirect(DeserializeFolder(node));
                }
            }

            foreach (var view in views)
            {
                uiNode.AddChild(view);
            }

            return uiNode;
        }

        private ВидType DeserializeView(XmlNode viewNode)
        {
            var titleHelper = new XmlDeserializeHelper(viewNode);
            // The stored name goes through ViewName and is cast back to string before building the
            // view.
            var view = new ВидType((string)new ViewName(titleHelper.deserialize("name", string.Empty, LogHandler)))
            {
                вРеальномВремени = titleHelper.deserialize("type", "real", LogHandler) == "real",
                Autoplay = titleHelper.deserialize("autoplay", false, LogHandler),
                ПутьЭкспорта = titleHelper.deserialize("exportPath", string.Empty, LogHandler),
                ImageIndex = titleHelper.deserialize("imageIndex", -1, LogHandler),
                IconName = titleHelper.deserialize("iconName", string.Empty, LogHandler),
                горячаяКлавиша = (Keys)titleHelper.deserialize("HotKey", 0, LogHandler),
                MaxНагрузка = titleHelper.deserialize("Load", 80, LogHandler),
                ВремяУдержания = titleHelper.deserialize("HoldTime", 2, LogHandler),
                Символ = titleHelper.deserialize("symbol", string.Empty, LogHandler),
            };

            // для каждой панели в одном блоке describeView должна быть своя строка типа панели
            var panels = new List<PanelConfiguration>();
            // Reads grid, grid1, grid2 and so on, stopping at the first missing or empty value,
            // with at most 100 panels per view.
            for (var i = 0; i < 100; ++i)
            {
                var suffix = i == 0 ? string.Empty : i.ToString(CultureInfo.InvariantCulture);
                var panelTypeStr = titleHelper.deserialize("grid" + suffix, string.Empty, LogHandler);
                if (string.IsNullOrEmpty(panelTypeStr))
                {
                    break;
                }
                else
                {
                    var type = default(PanelConfiguration);
                    // Enum.TryParse accepts enum names and numeric strings. The switch is a
                    // fallback for known names; if neither matches, Type keeps the zero value that
                    // TryParse leaves in its out parameter on failure.
                    if (!Enum.TryParse(panelTypeStr, out type.Type))
                    {
                        switch (panelTypeStr)
                        {
                            case "gtGrid": type.Type = GridType.gtGrid; break;
                            case "gt15": type.Type = GridType.gt15; break;
                            case "gt17": type.Type = GridType.gt17; break;
                            case "gt34": type.Type = GridType.gt34; break;
                            case "gt28": type.Type = GridType.gt28; break;
                            case "gt1C": type.Type = GridType.gt1C; break;
                            default: break;
                        }
                    }

                    // считываем количество строк и колонок, только если тип == grid
                    if (type.Type == GridType.gtGrid)
                    {
                        type.Rows = titleHelper.deserialize("rows" + suffix, 1, LogHandler);
                        type.Columns = titleHelper.deserialize("cols" + suffix, 1, LogHandler);
                    }

                    panels.Add(type);
                }
            }

            view.Panels = panels.ToArray();

            // Children are dispatched by element name; any other name is ignored.
            foreach (XmlNode childNode in viewNode.ChildNodes)
            {
                if (childNode.Name == "cell")
                {
                    // Any exception while reading a cell drops only that cell, and the view still
                    // loads.
                    try
                    {
                        var cell = DeserializeCell(childNode);
                        view.Cells.Add(cell);
                    }
                    catch (Exception) { }
                }
                else if (childNode.Name == "sound")
                {
                    var soundNode = new XmlDeserializeHelper(childNode);
                    // On load the sound pair is taken as stored, without the host and index check
                    // applied when saving.
                    view.Sound = Tuple.Create(
                        soundNode.deserialize("host", Host.Empty, LogHandler),
                        soundNode.deserialize("source", 0, LogHandler));
                }
                else if (childNode.Name == "Filters")
                    view.Filters = DeserializeFilters(childNode);
            }

            return view;
        }

        /// <summary>
        /// The Lazy creates its list only when the first valid filter is added. A Filters element
        /// with no usable entries therefore leaves IsValueCreated false, and the next save omits
        /// Filters.
        /// </summary>
        private Lazy<List<Tuple<МаркерИсточника, int>>> DeserializeFilters(XmlNode filtersNode)
        {
            var result = new Lazy<List<Tuple<МаркерИсточника, int>>>();
            foreach (XmlNode hostNode in filtersNode.ChildNodes)
            {
                // A server whose host is missing or fails to parse becomes Host.Empty, and all of
                // its filters are skipped.
                var host = Host.TryParse(XmlDeserializeHelper.deserializeValue(string.Empty, "host", hostNode)) ?? Host.Empty;
                if (!host.IsEmpty)
                    foreach (XmlNode node in hostNode.ChildNodes)
                    {
                        var helper = new XmlDeserializeHelper(node);
                        var src = helper.deserialize("src", 0, LogHandler);
                        var filter = helper.deserialize("filter", -1, LogHandler);
                        ТипИсточникаEnum type;
                        // filter defaults to -1, so an entry without a filter attribute is
                        // skipped, as is one whose element name does not parse as a source type.
                        if (filter >= 0 && Enum.TryParse(node.Name, out type))
                            result.Value.Add(Tuple.Create(
                                    РасширенныйМаркерИсточника.CreateFrom(type, host, src),
                                    filter));
                    }
            }

            return result;
        }

        /// <summary>
        /// The identity attributes use ErrorHandler so a broken cell throws to the caller rather
        /// than loading with defaults; the other properties only log.
        /// </summary>
        private CellType DeserializeCell(XmlNode childNode)
        {
            var res = new CellType();
            var titleHelper = new XmlDeserializeHelper(childNode);
            res.cell_no = titleHelper.deserialize("no", -1, ErrorHandler);
            res.host = titleHelper.deserialize("host", Host.Empty, ErrorHandler);
            res.source = titleHelper.deserialize("source", 0, ErrorHandler);
            DeserializeCellProperties(res, titleHelper, LogHandler);
            return res;
        }

        /// <summary>
        /// Static counterpart of SerializeCellProperties; the caller supplies the log handler.
        /// </summary>
        public static void DeserializeCellProperties(CellType cell, XmlDeserializeHelper s, Action<string, Exception> LogHandler)
        {
            cell.timegap = s.deserialize("timegap", 0, LogHandler);
            cell.FullFrame = s.deserialize("FullFrame", true, LogHandler);
            cell.Яркость = s.deserialize("brightness", (sbyte)0, LogHandler);
            cell.Контраст = s.deserialize("contrast", (sbyte)0, LogHandler);
            cell.Гамма = s.deserialize("gamma", 1.0, LogHandler);
            cell.soundHost = s.deserialize("SoundHost", Host.Empty, LogHandler);
            if (!cell.soundHost.IsEmpty)
                cell.soundNo = s.deserialize("SoundNo", -1, LogHandler);
            cell.ПолучатьКадрыПоЗапросу = s.deserialize("FrameOnRequest", false, LogHandler);
            cell.ИспользоватьУправляемуюPTZКамеру = s.deserialize("UseAttachmentPTZCam", true, LogHandler);
            cell.ResolutionStrategy = s.deserialize("ResolutionStrategy", 0, LogHandler);
            cell.ManyDeltaMode = s.deserialize("ManyDeltaMode", 0, LogHandler);
        }
    }

    /// <summary>
    /// No-op serializer: saving does nothing, and loading yields a folder titled "root" with no
    /// children.
    /// </summary>
    public class TreeOfViewsSerializerStub : ISerializer<commonUtils.TreeNode<object>>
    {
        public void Serialize(TreeNode<object> obj) {}
        public TreeNode<object> Deserialize()
        {
            return new TreeNode<object>("root");
        }
    }
}
