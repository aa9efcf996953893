/*
 * Two cooperating parts are defined here: one shows, in the title area of video panel cells,
 * status icons for every pin bound to the presenter the cell displays, and the other adds context
 * menu commands that fire server macro events linked to a signal source. Pins arrive through the
 * object factory's creation event and get their presenter and icon paths from project-backed maps.
 * From then on their state, title, icon and presenter events keep two concurrent maps current and
 * refresh the matching cells. Links between event ids and source markers are kept as one text
 * setting per server, which GetFor parses and SetFor writes back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ВидеоКлиент.Imp;
using Domination.VideoOutput;
using vi.VideoPanel.Titles;
using vi;
using System.Windows.Forms;
using ВидеоКлиент.UI;
using Domination.Net;
using packetParser;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Shares one ImageList across all panels and keeps per-presenter lists of bound pin markers
	/// plus the latest icon and title of each bound pin; Init must be called after construction
	/// before created pins are wired.
	/// </summary>
	internal class PinsPresenterLogic
	{
		private readonly ObjectsFactory objectsFactory;
		private readonly IVideoPanelsManager videoPanelsManager;
		private readonly ImageList imageList;
		private readonly ILogSystem logSystem;
		private readonly PresentersMap presentersMap;
		private readonly IconsBindings iconsBindings;
		/// <summary>
		/// Key is a presenter marker; the value holds the lock that guards its list and the markers
		/// of pins bound to it, and an entry is dropped once its list empties.
		/// </summary>
		private readonly ConcurrentDictionary<МаркерИсточника, Tuple<NamedReaderWriterLock, List<МаркерИсточника>>> bindingsMap;
		/// <summary>
		/// Key is a pin marker; the value is the icon, title and marker that cells receive for that
		/// pin.
		/// </summary>
		private readonly ConcurrentDictionary<МаркерИсточника, Tuple<IconKey, string, object>> statesMap;

		public PinsPresenterLogic(ObjectsFactory objectsFactory,
									IVideoPanelsManager videoPanelsManager,
									ImageList imageList,
									IXmlStorage project,
									ILogSystem logSystem)
		{
			this.objectsFactory = objectsFactory;
			this.videoPanelsManager = videoPanelsManager;
			this.imageList = imageList;
			this.logSystem = logSystem;
			presentersMap = new PresentersMap(project);
			iconsBindings = new IconsBindings(project);

			// Panels that already exist get the shared icon list here, and the PanelAdded handler
			// covers panels that are added later.
			foreach (var videoPanel in videoPanelsManager.VideoPanels)
			{
				videoPanel.IconList = imageList;
			}

			videoPanelsManager.PanelAdded += VideoPanelsManagerOnPanelAdded;
			videoPanelsManager.PanelRemoved += VideoPanelsManagerOnPanelRemoved;

			bindingsMap = new ConcurrentDictionary<МаркерИсточника, Tuple<NamedReaderWriterLock, List<МаркерИсточника>>>();
			statesMap = new ConcurrentDictionary<МаркерИсточника, Tuple<IconKey, string, object>>();
		}

		public void Init()
		{

			objectsFactory.ObjectCreated += ObjectsFactoryOnObjectCreated;

			presentersMap.Init();
			iconsBindings.Init();
		}

		public void Dispose()
		{
			objectsFactory.ObjectCreated -= ObjectsFactoryOnObjectCreated;
			videoPanelsManager.PanelAdded -= VideoPanelsManagerOnPanelAdded;
			videoPanelsManager.PanelRemoved -= VideoPanelsManagerOnPanelRemoved;

			presentersMap.Dispose();
			iconsBindings.Dispose();
		}

		private void VideoPanelsManagerOnPanelRemoved(IVideoPanel videoPanel)
		{
			videoPanel.IconList = null;
		}

		private void VideoPanelsManagerOnPanelAdded(IVideoPanel videoPanel)
		{
			videoPanel.IconList = imageList;
		}

		/// <summary>
		/// Objects that are not bindable pins are ignored; a pin's presenter and its three icon
		/// paths are restored from the stored maps by its own marker, and missing icons are loaded
		/// before the pin is attached.
		/// </summary>
		private void ObjectsFactoryOnObjectCreated(IОбъектВДереве объектВДереве)
		{
			var bindType = объектВДереве as IBindableToPresenterPin;
			if (bindType == null)
				return;

			bindType.Presenter = presentersMap[bindType.Маркер];

			bindType.ConnectedImagePath = iconsBindings[bindType.Маркер].Item1;
			bindType.DisconnectedImagePath = iconsBindings[bindType.Маркер].Item2;
			bindType.UnknowedImagePath = iconsBindings[bindType.Маркер].Item3;
			CheckListContainsIcons(bindType.ConnectedImagePath, bindType.DisconnectedImagePath, bindType.UnknowedImagePath);

			bindType.PresenterChanged += PinOnPresenterChanged;
			bindType.Disposed += PinOnDisposed;
			Attach(bindType, bindType.Presenter);
		}

		/// <summary>
		/// The pin's entry is written before the presenter check, so a later refresh of its
		/// presenter will show the new icon and title.
		/// </summary>
		private void PinStateChanged(IBindableToPresenterPin pin)
		{
			var index = GetIconIndex(pin);
			var presenter = pin.Presenter;
			statesMap[pin.Маркер] = Tuple.Create(index, pin.Title, pin.Маркер as object);

			if (MarkerHelper.IsNullOrEmpty(presenter))
				return;

			Tuple<NamedReaderWriterLock, List<МаркерИсточника>> bindedPins;
			if (!bindingsMap.TryGetValue(presenter, out bindedPins))
				return;

			RefreshCells(bindedPins, presenter);
		}

		/// <summary>
		/// Every cell whose Tag carries this presenter's marker is given the whole list again
		/// rather than a single changed entry.
		/// </summary>
		private void RefreshCells(Tuple<NamedReaderWriterLock, List<МаркерИсточника>> bindedPins, МаркерИсточника presenter)
		{
			var states = GetStates(bindedPins);
			foreach (var cell in videoPanelsManager.Cells.Where(cell => (cell.Tag as IОбъектСМаркером)?.Маркер == presenter))
			{
				cell.TitlesIcons.SetList(states);
			}
		}

		/// <summary>
		/// Reads under the presenter's read lock; the result follows the binding list order, and
		/// pins that have no state entry are left out.
		/// </summary>
		private List<Tuple<IconKey, string, object>> GetStates(Tuple<NamedReaderWriterLock, List<МаркерИсточника>> bindedPins)
		{
			var result = new List<Tuple<IconKey, string, object>>();
			using (ReadLock.Lock(bindedPins.Item1))
			{
				foreach (var source in bindedPins.Item2)
				{
					Tuple<IconKey, string, object> val;
					if (statesMap.TryGetValue(source, out val))
					{
						result.Add(val);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A presenter with no bound pins gets an empty list, not null.
		/// </summary>
		public List<Tuple<IconKey, string, object>> GetIcons(МаркерИсточника presenter)
		{
			Tuple<NamedReaderWriterLock, List<МаркерИсточника>> bindedPins;
			if (!bindingsMap.TryGetValue(presenter, out bindedPins))
				return new List<Tuple<IconKey, string, object>>();

			return GetStates(bindedPins);
		}

		private void PinOnDisposed(IDisposable disposable)
		{
			var pin = disposable as IBindableToPresenterPin;
			if (pin == null)
				return;

			pin.PresenterChanged -= PinOnPresenterChanged;
			pin.Disposed -= PinOnDisposed;
			Detach(pin, pin.Presenter);
		}

		/// <summary>
		/// The new presenter is stored first, so a pin created later with the same marker is bound
		/// to it again.
		/// </summary>
		private void PinOnPresenterChanged(IBindableToPresenterPin pin, МаркерИсточника prevPresenter, МаркерИсточника presenter)
		{
			presentersMap[pin.Маркер] = presenter;

			Detach(pin, prevPresenter);
			Attach(pin, presenter);
		}

		/// <summary>
		/// IconsChanged is removed in every case, while the state and title handlers exist only
		/// when the presenter was not empty, which is why the rest is skipped for an empty
		/// presenter.
		/// </summary>
		private void Detach(IBindableToPresenterPin pin, МаркерИсточника presenter)
		{
			pin.IconsChanged -= IconsChanged;

			if (MarkerHelper.IsNullOrEmpty(presenter))
				return;

			pin.StateChanged -= PinStateChanged;
			pin.TitleChanged -= PinStateChanged;

			Tuple<IconKey, string, object> tu;
			statesMap.TryRemove(pin.Маркер, out tu);

			Tuple<NamedReaderWriterLock, List<МаркерИсточника>> bindedPins;
			if (!bindingsMap.TryGetValue(presenter, out bindedPins))
				return;

			using (WriteLock.Lock(bindedPins.Item1))
			{
				bindedPins.Item2.Remove(pin.Маркер);
				// Removing the last pin drops the presenter's entry while still holding its lock,
				// which is what the retry loop in Attach checks against.
				if (!bindedPins.Item2.Any())
				{
					Tuple<NamedReaderWriterLock, List<МаркерИсточника>> removed;
					bindingsMap.TryRemove(presenter, out removed);
				}
			}

			// Cells are refreshed with the shortened list, so the detached pin's icon disappears
			// from them.
			RefreshCells(bindedPins, presenter);
		}

		private void Attach(IBindableToPresenterPin pin, МаркерИсточника presenter)
		{
			// Icon changes are tracked even without a presenter so that the icon paths keep being
			// persisted.
			pin.IconsChanged += IconsChanged;

			if (MarkerHelper.IsNullOrEmpty(presenter))
				return;

			pin.StateChanged += PinStateChanged;
			pin.TitleChanged += PinStateChanged;

			Tuple<NamedReaderWriterLock, List<МаркерИсточника>> bindedPins;
			while (true)
			{
				bindedPins = bindingsMap.GetOrAdd(presenter, p => Tuple.Create(new NamedReaderWriterLock("PinsPresenterLogic." + p + ".SyncRoot"), new List<МаркерИсточника>()));
				using (WriteLock.Lock(bindedPins.Item1))
				{
					// Detach may have removed this list from the map; add only to the list still mapped.
					Tuple<NamedReaderWriterLock, List<МаркерИсточника>> current;
					if (bindingsMap.TryGetValue(presenter, out current) && ReferenceEquals(current, bindedPins))
					{
						bindedPins.Item2.Add(pin.Маркер);
						break;
					}
				}
			}
			// The state entry is written after the marker joins the list, so the refresh below
			// already includes this pin.
			statesMap[pin.Маркер] = Tuple.Create(GetIconIndex(pin), pin.Title, pin.Маркер as object);
			RefreshCells(bindedPins, presenter);
		}

		/// <summary>
		/// Missing state maps to the unknown icon, true to the connected icon and false to the
		/// disconnected icon.
		/// </summary>
		private static IconKey GetIconIndex(IBindableToPresenterPin pin)
		{
			if (!pin.State.HasValue)
				return pin.UnknowedImagePath;

			return pin.State.Value ? pin.ConnectedImagePath : pin.DisconnectedImagePath;
		}

		private void IconsChanged(IBindableToPresenterPin pin, IconKey oldValue, IconKey newValue)
		{
			// All three paths are stored even though only one changed, and only the new icon needs
			// loading.
			iconsBindings[pin.Маркер] = Tuple.Create(pin.ConnectedImagePath, pin.DisconnectedImagePath, pin.UnknowedImagePath);

			CheckListContainsIcons(newValue);

			this.PinStateChanged(pin);
		}



		/// <summary>
		/// Empty paths are skipped and icons already in the list are not loaded again; a file that
		/// fails to load is logged and reported as a warning, so the key stays absent and the load
		/// is tried again on the next check.
		/// </summary>
		private void CheckListContainsIcons(params IconKey[] icons)
		{
			foreach (var icon in icons)
			{
				if (string.IsNullOrEmpty(icon.Path))
					continue;

				if (!imageList.Images.ContainsKey(icon.Key))
				{
					try
					{
						var item = new System.Drawing.Icon(icon.Key);
						imageList.Images.Add(icon.Key, item);
					}
					catch (Exception e)
					{
						logSystem.logException(e, "Загрузка иконки " + icon.Key);
						logSystem.log_добавитьСобытие(new Событие("Ошибкка загрузки иконки " + icon.Key + " : " + e.Message, vi.ТипСобытияEnum.Warning, null, null));
					}
				}
			}
		}
	}


	/// <summary>
	/// Supplies context menu commands for signal sources, one for each allowed macro event linked
	/// to that source on its connected server.
	/// </summary>
	public class PresentersForServersEventsManager : IContextMenuExtender
	{
		private readonly ДиспетчерСерверов диспетчерСерверов;
		private readonly ILogSystem logSystem;
		internal const string PresentersSettingName = "userdata.presenters";
		private IDisposable subscribtion;
		/// <summary>
		/// Each stored entry reads id, index and type, with an optional device number, separated by
		/// single spaces.
		/// </summary>
		private static string Pattern = @"id=(?<id>\d+) index=(?<index>\d+) type=(?<type>\w+)( device=(?<device>\d+))?";
		public PresentersForServersEventsManager(ДиспетчерСерверов диспетчерСерверов, ILogSystem logSystem)
		{
			this.диспетчерСерверов = диспетчерСерверов;
			this.logSystem = logSystem;
		}

		public void Attach(AdditionalContextMenuCommandManager additionalContextMenuCommandManager)
		{
			subscribtion = additionalContextMenuCommandManager.SubscribeForContextMenuRequest(this);
		}

		public void Dispose()
		{
			subscribtion?.Dispose();
		}

		public IEnumerable<КоммандаКонтекстногоМеню> GetCommands(IОбъектВДереве obj)
		{
			var result = new List<КоммандаКонтекстногоМеню>();
			var presenter = obj as IИсточникСигнала;
			if (presenter == null)
				return result;

			var source = presenter.Маркер;
			Host host = source.Host;

			// Only servers that are currently connected are searched, and a source whose host has
			// none gets no commands.
			Сервер server = диспетчерСерверов.Подключённые.FirstOrDefault(s => s.Host.Equals(host)) as Сервер;
			if (server == null)
				return result;

			var presenters = GetFor(server).ToList();
			int counter = 1;
			foreach (var @event in server.СписокСобытий)
			{
				int id;
				// Only macro events that the current access level of the server allows are
				// offered (the event keeps its level in the server's units).
				if (@event.et != EEventType.EventTypeOfMacros || Access.server2app(@event.access, server.Версия) > server.Уровень_доступа)
					continue;
				// id is declared inside the loop, so each command's lambda fires its own event.
				id = @event.event_arg;
				foreach (var tuple in presenters.Where(tuple => tuple.Item1 == id))
				{
					if (!tuple.Item2.Equals(source))
						continue;
					string name;
					
					try
					{

						name = server.СписокМакросов.First(h => h.macros_id == @event.macros_id).caption;
					}
					catch (Exception)
					{
						name = "Макрос №" + @event.macros_id;
					}
					// Order values count up from 501 in the order they are added, so with two
					// matches they are 501 and 502, and the separator inserted at 500 sits above
					// them.
					result.Add(new КоммандаКонтекстногоМеню(name, (s, args) => { server.вызватьСобытие(id); }, 500  + counter++));
				}
			}
			if (result.Any())
				result.Insert(0, new КоммандаКонтекстногоМеню("-", null, 500));
			return result;
		}

		/// <summary>
		/// Entries are split on semicolons with empty pieces dropped, and entries that do not match
		/// or do not parse are skipped; the sequence is lazy, so the setting is read only when it
		/// is enumerated.
		/// </summary>
		public static IEnumerable<Tuple<int, МаркерИсточника>> GetFor(Сервер server)
		{
			var slitBy = server.получитьНастройку(PresentersSettingName, string.Empty); // a server without the setting (SetFor erases it) has no links
			var presenters = slitBy.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var presenterString in presenters)
			{
				var match = new Regex(Pattern).Match(
							presenterString);
				if (!match.Success)
					continue;
				int index, id;
				ТипИсточникаEnum type;
				if (!int.TryParse(match.Groups["id"].Value, out id) || !int.TryParse(match.Groups["index"].Value, out index) || !Enum.TryParse(match.Groups["type"].Value, out type))
					continue;
				МаркерИсточника маркер;
				int device;
				// A device group yields an extended marker, and without one a plain marker is
				// built, both using the server's host.
				if (match.Groups["device"].Success && int.TryParse(match.Groups["device"].Value, out device))
				{
					маркер = new РасширенныйМаркерИсточника((Host)server.Host, index, type, device);
				}
				else
				{
					маркер = new МаркерИсточника((Host)server.Host, index, type);
				}
				yield return Tuple.Create(id, маркер);
			}
		}

		/// <summary>
		/// The sequence is enumerated twice (Any, then Aggregate), so it must yield the same items
		/// each time.
		/// </summary>
		public static void SetFor(Сервер server, IEnumerable<Tuple<int, МаркерИсточника>> presenterAndEventPair)
		{
			if (!presenterAndEventPair.Any())
			{
				server.стеретьНастройку(PresentersSettingName);
				return;
			}

			var result = presenterAndEventPair.Aggregate(new StringBuilder(), (sb, tuple) =>
			{
				var маркер = tuple.Item2;
				// The type is written with Имя() and GetFor reads it back with Enum.TryParse, so
				// the two must agree for the entry to survive.
				sb.Append("id=").Append(tuple.Item1).Append(" index=").Append(маркер.Номер).Append(" type=").Append(маркер.Тип.Имя());
				var расширенный = маркер as РасширенныйМаркерИсточника;
				if (расширенный != null)
				{
					sb.Append(" device=").Append(расширенный.Адрес);
				}
				return sb.Append(';');
			});
			// Only the trailing separator is removed, so two pairs give "…;…" with no ';' at the
			// end.
			if (result.Length > 0)
			{
				result.Remove(result.Length - 1, 1);
			}
			server.изменитьНастройку(PresentersSettingName, result.ToString());
		}

	}
}
