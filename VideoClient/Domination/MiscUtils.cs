/*
 * MiscUtils serves COM clients on top of the main form. It finds connected servers by host address
 * and cameras by index, then changes record or view speed, alarm, log and IO subscriptions, and
 * substream strategy, each call returning an ErrorCodes value. subscribeImage records subscribed
 * (host, index, realTime) keys and counts cameras per host string, so each server gets this object
 * as its image listener once. The two frame handlers forward only frames whose key is recorded,
 * and form alarms become CamAlarm events. Init must supply the decoders manager before Decoding
 * has any effect, and ObjectInspector forwards panel visibility to the control.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Codecs;
using Clients;
using Buffers;
using Decoders;

namespace Domination
{
	/// <summary>
	/// The public events declared below reach COM clients through the event interfaces listed here.
	/// </summary>
	[ComSourceInterfaces(typeof(ICameraEvents),
		typeof(IMiscUtilsEvents),
		typeof(IImageDispatcher2Events),
		typeof(IImageDispatcher3Events))]
	public class MiscUtils : IMiscUtils2, IMiscUtils, IImageDispatcher, IImageDispatcher3, IImageDispatcher2, IImageDispatcher4, IImageDispatcher5, IImageDispatcher6, ВидеоКлиент.Imp.OnImageListener
	{
		private ВидеоКлиент.главнаяФорма главнаяФорма;

		/// <summary>
		/// Called with null to read the current (name, time, date) flags, and with a tuple to apply
		/// new ones; the Titles property uses it both ways.
		/// </summary>
		private Func<Tuple<bool, bool, bool>, Tuple<bool, bool, bool>> titles;
		private DecodersManager decodersManager;
		/// <summary>
		/// Invoked on every Stretch call, so the stretcher is fetched anew each time rather than
		/// cached.
		/// </summary>
		private Func<Cells.IStretcher> getStretcher;

		public MiscUtils(
			ВидеоКлиент.главнаяФорма главнаяФорма,
			Func<Cells.IStretcher> getStretcher,
			Func<Tuple<bool, bool, bool>, Tuple<bool, bool, bool>> titles)
		{
			this.главнаяФорма = главнаяФорма;
			this.titles = titles;
			this.getStretcher = getStretcher;

			// Subscribing in the constructor means alarms and decoded frames reach this object as
			// soon as it exists, before Init runs.
			главнаяФорма.ТревогаДляActiveX += главнаяФорма_ТревогаДляActiveX;
			главнаяФорма.OnImage += главнаяФорма_OnImage;
		}

		/// <summary>
		/// Until this runs, decodersManager is null, so Decoding reads false and its setter does
		/// nothing.
		/// </summary>
		internal void Init(DecodersManager decodersManager)
		{
			this.decodersManager = decodersManager;
		}

		/// <summary>
		/// Looks only among connected servers first. If none matches, a server still known in the
		/// Пропал state gives ServerDisconnect, and an unknown address gives InvalidHost. A null
		/// entry from Видеоустройства gives InvalidSourceNo. камера is set to null before any
		/// check, so it is null whenever the result is not Success.
		/// </summary>
		public static ErrorCodes найтиКамеру(
			ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов,
			HOST camHost,
			int camIndex,
			out ВидеоКлиент.Imp.Видеовход камера)
		{
			камера = null;

			var addr = Domination.Net.NetAddress.Create(camHost.ip, (int)camHost.port);

			var сервер = диспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				if (диспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Пропал) == null)
				{
					return ErrorCodes.InvalidHost;
				}

				return ErrorCodes.ServerDisconnect;
			}

			камера = сервер.Видеоустройства[camIndex];
			if (камера == null)
			{
				return ErrorCodes.InvalidSourceNo;
			}

			return ErrorCodes.Success;
		}

		public ErrorCodes setRecordSpeed(
			HOST host,
			int source,
			uint speed)
		{
			// The unchecked cast turns values above int.MaxValue into negative numbers, and those
			// go to the validity check as they are.
			var скорость = (int)speed;

			var addr = Domination.Net.NetAddress.Create(host.ip, (int)host.port);

			var сервер = главнаяФорма.ДиспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				return ErrorCodes.InvalidHost;
			}

			var видеовход = сервер.Видеоустройства[source];
			if (видеовход == null)
			{
				return ErrorCodes.InvalidSourceNo;
			}

			// Whether a speed is allowed depends on the camera's IsPRO25 flag. Rejected values
			// return InvalidValue before any mode is touched.
			if (!ВидеоКлиент.Логика.ЛогикаSDKСоединения.значениеСкоростиВерно(видеовход.IsPRO25, скорость))
			{
				return ErrorCodes.InvalidValue;
			}

			var периодКадрСек = ВидеоКлиент.utils.СкоростьЗаписиConverter.ПеревестиСкоростьВ_КадрСекВПериод(скорость);

			// Only the modes whose time zone is current get the new period; modes in other zones
			// keep their previous setting.
			foreach (var режим in видеовход.РежимыРаботы.Where(_режим => _режим.Временная_зона.Текущая))
			{
				режим.Режим_записи.Всегда = периодКадрСек;
			}
			return ErrorCodes.Success;
		}

		public ErrorCodes alarmsSubscribe(
			HOST host,
			int source,
			bool receiveEvents)
		{
			var addr = Domination.Net.NetAddress.Create(host.ip, (int)host.port);

			var сервер = главнаяФорма.ДиспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				return ErrorCodes.InvalidHost;
			}

			var видеовход = сервер.Видеоустройства[source];
			if (видеовход == null)
			{
				return ErrorCodes.InvalidSourceNo;
			}

			// The alarm handler below reads this flag. While it is false, that camera's alarms are
			// never raised as CamAlarm.
			видеовход.ПодписаныНаТревогиИзвне = receiveEvents;
			return ErrorCodes.Success;
		}

		public event UserEventsRecievedHandler UserEventsRecieved;

		/// <summary>
		/// Returns Success as soon as both list requests are sent; the user events arrive later
		/// through UserEventsRecieved. The event's delegate value at this moment is handed to the
		/// helper, so handlers added afterwards do not receive this result.
		/// </summary>
		public ErrorCodes getUserEvents(
			HOST host)
		{
			// Only this method checks the dispatcher for null; the other lookups dereference it
			// directly.
			if (главнаяФорма.ДиспетчерСерверов == null)
			{
				return ErrorCodes.InvalidCommand;
			}

			var addr = Domination.Net.NetAddress.Create(host.ip, (int)host.port);
			var сервер = главнаяФорма.ДиспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				return ErrorCodes.InvalidHost;
			}

			// Servers whose version lacks macro support return InvalidServerVersion, and no
			// request is sent.
			if (!сервер.Версия.ПоддерживаемМакросы)
			{
				return ErrorCodes.InvalidServerVersion;
			}

			var получательМакросовИСобытий = new ПолучательМакросовИСобытий(сервер, UserEventsRecieved);
			получательМакросовИСобытий.получить();
			return ErrorCodes.Success;
		}

		public ErrorCodes raiseEvent(
			HOST host,
			int eventID)
		{
			var addr = Domination.Net.NetAddress.Create(host.ip, (int)host.port);
			var сервер = главнаяФорма.ДиспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				return ErrorCodes.InvalidHost;
			}

			// eventID goes to the server unchecked; the only failure reported here is an unknown
			// host.
			сервер.вызватьСобытие(eventID);
			return ErrorCodes.Success;
		}

		public ErrorCodes subscribeServerLogEvents(
			HOST host,
			bool receiveEvents)
		{
			var addr = Domination.Net.NetAddress.Create(host.ip, (int)host.port);

			var сервер = главнаяФорма.ДиспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				return ErrorCodes.InvalidHost;
			}

			subscribeServerLogEventsInternal(сервер, receiveEvents);
			return ErrorCodes.Success;
		}

		/// <summary>
		/// Shared by both internal subscribe methods so each can re-post itself to the form's
		/// thread with the same arguments.
		/// </summary>
		private delegate void subscribeServerInternalInvoke(ВидеоКлиент.Imp.Сервер сервер, bool receive);
		private void subscribeServerLogEventsInternal(ВидеоКлиент.Imp.Сервер сервер, bool receive)
		{
			// BeginInvoke is asynchronous, so when called off the UI thread the public method
			// returns Success before the filter has changed.
			if (главнаяФорма.InvokeRequired)
			{
				главнаяФорма.BeginInvoke(new subscribeServerInternalInvoke(subscribeServerLogEventsInternal), new object[] { сервер, receive });
				return;
			}

			// In real-time view, receive sets the alarm level to Warning (otherwise All) and
			// refreshes the journal. In player view only the journal filter is switched.
			if (главнаяФорма.Вид.вРеальномВремени)
			{
				((ВидеоКлиент.Imp.ЖурналБезОповещения)сервер.Журнал).УровеньТревоги = receive ? vi.ТипСобытияEnum.Warning : vi.ТипСобытияEnum.All;
				((ВидеоКлиент.Imp.ЖурналБезОповещения)сервер.Журнал).Refresh();
			}
			else
			{
				((ВидеоКлиент.Imp.ЖурналБезОповещения)сервер.Журнал).ЖурналВПлеере.Фильтр = receive ? ВидеоКлиент.utils.ФильтрПростойEnum.ПоТипуСобытия : ВидеоКлиент.utils.ФильтрПростойEnum.Отсутствует;
			}
		}

		public ErrorCodes subscribeIOEvents(
			HOST host,
			bool receiveEvents)
		{
			var addr = Domination.Net.NetAddress.Create(host.ip, (int)host.port);

			var сервер = главнаяФорма.ДиспетчерСерверов.найти(addr, ВидеоКлиент.Imp.СостоянияСерверов.Подключен) as ВидеоКлиент.Imp.Сервер;
			if (сервер == null)
			{
				return ErrorCodes.InvalidHost;
			}

			// A server without IO devices returns InvalidValue instead of a filter change.
			if (сервер.IODevices == null)
			{
				return ErrorCodes.InvalidValue;
			}

			subscribeIOEventsInternal(сервер, receiveEvents);
			return ErrorCodes.Success;
		}

		private void subscribeIOEventsInternal(ВидеоКлиент.Imp.Сервер сервер, bool recieve)
		{
			if (главнаяФорма.InvokeRequired)
			{
				главнаяФорма.BeginInvoke(new subscribeServerInternalInvoke(subscribeIOEventsInternal), new object[] { сервер, recieve });
				return;
			}

			// Subscribed devices are filtered when receiving; otherwise no filter is applied.
			сервер.IODevices.IODevicesВПлеере.Фильтр = recieve ? ВидеоКлиент.utils.ФильтрСложныйEnum.Подписанные : ВидеоКлиент.utils.ФильтрСложныйEnum.Отсутствует;
		}

		/// <summary>
		/// Example: if the callback returns (true, false, true), the getter yields Name | Date;
		/// setting Time alone sends (false, true, false).
		/// </summary>
		public TitlesType Titles
		{
			get
			{
				TitlesType titles = TitlesType.None;

				var tt = this.titles(null);
				if (tt.Item1)
				{
					titles |= TitlesType.Name;
				}
				if (tt.Item2)
				{
					titles |= TitlesType.Time;
				}
				if (tt.Item3)
				{
					titles |= TitlesType.Date;
				}

				return titles;
			}
			set
			{
				var newTitles = Tuple.Create(
					value.HasFlag(TitlesType.Name),
					value.HasFlag(TitlesType.Time),
					value.HasFlag(TitlesType.Date));

				this.titles(newTitles);
			}
		}

		/// <summary>
		/// Keys are (host, camera index, realTime). The frame handlers build the same key with the
		/// client-type flag in the third slot, so realTime subscriptions match frames from API
		/// clients. Added values are always true.
		/// </summary>
		private Dictionary<Tuple<HOST, int, bool>, bool> subscribedCameras = new Dictionary<Tuple<HOST, int, bool>, bool>();
		/// <summary>
		/// Maps a host string to the number of subscribed cameras on it; the entry exists only
		/// while the count is at least 1.
		/// </summary>
		private System.Collections.Hashtable subscribedServers = new System.Collections.Hashtable();

		/// <summary>
		/// A PathString host is resolved through the storage dispatcher. A NetAddress is resolved
		/// among servers that are connected or reconnecting. Anything unresolved returns
		/// ServerDisconnect.
		/// </summary>
		public ErrorCodes subscribeImage(
			HOST camHost,
			int camIndex,
			bool receiveImages,
			bool realTime)
		{
			ВидеоКлиент.Imp.IСерверПлеера сервер = null;
			Domination.Net.Host hostObj = DominationControlInternal.ToHost(camHost);

			var pathHost = hostObj as Domination.Net.PathString;
			if (pathHost != null)
			{
				сервер = главнаяФорма.ДиспетчерХранилищ.Найти(pathHost);
			}
			else
			{
				var netHost = hostObj as Domination.Net.NetAddress;
				if (netHost != null)
				{
					сервер = главнаяФорма.ДиспетчерСерверов.найти(netHost, ВидеоКлиент.Imp.СостоянияСерверов.Подключен | ВидеоКлиент.Imp.СостоянияСерверов.Переподключение) as ВидеоКлиент.Imp.Сервер;
				}
			}

			if (сервер == null)
			{
				return ErrorCodes.ServerDisconnect;
			}

			var keyTuple = Tuple.Create(camHost, camIndex, realTime);
			if (receiveImages)
			{
				// A repeated subscribe for the same key returns Success without counting the
				// camera twice.
				if (subscribedCameras.ContainsKey(keyTuple))
				{
					return ErrorCodes.Success;
				}
				lock (subscribedCameras)
				{
					subscribedCameras.Add(keyTuple, true);
				}

				// The listener is registered once per host string, and the count tracks the
				// cameras on that host.
				if (!subscribedServers.Contains(camHost.ToString()))
				{
					subscribedServers.Add(camHost.ToString(), 1);
					сервер.setOnImageListener(this);
				}
				else
				{
					// Example: subscribing two cameras on one host leaves a count of 2.
					// Unsubscribing one drops it to 1 and keeps the listener; unsubscribing the
					// second reaches 0, removes the listener and drops the entry.
					subscribedServers[camHost.ToString()] = (int)subscribedServers[camHost.ToString()] + 1;
				}
			}
			else
			{
				// Unsubscribing a key that was never added returns Success and changes no counts.
				if (!subscribedCameras.ContainsKey(keyTuple))
				{
					return ErrorCodes.Success;
				}

				if (subscribedServers.Contains(camHost.ToString()))
				{
					var remaining = (int)subscribedServers[camHost.ToString()] - 1;
					if (remaining <= 0)
					{
						сервер.removeOnImageListener(this);
						subscribedServers.Remove(camHost.ToString());
					}
					else
					{
						subscribedServers[camHost.ToString()] = remaining;
					}
				}
				lock (subscribedCameras)
				{
					subscribedCameras.Remove(keyTuple);
				}
			}

			// Archive (non-real-time) subscriptions end here. Only real-time ones also start or
			// stop the live stream.
			if (!realTime)
			{
				return ErrorCodes.Success;
			}

			ВидеоКлиент.Imp.Видеовход камера;
			// The camera lookup only accepts connected servers, unlike the server lookup above,
			// which also accepted reconnecting ones.
			var ec = найтиКамеру(главнаяФорма.ДиспетчерСерверов, camHost, camIndex, out камера);
			if (ec != ErrorCodes.Success)
			{
				return ec;
			}
			камера.Скорость_просмотра = 1;

			if (receiveImages)
			{
				// Subscribe parameters are reset before the stream request so that it starts from
				// the camera's defaults.
				камера.ResetSubscribeParams();
				камера.Сервер.подписатьсяНаВидеоПоток(камера.ПорядковыйНомер, 1, -1, true, false, false, false);
				камера.Сервер.ReconnectClients();
			}
			else
			{
				// Exceptions from disconnecting or reconnecting are swallowed, so an unsubscribe
				// still returns Success.
				try
				{
					камера.отключиться();
					камера.Сервер.ReconnectClients();
				}
				catch (Exception)
				{
				}
			}
			return ErrorCodes.Success;
		}

		public ErrorCodes setSpeed(
			HOST camHost,
			int camIndex,
			int speed)
		{
			// Uses the same converter as setRecordSpeed, but the speed is not validated first. The
			// converted value drives both the camera's view speed and the server stream.
			var фпс = ВидеоКлиент.utils.СкоростьЗаписиConverter.ПеревестиСкоростьВ_КадрСекВПериод(speed);

			ВидеоКлиент.Imp.Видеовход камера;
			var ec = найтиКамеру(главнаяФорма.ДиспетчерСерверов, camHost, camIndex, out камера);
			if (ec != ErrorCodes.Success)
			{
				return ec;
			}

			камера.Скорость_просмотра = фпс;
			камера.Сервер.установитьСкоростьДляВидеоПотока(камера.ПорядковыйНомер, -1, фпс);

			return ErrorCodes.Success;
		}

		/// <summary>
		/// A null substream selects TopResolution, true selects Substream, and false selects
		/// MinResolution.
		/// </summary>
		public ErrorCodes SetSubstream(
			HOST camHost,
			int camIndex,
			bool? substream)
		{
			ВидеоКлиент.Imp.Видеовход камера;
			var ec = найтиКамеру(главнаяФорма.ДиспетчерСерверов, camHost, camIndex, out камера);
			if (ec != ErrorCodes.Success)
			{
				return ec;
			}

			// Only IP cameras support a resolution strategy; any other camera returns
			// InvalidCommand.
			var ipCamera = камера as ВидеоКлиент.Imp.IPКамера;
			if (ipCamera == null)
			{
				return ErrorCodes.InvalidCommand;
			}

			ipCamera.ResolutionStrategy = substream == null ? ВидеоКлиент.utils.ResolutionStrategyType.TopResolution :
				substream == true ? ВидеоКлиент.utils.ResolutionStrategyType.Substream :
				ВидеоКлиент.utils.ResolutionStrategyType.MinResolution;

			return ErrorCodes.Success;
		}

		public ErrorCodes alreadySubscribed(
			HOST camHost,
			int camIndex,
			bool realTime,
			ref bool subscribed)
		{
			// The answer first comes from the local subscription keys. If the camera lookup
			// succeeds, it is replaced by the server's own stream subscription state. On a lookup
			// failure the local answer stays alongside the error code.
			var keyTuple = Tuple.Create(camHost, camIndex, realTime);
			subscribed = subscribedCameras.ContainsKey(keyTuple);

			ВидеоКлиент.Imp.Видеовход камера;
			var ec = найтиКамеру(главнаяФорма.ДиспетчерСерверов, camHost, camIndex, out камера);
			if (ec != ErrorCodes.Success)
			{
				return ec;
			}
			subscribed = камера.Сервер.подписаныНаВидеопоток(камера.ПорядковыйНомер);
			
			return ErrorCodes.Success;
		}

		/// <summary>
		/// Only GRAYSCALE and RGB targets are handled. Any unsupported source/target pair returns
		/// false and leaves the destination untouched.
		/// </summary>
		public unsafe bool ConvertToColorModel(
			ColorModel sourceColorModel, void* sourceData, int width, int height, int sourcePitch,
			ColorModel destColorModel, void* detsData, int destPitch)
		{
			if (destColorModel == ColorModel.GRAYSCALE)
			{
				if (sourceColorModel == ColorModel.GRAYSCALE ||
					sourceColorModel == ColorModel.IYUV ||
					sourceColorModel == ColorModel.YUV_H2V1 || 
					sourceColorModel == ColorModel.YUV_H2V2)
				{
					TJpeg.j_copy(detsData, sourceData, width, height, destPitch, sourcePitch, 1);
				}
				else if (sourceColorModel == ColorModel.RGB)
				{
					YUV2ColorConverter.RGBToGrayscale(new IntPtr(sourceData), width, height, sourcePitch, new IntPtr(detsData), destPitch);
				}
				else
				{
					return false;
				}
			}
			else if (destColorModel == ColorModel.RGB)
			{
				if (sourceColorModel == ColorModel.YUV_H2V2)
				{
					YUV2ColorConverter.ConvertH2V2(new IntPtr(sourceData), width, height, height, sourcePitch, new IntPtr(detsData), destPitch, 1);
				}
				else if (sourceColorModel == ColorModel.IYUV)
				{
					YUV2ColorConverter.ConvertIYUV(new IntPtr(sourceData), width, height, sourcePitch, new IntPtr(detsData), destPitch, 1);
				}
				else if (sourceColorModel == ColorModel.YUV_H2V1)
				{
					YUV2ColorConverter.ConvertH2V1(new IntPtr(sourceData), width, height, sourcePitch, new IntPtr(detsData), destPitch);
				}
				else if (sourceColorModel == ColorModel.GRAYSCALE)
				{
					YUV2ColorConverter.ConvertGrayscale(new IntPtr(sourceData), width, height, sourcePitch, new IntPtr(detsData), destPitch);
				}
				else if (sourceColorModel == ColorModel.RGB)
				{
					// RGB rows are copied as 4 * width bytes, so this path treats RGB as four
					// bytes per pixel.
					TJpeg.j_copy(detsData, sourceData, 4 * width, height, destPitch, sourcePitch, 1);
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Example with pitch 640 and height 480: the base is 307200. YUV_H2V2 and IYUV add half,
		/// giving 460800; YUV_H2V1 doubles it to 614400; RGB and any other model stay at 307200.
		/// The halving uses integer division, so an odd product rounds down.
		/// </summary>
		public int CalcBufferSize(ColorModel colorModel, int height, int pitch)
		{
			var sourceLineSize = pitch * height;
			if (colorModel == ColorModel.RGB)
			{
				return sourceLineSize;
			}
			else if (colorModel == ColorModel.YUV_H2V2 || colorModel == ColorModel.IYUV)
			{
				return sourceLineSize + (sourceLineSize / 2);
			}
			else if (colorModel == ColorModel.YUV_H2V1)
			{
				return sourceLineSize * 2;
			}

			return sourceLineSize;
		}

		/// <summary>
		/// Decoding is the inverse of the manager's IgnoreClientsAX flag.
		/// </summary>
		public bool Decoding
		{
			get
			{
				if (decodersManager == null)
				{
					return false;
				}

				return !decodersManager.IgnoreClientsAX;
			}
			set
			{
				if (decodersManager != null)
				{
					decodersManager.IgnoreClientsAX = !value;
				}
			}
		}

		public bool Stretch(
			int width, int height, int sourcePitch, ColorModel сolorModel, byte[] sourceData,
			int newWidth, int newHeigth, byte[] dstBuffer)
		{
			var stretcher = getStretcher();

			// Any ColorModel outside the four explicit cases maps to JCS_RGB before stretching.
			var javaColorSpace = ColorModel2ColorSpace(сolorModel);
			return stretcher.Stretch(
				width, height, sourcePitch, javaColorSpace, sourceData,
				newWidth, newHeigth, dstBuffer);
		}

		public event CamAlarmHandler CamAlarm;
		/// <summary>
		/// Nothing is raised unless the camera is flagged by alarmsSubscribe and CamAlarm has
		/// handlers. Signal lost and restored map to their own values, Тревога stays Alarm, and
		/// every other camera event is dropped.
		/// </summary>
		private void главнаяФорма_ТревогаДляActiveX(ВидеоКлиент.Imp.IВидеовход камера, uint маскаЗон, ВидеоКлиент.Imp.СобытиеКамеры событиеКамеры)
		{
			if (!камера.ПодписаныНаТревогиИзвне || this.CamAlarm == null)
			{
				return;
			}

			CameraEvent ce = CameraEvent.Alarm;
			if (событиеКамеры == ВидеоКлиент.Imp.СобытиеКамеры.СигналУтрачен)
			{
				ce = CameraEvent.SignalLost;
			}
			else if (событиеКамеры == ВидеоКлиент.Imp.СобытиеКамеры.СигналВосстановлен)
			{
				ce = CameraEvent.SignalRestore;
			}
			else if (событиеКамеры != ВидеоКлиент.Imp.СобытиеКамеры.Тревога)
			{
				return;
			}

			// HOST is rebuilt from the camera's host string, so it matches the form the client
			// used when subscribing by string.
			var hostStr = камера.Host.ToString();
			var host = new HOST(hostStr);
			this.CamAlarm(
				host,
				камера.ПорядковыйНомер,
				ce);
		}

		public event ImageRecievedHandler ImageRecieved;
		public event ImageRecievedHandler2 ImageRecieved2;

		public event VideoDataRecievedHandler VideoDataRecieved;

		/// <summary>
		/// DateTime.ToFileTimeUtc throws for values before the file-time epoch. Those values return
		/// 0 instead.
		/// </summary>
		public static long toFileTimeUtc(DateTime value)
		{
			if (value < FileTimeUtcMinValue)
			{
				return 0x00;
			}

			return value.ToFileTimeUtc();
		}

		private static readonly DateTime FileTimeUtcMinValue = DateTime.FromFileTimeUtc(0x00);

		/// <summary>
		/// Forwards raw video packets; non-video packets, or no VideoDataRecieved handlers, end the
		/// call early. Frames from VideoConnection clients match only keys subscribed with realTime
		/// true.
		/// </summary>
		void ВидеоКлиент.Imp.OnImageListener.OnImage(Connections.TClient client, Buffers.TBuffer Buffer)
		{
			if (!packetParser.PacketTypeHelper.IsVideo(Buffer.PacketType))
				return;

			if (VideoDataRecieved == null)
				return;

			var source = Buffer.ImageHeader.source;

			var host = new HOST(client.Host.ToString());
			bool apiClient = client is Clients.VideoConnection;

			// The callback runs inside the lock, so subscribeImage's add and remove wait until the
			// handler returns.
			lock (subscribedCameras)
			{
				var key = Tuple.Create(host, (int)source, apiClient);
				// A key whose value is false is skipped, the same as a missing key.
				if ((!subscribedCameras.ContainsKey(key)) || (subscribedCameras[key] == false))
					return;

				var info = new VideoDataInfo();

				info.camHost = host;
				info.camIndex = source;

				info.data = Buffer.buffer;
				info.dataSize = Buffer.DataSize;
				info.dataTypeCode = (VideoDataType)Buffer.PacketType;

				info.time = toFileTimeUtc(ВидеоКлиент.utils.Convertors.ВремяConverter.timeIndex2time(Buffer.ImageHeader.time));

				VideoDataRecieved(ref info);
			}
		}

		/// <summary>
		/// Handles decoded frames. A ClientDataMemento is unwrapped to its OriginalClient to decide
		/// whether the frame came from a TVideoClient, and that decides which subscription key must
		/// exist.
		/// </summary>
		private void главнаяФорма_OnImage(Connections.IStreamClient Client, int source, uint time_sec)
		{
			if (ImageRecieved == null && ImageRecieved2 == null)
				return;

			bool apiClient = false;

			var client = Client as Decoders.ClientDataMemento;
			if (client != null)
			{
				apiClient = client.OriginalClient is Clients.TVideoClient;
			}
			else
			{
				apiClient = Client is Clients.TVideoClient;
			}

			var host = new HOST(Client.Host.ToString());

			var key = Tuple.Create(host, source, apiClient);
			if (!subscribedCameras.ContainsKey(key))
				return;

			// Both event payloads are filled from this same decoded bitmap buffer.
			var bitmapBuffer = Client.OutDecodedBuffer.BmpBuf;

			ImageInfo info = default(ImageInfo);

			info.camHost = host;
			info.camIndex = source;

			info.data = bitmapBuffer.data;
			info.width = bitmapBuffer.Width;
			info.height = bitmapBuffer.Height;
			info.colorModel = ColorSpace2ColorModel(bitmapBuffer.ColorSpace);

			info.time = toFileTimeUtc(ВидеоКлиент.utils.Convertors.ВремяConverter.timeIndex2time(time_sec));

			info.decoderTime = Client.OutDecodedBuffer.DecoderTimeStamp;

			// ImageRecieved gets the basic info. ImageRecieved2 also gets the row pitch and the
			// receive time, both filled only when it has handlers.
			if (ImageRecieved != null)
				ImageRecieved(ref info);

			if (ImageRecieved2 == null)
				return;

			ImageInfo2 info2 = default(ImageInfo2);
			
			info2.camHost = host;
			info2.camIndex = source;

			info2.data = bitmapBuffer.data;
			info2.width = bitmapBuffer.Width;
			info2.height = bitmapBuffer.Height;
			info2.pitch = bitmapBuffer.Pitch;
			info2.colorModel = ColorSpace2ColorModel(bitmapBuffer.ColorSpace);

			info2.time = toFileTimeUtc(ВидеоКлиент.utils.Convertors.ВремяConverter.timeIndex2time(time_sec));

			info2.decoderTime = Client.OutDecodedBuffer.DecoderTimeStamp;
			info2.recieveTime = toFileTimeUtc(Client.RecieveTime);

			ImageRecieved2(ref info2);
		}

		/// <summary>
		/// Four J_COLOR_SPACE values map to their own ColorModel, and anything else becomes RGB.
		/// ColorModel2ColorSpace reverses those five pairs, so an unlisted space round-trips to
		/// JCS_RGB.
		/// </summary>
		public static ColorModel ColorSpace2ColorModel(J_COLOR_SPACE colorSpace)
		{
			if (colorSpace == J_COLOR_SPACE.JCS_YCbCr_H2V2)
			{
				return ColorModel.YUV_H2V2;
			}
			else if (colorSpace == J_COLOR_SPACE.JCS_YCbCr_IYUV)
			{
				return ColorModel.IYUV;
			}
			else if (colorSpace == J_COLOR_SPACE.JCS_YCbCr_H2V1)
			{
				return ColorModel.YUV_H2V1;
			}
			else if (colorSpace == J_COLOR_SPACE.JCS_GRAYSCALE)
			{
				return ColorModel.GRAYSCALE;
			}

			return ColorModel.RGB;
		}

		public static J_COLOR_SPACE ColorModel2ColorSpace(ColorModel colorModel)
		{
			if (colorModel == ColorModel.YUV_H2V2)
			{
				return J_COLOR_SPACE.JCS_YCbCr_H2V2;
			}
			else if (colorModel == ColorModel.IYUV)
			{
				return J_COLOR_SPACE.JCS_YCbCr_IYUV;
			}
			else if (colorModel == ColorModel.YUV_H2V1)
			{
				return J_COLOR_SPACE.JCS_YCbCr_H2V1;
			}
			else if (colorModel == ColorModel.GRAYSCALE)
			{
				return J_COLOR_SPACE.JCS_GRAYSCALE;
			}

			return J_COLOR_SPACE.JCS_RGB;
		}

		/// <summary>
		/// Collects two lists that the server returns asynchronously. Each handler detaches itself
		/// after its first call and stores its list. The join runs only once both lists are
		/// present, whichever arrives first.
		/// </summary>
		private class ПолучательМакросовИСобытий
		{
			private ВидеоКлиент.Imp.Сервер сервер;
			private UserEventsRecievedHandler UserEventsRecieved;

			private IEnumerable<packetParser.SMacrosHeader> macrosList = null;
			private IEnumerable<packetParser.SEvent> eventsList = null;

			public ПолучательМакросовИСобытий(ВидеоКлиент.Imp.Сервер сервер, UserEventsRecievedHandler UserEventsRecieved)
			{
				this.сервер = сервер;
				this.UserEventsRecieved = UserEventsRecieved;
			}

			public void получить()
			{
				// Handlers are attached before the requests go out, so a fast reply is not raised
				// with nobody listening.
				сервер.ПолучилиСписокМакросов += сервер_ПолучилиСписокМакросов;
				сервер.ПолучилиСписокСобытий += сервер_ПолучилиСписокСобытий;

				сервер.получитьСписокСобытий();
				сервер.получитьСписокМакросов();
			}

			private void сервер_ПолучилиСписокМакросов(TControlClient sender, IEnumerable<packetParser.SMacrosHeader> macrosList)
			{
				сервер.ПолучилиСписокМакросов -= сервер_ПолучилиСписокМакросов;
				this.macrosList = macrosList;
				проверитьПолучениеОбоихСписков();
			}

			private void сервер_ПолучилиСписокСобытий(TControlClient sender, IEnumerable<packetParser.SEvent> eventsList)
			{
				сервер.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;
				this.eventsList = eventsList;
				проверитьПолучениеОбоихСписков();
			}

			private void проверитьПолучениеОбоихСписков()
			{
				if (eventsList == null || macrosList == null)
				{
					return;
				}
				// With no handler captured, the joined lists are discarded.
				if (UserEventsRecieved == null)
				{
					return;
				}

				var host = new HOST(сервер.Host.Host, (ushort)сервер.Host.Port);

				var list = new ArrayList();

				// Only ET_USR events are kept, paired with every macro of the same macros_id. An
				// event with two matching macros yields two UserEvents; an event with none yields
				// nothing.
				foreach (var e in eventsList)
				{
					if (e.et == packetParser.EEventType.ET_USR)
					{
						foreach (var macros in macrosList)
						{
							if (e.macros_id == macros.macros_id)
							{
								var userEvent = new UserEvent();
								userEvent.ID = e.event_arg;
								userEvent.MacrosTitle = macros.caption;

								list.Add(userEvent);
							}
						}
					}
				}

				// The receiver gets an enumerator over the collected list, not the list itself.
				UserEventsRecieved(host, list.GetEnumerator());
			}
		}
	}

	/// <summary>
	/// Each property reads and writes through the control it was built with; it keeps no state of
	/// its own.
	/// </summary>
	internal class ObjectInspector : IObjectInspector2, IObjectInspector
	{
		private DominationControlInternal dominationControl;

		internal ObjectInspector(DominationControlInternal dominationControl)
		{
			this.dominationControl = dominationControl;
		}

		public bool Visible
		{
			get { return dominationControl.ИнспекторВидим; }
			set { dominationControl.установитьВидимостьИнспектора(value); }
		}

		public bool PropertyGridVisible
		{
			get { return dominationControl.ПанельСвойствВидима; }
			set { dominationControl.установитьВидимостьПанелиСвойств(value); }
		}

		public bool CloseButtonVisible
		{
			get
			{
				return dominationControl.КнопкаЗакрытьПанельСвойствВидима;
			}
			set
			{
				dominationControl.установитьВидимостьКнопкиЗакрытьПанелиСвойств(value);
			}
		}
	}
}
