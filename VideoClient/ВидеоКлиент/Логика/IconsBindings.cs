/*
 * Keeps three icon keys for each source marker (connected, disconnected and unknown state) and
 * persists them under the project's PinsIcons XML node. Init loads the map and hooks the storage
 * events: the map is rebuilt after every load, written back before every save, and re-keyed or
 * pruned when a server host is replaced or removed. Callers read and write bindings through the
 * indexer, which falls back to the three built-in pin keys for markers with no binding. Dispose
 * removes the event hooks that Init added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using commonUtils;
using Domination.Net;
using ВидеоКлиент.Imp;
using vi;
using vi.VideoPanel.Titles;

namespace ВидеоКлиент.Логика
{
    public class IconsBindings
    {
        private readonly IXmlStorage project;

        /// <summary>
        /// The key is the source marker. The tuple holds the connected, disconnected and unknown
        /// icon keys in that order, which is the element order Serialize and Deserialize use.
        /// </summary>
        private Dictionary<МаркерИсточника, Tuple<IconKey, IconKey, IconKey>> map =
            new Dictionary<МаркерИсточника, Tuple<IconKey, IconKey, IconKey>>();

        public IconsBindings(IXmlStorage xmlStorage)
        {
            project = xmlStorage;
        }

        /// <summary>
        /// Markers are dictionary keys, so a binding whose host changes can't be updated in place.
        /// Matching entries are collected first (ToList keeps the query off the dictionary being
        /// modified), then removed, then re-added under a clone of the marker that carries newHost,
        /// keeping their icons.
        /// </summary>
        private void ProjectOnOnReplaceServer(IXmlStorage xmlStorage, Host oldHost, Host newHost)
        {
            var forRemove = map.Where(pair => pair.Key.Host == oldHost).ToList();
            map.RemoveItems(forRemove);
            foreach (var keyValuePair in forRemove)
                map.Add(keyValuePair.Key.Clone(newHost), keyValuePair.Value);
        }

        /// <summary>
        /// Drops every binding whose marker belongs to the removed host, so none of them is written
        /// on the next save.
        /// </summary>
        private void ProjectOnOnRemoveServer(IXmlStorage xmlStorage, Host host)
        {
            var forRemove = map.Where(pair => pair.Key.Host == host).ToList();
            map.RemoveItems(forRemove);
        }

        /// <summary>
        /// This must run before the storage raises its events. Until then map is empty and
        /// BeforeSave writes nothing.
        /// </summary>
        public void Init()
        {
            map = Deserialize(project);
            project.AfterLoad += ProjectOnOnLoad;
            project.BeforeSave += ProjectOnOnSave;
            project.OnRemoveServer += ProjectOnOnRemoveServer;
            project.OnReplaceServer += ProjectOnOnReplaceServer;
        }

        public void Dispose()
        {
            project.AfterLoad -= ProjectOnOnLoad;
            project.BeforeSave -= ProjectOnOnSave;
            project.OnRemoveServer -= ProjectOnOnRemoveServer;
            project.OnReplaceServer -= ProjectOnOnReplaceServer;
        }

        public Tuple<IconKey, IconKey, IconKey> this[МаркерИсточника marker]
        {
            get
            {
                Tuple<IconKey, IconKey, IconKey> keys;
                // An unbound marker gets a fresh tuple of the three default pin keys. That tuple
                // isn't stored, so reading never adds entries.
                return map.TryGetValue(marker, out keys)
                    ? keys
                    : Tuple.Create(new IconKey(PinsImageList.ConnectedKeyString),
                        new IconKey(PinsImageList.DisconnectedKeyString), new IconKey(PinsImageList.UnknowedKeyString));
            }
            // Adds a binding or overwrites one. The change reaches the XML only at the next
            // BeforeSave.
            set { map[marker] = value; }
        }

        private void ProjectOnOnSave(IXmlStorage xmlStorage)
        {
            Serialize(project, map);
        }

        private void ProjectOnOnLoad(IXmlStorage xmlStorage)
        {
            map = Deserialize(project);
        }

        /// <summary>
        /// Each Binding child becomes a marker/icons pair. A child yields null and is filtered out
        /// if it has no Object text, has all three icon names empty, or has a marker that fails to
        /// parse or is empty. ToDictionary throws if two surviving children carry the same marker.
        /// </summary>
        private static Dictionary<МаркерИсточника, Tuple<IconKey, IconKey, IconKey>> Deserialize(
            IXmlStorage xmlStorage)
        {
            var node = xmlStorage.GetNode("PinsIcons");
            return new XmlDeserializeHelper(node)
                .DeserializeCollectionFromChilds("Binding", helper =>
                {
                    var markerStr = helper.deserialize<string>("Object", string.Empty);
                    var iconConnected = helper.deserialize<string>("Connected", string.Empty);
                    var iconDisconnected = helper.deserialize<string>("Disconnected", string.Empty);
                    var iconUnknowed = helper.deserialize<string>("Unknowed", string.Empty);
                    if (string.IsNullOrEmpty(markerStr))
                        return null;
                    if (string.IsNullOrEmpty(iconConnected) && string.IsNullOrEmpty(iconDisconnected) &&
                        string.IsNullOrEmpty(iconUnknowed))
                        return null;
                    МаркерИсточника marker;
                    if (!МаркерИсточника.TryParse(markerStr, out marker) || marker.IsNullOrEmpty())
                        return null;
                    // Each IconKey gets the stored name, which may be empty, together with the
                    // matching built-in key string.
                    return Tuple.Create(marker,
                        Tuple.Create(new IconKey(iconConnected, PinsImageList.ConnectedKeyString),
                            new IconKey(iconDisconnected, PinsImageList.DisconnectedKeyString),
                            new IconKey(iconUnknowed, PinsImageList.UnknowedKeyString)));
                }).Where(item => item != null).ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }

        private static void Serialize(IXmlStorage xmlStorage,
            Dictionary<МаркерИсточника, Tuple<IconKey, IconKey, IconKey>> map)
        {
            XmlNode xmlNode = xmlStorage.GetNode("PinsIcons");
            // Clearing first makes the node hold exactly the current map, so removed bindings
            // don't linger in the XML.
            xmlNode.RemoveAll();
            new XmlSerializeHelper(xmlNode, xmlStorage.Document).SerializeCollectionAsChilds("Binding", map, (helper, pair) =>
            {
                helper.serialize("Object", pair.Key);
                var keys = pair.Value;
                // Empty paths are left out. On load they come back as empty strings through the
                // deserialize defaults.
                if (!string.IsNullOrEmpty(keys.Item1.Path))
                    helper.serialize("Connected", keys.Item1.Path);
                if (!string.IsNullOrEmpty(keys.Item2.Path))
                    helper.serialize("Disconnected", keys.Item2.Path);
                if (!string.IsNullOrEmpty(keys.Item3.Path))
                    helper.serialize("Unknowed", keys.Item3.Path);
            });
        }
    }
}
