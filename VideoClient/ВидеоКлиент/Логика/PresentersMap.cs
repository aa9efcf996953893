/*
 * Maps source markers to presenter markers and stores the map in the project's "PresentersMap"
 * node. Init loads the map and subscribes to project load, save and server-removal and
 * server-replacement events, and Dispose unsubscribes from the same events. After a load the map
 * is rebuilt from XML, and before a save it is written back. When servers are removed or replaced,
 * entries keyed on that host are dropped or re-keyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domination.Net;
using commonUtils;
using vi;

namespace ВидеоКлиент.Логика
{
	public class PresentersMap
	{
		private readonly IXmlStorage project;
		private Dictionary<МаркерИсточника, МаркерИсточника> map = new Dictionary<МаркерИсточника, МаркерИсточника>();

		public PresentersMap(IXmlStorage project)
		{
			this.project = project;
		}

		private void ProjectOnOnReplaceServer(IXmlStorage xmlStorage, Host oldHost, Host newHost)
		{
			// Materialising the matches with ToList lets them be removed from the dictionary and
			// then re-added with the key cloned onto the new host; the presenter values are kept
			// as they are.
			List<KeyValuePair<МаркерИсточника, МаркерИсточника>> removeList = map.Where(pair => pair.Key.Host == oldHost).ToList();
			map.RemoveItems(removeList);

			foreach (var pair in removeList)
			{
				map.Add(pair.Key.Clone(newHost), pair.Value);
			}
		}

		private void ProjectOnOnRemoveServer(IXmlStorage xmlStorage, Host host)
		{
			List<KeyValuePair<МаркерИсточника, МаркерИсточника>> removeList = map.Where(pair => pair.Key.Host == host).ToList();
			map.RemoveItems(removeList);
		}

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

		public МаркерИсточника this[МаркерИсточника marker]
		{
			get
			{
				МаркерИсточника presentersMarker;
				// Unknown markers yield МаркерИсточника.Empty instead of throwing.
				if (!map.TryGetValue(marker, out presentersMarker))
					return МаркерИсточника.Empty;

				return presentersMarker;
			}
			// Assigning adds a binding or overwrites the existing one for that marker.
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

		private static Dictionary<МаркерИсточника, МаркерИсточника> Deserialize(IXmlStorage xmlStorage)
		{
			var helper = new XmlDeserializeHelper(xmlStorage.GetNode("PresentersMap"));
			var result = helper.DeserializeCollectionFromChilds("Binding", (_helper) =>
			{
				var objStr = _helper.deserialize("Object", string.Empty);
				var presenterStr = _helper.deserialize("Presenter", string.Empty);

				// A Binding with a missing, unparsable or empty marker yields null and is filtered
				// out below, so one bad entry does not stop the load.
				if (string.IsNullOrEmpty(objStr) ||
					string.IsNullOrEmpty(presenterStr))
					return null;

				МаркерИсточника marker, presenter;

				if (!МаркерИсточника.TryParse(objStr, out marker) ||
					!МаркерИсточника.TryParse(presenterStr, out presenter))
					return null;

				if (marker.IsNullOrEmpty() ||
					presenter.IsNullOrEmpty())
					return null;

				return Tuple.Create(marker, presenter);
			})
			.Where(item => item != null)
			.ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);

			return result;
		}

		private static void Serialize(IXmlStorage xmlStorage, Dictionary<МаркерИсточника, МаркерИсточника> map)
		{
			var presentersMapNode = xmlStorage.GetNode("PresentersMap");

			// The node is cleared first so that bindings removed from the map do not survive in
			// the saved project.
			presentersMapNode.RemoveAll();
			var helper = new XmlSerializeHelper(presentersMapNode, xmlStorage.Document);

			helper.SerializeCollectionAsChilds("Binding",
								map,
								(_helper, pair) =>
								{
									_helper.serialize("Object", pair.Key);
									_helper.serialize("Presenter", pair.Value);
								});
		}
	}
}
