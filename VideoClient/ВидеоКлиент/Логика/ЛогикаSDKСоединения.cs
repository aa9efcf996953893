/*
 * Connects an SDK client that talks over TCP to the video client's UI and servers.
 * инициализировать opens the SDK listener on a port. When a client is accepted, it gets
 * credentials and a logger, and each SDK command event is wired to a handler here. UI handlers
 * first re-post themselves onto the main form's thread with BeginInvoke, while server handlers run
 * on the calling thread and look up a connected server by its parsed address. Replies are control
 * string packets of the form "sdk command=<byte> status=<code>". They are sent at once, or later
 * through ОбработчикРезультатаОперации when the view manager returns PKTEC_PROCESSING.
 */
using System;
using System.Linq;
using System.Drawing;
using NLog;
using Clients;
using packetParser;
using Connections;
using CommonControls;
using vi;
using Cells;
using macros;
using Domination.Net;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Логика
{
	public class ЛогикаSDKСоединения
	{
		/// <summary>
		/// Its Name and Password are copied onto each accepted SDK client.
		/// </summary>
		ILoginManager loginManager;
		главнаяФорма главнаяФорма;
		TTCPClientList clientList;
		/// <summary>
		/// Supplies the "sdk_over_tcp" logger attached to each accepted client.
		/// </summary>
		readonly CLIDispatcher cliDispatcher;

		public ЛогикаSDKСоединения(ILoginManager loginManager, главнаяФорма главнаяФорма, TTCPClientList clientList, CLIDispatcher cliDispatcher)
		{
			this.loginManager = loginManager;
			this.главнаяФорма = главнаяФорма;
			this.clientList = clientList;
			this.cliDispatcher = cliDispatcher;
		}

		/// <summary>
		/// May be null: ShowForm then returns without any reply, and ResizeForm skips the resize
		/// but still replies.
		/// </summary>
		private IУправляемаяФорма управляемаяФорма;
		public IУправляемаяФорма УправляемаяФорма
		{
			get { return управляемаяФорма; }
			set { управляемаяФорма = value; }
		}

		/// <summary>
		/// Only AddRemoveCamera checks this for null (replying PKTEC_NOT_SUPPORTED); AddCam,
		/// RemoveCam and OpenView use it directly, so it must be set before those commands arrive.
		/// </summary>
		private IViewManager менеджерВидов;
		public IViewManager МенеджерВидов
		{
			get { return менеджерВидов; }
			set { менеджерВидов = value; }
		}

		/// <summary>
		/// Only SetRecordSpeed checks this for null; the other server lookups use it directly and
		/// need it assigned first.
		/// </summary>
		private ДиспетчерСерверов диспетчерСерверов;
		public ДиспетчерСерверов ДиспетчерСерверов
		{
			get { return диспетчерСерверов; }
			set { диспетчерСерверов = value; }
		}

		/// <summary>
		/// AddCam picks its target cell from this panel's Cells by cell number.
		/// </summary>
		public VideoPanelsManager VideoPanel { get; set; }

		/// <summary>
		/// SetPlayTime and Play use this directly, so it must be assigned before those commands
		/// arrive.
		/// </summary>
		ПанельПроигрывателя панельПроигрывателя;
		public ПанельПроигрывателя ПанельПроигрывателя
		{
			get { return панельПроигрывателя; }
			set { панельПроигрывателя = value; }
		}

		/// <summary>
		/// The accept handler is attached after the listener is created, and each call adds one
		/// more subscription.
		/// </summary>
		public void инициализировать(int порт)
		{
			clientList.createSDKConnection(порт);
			clientList.OnSDKClientAcceptedCallback += ClientList_OnSDKClientAcceptedCallback;
		}

		/// <summary>
		/// Only the most recently accepted client is kept, and SendReply uses whichever client is
		/// stored here when it runs.
		/// </summary>
		TSDKClient client;
		private void ClientList_OnSDKClientAcceptedCallback(Clients.TSDKClient client)
		{
			this.client = client;
			client.UserName = loginManager.Name;
			client.UserPassword = loginManager.Password;
			client.CliLog = cliDispatcher.AddLogger("sdk_over_tcp");

			client.Command_ShowForm += client_Command_ShowForm;
			client.Command_ResizeForm += client_Command_ResizeForm;
			client.Command_AddRemoveCamera += client_Command_AddRemoveCamera;
			client.Command_SetRecordSpeed += client_Command_SetRecordSpeed;
			client.Command_AddCam += client_Command_AddCam;
			client.Command_RemoveCam += client_Command_RemoveCam;
			client.Command_OpenView += client_Command_OpenView;
			client.Command_SetPlayTime += client_Command_SetPlayTime;
			client.Command_Play += client_Command_Play;
			client.Command_GetMacrosList += client_Command_GetMacrosList;
			client.Command_GetUserEvents += client_Command_GetUserEvents;
			client.Command_RaiseUserEvent += client_Command_RaiseUserEvent;
			client.Command_RaiseUserEventByMacrosName += client_Command_RaiseUserEventByMacrosName;
			client.Command_GetTime += client_Command_GetTime;
			client.Command_SetTime += client_Command_SetTime;
			client.Command_SetPTZPosition += client_Command_SetPTZPosition;
		}

		#region response
		/// <summary>
		/// Sends the status as its integer value; for example, command byte 12 with a status of
		/// numeric value 0 gives "sdk command=12 status=0".
		/// </summary>
		private void SendReply(byte command, ErrorCodes status)
		{
			client.SendStringPacket(EPacketType.control, "sdk command=" + command + " status=" + (int)status, 0);
		}
		/// <summary>
		/// Appends args after a single space. It is public, so code holding this object, such as
		/// the macro-event mechanism created with this, can reply through it.
		/// </summary>
		public void SendReply(byte command, string args, ErrorCodes status)
		{
			client.SendStringPacket(EPacketType.control, "sdk command=" + command + " status=" + (int)status + ' ' + args, 0);
		}
		#endregion

		void client_Command_ShowForm(int showCmd)
		{
			// This check runs before thread marshalling, so with no form nothing is replied at
			// all.
			if (управляемаяФорма == null)
				return;
			// From a non-UI thread, the same handler is queued on the form's thread with the same
			// argument and this call returns; the queued call does the work and replies. The other
			// UI handlers follow this pattern.
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.ShowFormHandler(client_Command_ShowForm), showCmd); return; }
			// 0 minimizes, 1 restores and 2 maximizes; any other value changes nothing but still
			// replies with no errors.
			switch (showCmd)
			{
				case 0:
					управляемаяФорма.Minimaze();
					break;
				case 1:
					управляемаяФорма.Restore();
					break;
				case 2:
					управляемаяФорма.Maximaze();
					break;
			}
			SendReply((byte)commandTypes.SDK_COMMAND_SHOWFORM, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_ResizeForm(Rectangle bounds)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.ResizeFormHandler(client_Command_ResizeForm), bounds); return; }
			// The reply below is sent even when there is no form to resize.
			if (управляемаяФорма != null)
				управляемаяФорма.resize(bounds);
			SendReply((byte)commandTypes.SDK_COMMAND_SHOWFORM, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_AddRemoveCamera(string host, int source, bool add)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.AddRemoveCameraHandler(client_Command_AddRemoveCamera), host, source, add); return; }
			if (менеджерВидов == null) { SendReply((byte)commandTypes.SDK_COMMAND_ADDREMOVECAMERA, ErrorCodes.PKTEC_NOT_SUPPORTED); return; }
			// An unparsable host comes back as null and is answered with PKTEC_INVALID_VALUE; most
			// handlers below open with the same check.
			Host h = Domination.Net.Host.TryParse(host);
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_ADDREMOVECAMERA, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			ErrorCodes err = ErrorCodes.PKTEC_NO_ERRORS;
			if (add)
			{
				// The result handler keeps the client and command, so the manager can report the
				// final status later if it cannot finish now.
				err = менеджерВидов.добавитьКамеруВВиртуальныйВид(h, source, new ОбработчикРезультатаОперации(client, (byte)commandTypes.SDK_COMMAND_ADDREMOVECAMERA).операцияЗавершена);
			}
			else { менеджерВидов.закрытьВиртуальныйВид(); }
			// PKTEC_PROCESSING means the result handler will send the reply, so replying here as
			// well would answer twice. Removal just closes the virtual view, ignoring host and
			// source, and reports whatever err holds.
			if (err != ErrorCodes.PKTEC_PROCESSING) SendReply((byte)commandTypes.SDK_COMMAND_ADDREMOVECAMERA, err);
		}

		/// <summary>
		/// Runs on the calling thread without marshalling. The checks run in order: dispatcher
		/// present, host is a network address, a connected server exists, a camera exists at index
		/// source, and the speed is allowed for that camera. Each failure replies with its own
		/// status and stops.
		/// </summary>
		void client_Command_SetRecordSpeed(string host, int source, int скорость)
		{
			if (диспетчерСерверов == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETRECORDSPEED, ErrorCodes.PKTEC_NOT_SUPPORTED); return; }
			// The as-cast also rejects a parsed host that is not a NetAddress.
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETRECORDSPEED, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETRECORDSPEED, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var камера = сервер.Видеоустройства[source];
			if (камера == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETRECORDSPEED, ErrorCodes.PKTEC_CAMERA_NOT_AVAILABLE); return; }
			if (!значениеСкоростиВерно(камера.IsPRO25, скорость)) { SendReply((byte)commandTypes.SDK_COMMAND_SETRECORDSPEED, ErrorCodes.PKTEC_OUT_OF_RANGE); return; }
			// The speed is turned into a recording period and written as the always-record setting
			// only for work modes whose time zone is current; modes for other time zones keep
			// their values.
			var период = utils.СкоростьЗаписиConverter.ПеревестиСкоростьВ_КадрСекВПериод(скорость);
			foreach (var режим in камера.РежимыРаботы.Where(_режим => _режим.Временная_зона.Текущая))
			{
				режим.Режим_записи.Всегда = период;
			}
			SendReply((byte)commandTypes.SDK_COMMAND_SETRECORDSPEED, ErrorCodes.PKTEC_NO_ERRORS);
		}

		/// <summary>
		/// Does an exact-match linear search of the allowed speeds for PRO25 or non-PRO25 cameras,
		/// so a value lying between two allowed speeds returns false.
		/// </summary>
		public static bool значениеСкоростиВерно(bool isPRO25, int скорость)
		{
			var допустимыеЗначения = isPRO25 ? СкоростьЗаписиEditor.допустимыеЗначенияPRO25 : СкоростьЗаписиEditor.допустимыеЗначения;
			foreach (var r in допустимыеЗначения)
			{
				if (r == скорость)
					return true;
			}
			return false;
		}

		void client_Command_AddCam(string host, int source, int cellNo)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.AddCamHandler(client_Command_AddCam), host, source, cellNo); return; }
			Host h = Domination.Net.Host.TryParse(host);
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_ADDCAM, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			// ElementAtOrDefault gives null for a cell number below zero or past the last cell
			// instead of throwing, and that null is passed on to the view manager.
			Domination.VideoOutput.IVideoCell cell = VideoPanel.Cells.ElementAtOrDefault(cellNo);
			ErrorCodes err = менеджерВидов.добавитьКамеруВВид(h, source, cell, true, new ОбработчикРезультатаОперации(client, (byte)commandTypes.SDK_COMMAND_ADDCAM).операцияЗавершена);
			// As in AddRemoveCamera, a PKTEC_PROCESSING result leaves the reply to the result
			// handler.
			if (err != ErrorCodes.PKTEC_PROCESSING) SendReply((byte)commandTypes.SDK_COMMAND_ADDCAM, err);
		}

		void client_Command_RemoveCam(string host, int source)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.RemoveCamHandler(client_Command_RemoveCam), host, source); return; }
			Host h = Domination.Net.Host.TryParse(host);
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_REMOVECAM, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			// Removal returns its status directly, and that status is sent as is.
			ErrorCodes err = менеджерВидов.убратьКамеруИзВида(h, source);
			SendReply((byte)commandTypes.SDK_COMMAND_REMOVECAM, err);
		}

		void client_Command_OpenView(vi.ВидType вид)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.OpenViewHandler(client_Command_OpenView), вид); return; }
			// The view type is not validated here, and success is reported whatever opening did.
			менеджерВидов.открытьВиртуальныйВид(вид);
			SendReply((byte)commandTypes.SDK_COMMAND_OPENVIEW, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_SetPlayTime(DateTime dateTime)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.SetPlayTimeHandler(client_Command_SetPlayTime), dateTime); return; }
			// The player is stopped and the form's jump-to-latest-record flag is cleared before
			// the date is set.
			панельПроигрывателя.stop();
			главнаяФорма.ВключенМеханизмПереходаКПоследнейЗаписи = false;
			панельПроигрывателя.установитьДату(dateTime);
			SendReply((byte)commandTypes.SDK_COMMAND_SETPLAYDATE, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_Play(int direction)
		{
			if (главнаяФорма.InvokeRequired) { главнаяФорма.BeginInvoke(new TSDKClient.PlayHandler(client_Command_Play), direction); return; }
			// -1 plays backward, 0 stops and 1 plays forward. Each case checks the current state
			// first, so a command that matches it clicks nothing. Other values get
			// PKTEC_OUT_OF_RANGE and skip the success reply.
			switch (direction)
			{
				case -1:
					if (!панельПроигрывателя.IsPlayingBack) панельПроигрывателя.PerformButtonPlayBackClick();
					break;
				case 0:
					if (панельПроигрывателя.IsPlayingBack || панельПроигрывателя.IsPlaying) панельПроигрывателя.stop();
					break;
				case 1:
					if (!панельПроигрывателя.IsPlaying) панельПроигрывателя.PerformButtonPlayClick();
					break;
				default:
					SendReply((byte)commandTypes.SDK_COMMAND_PLAY, ErrorCodes.PKTEC_OUT_OF_RANGE);
					return;
			}
			SendReply((byte)commandTypes.SDK_COMMAND_PLAY, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_GetMacrosList(string host)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_GETMACROSLIST, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_GETMACROSLIST, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var получатель = new ПолучательСпискаМакросов(сервер, client);
			получатель.получить();
			// This success only confirms the request was started; ПолучательСпискаМакросов sends
			// the list itself once the server delivers it, so the list may arrive after this
			// reply.
			SendReply((byte)commandTypes.SDK_COMMAND_GETMACROSLIST, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_GetUserEvents(string host)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_GETUSEREVENTS, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_GETUSEREVENTS, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var получатель = new ПолучательСпискаСобытий(сервер, client);
			// The same flow as the macro list, with ПолучательСпискаСобытий sending the filtered
			// user events.
			получатель.получить();
			SendReply((byte)commandTypes.SDK_COMMAND_GETUSEREVENTS, ErrorCodes.PKTEC_NO_ERRORS);
		}

		void client_Command_RaiseUserEvent(string host, int eventID)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENT, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENT, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			// Success is reported right after asking the server to raise the event, without
			// waiting for any result.
			сервер.вызватьСобытие(eventID);
			SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENT, ErrorCodes.PKTEC_NO_ERRORS);
		}

		/// <summary>
		/// Failure replies after the host parse carry the host string as extra args. On success
		/// nothing is sent here; the mechanism is given this object along with the server and macro
		/// name.
		/// </summary>
		void client_Command_RaiseUserEventByMacrosName(string host, string macrosName)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENTBYMACROSNAME, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENTBYMACROSNAME, host, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			// A server whose version lacks macro support gets PKTEC_MACROSNOTSUPPORTED before any
			// mechanism is created.
			if (!сервер.Версия.ПоддерживаемМакросы) { SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENTBYMACROSNAME, host, ErrorCodes.PKTEC_MACROSNOTSUPPORTED); return; }
			var мех = new МеханизмВыполненияСобытияПоИмениМакроса(this, сервер, macrosName);
			мех.выполнить();
		}

		void client_Command_GetTime(string host)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_GETTIME, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_GETTIME, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			// Built by hand to add value="…" after a literal status 0. The server time is
			// formatted with the invariant culture, so the text does not depend on local settings.
			client.SendStringPacket(EPacketType.control, "sdk command=" + (byte)commandTypes.SDK_COMMAND_GETTIME + " status=" + 0 + " value=\"" + сервер.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + '"', 0);
		}

		void client_Command_SetTime(string host, DateTime time)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETTIME, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETTIME, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			// Success is reported right after the assignment.
			сервер.Now = time;
			SendReply((byte)commandTypes.SDK_COMMAND_SETTIME, ErrorCodes.PKTEC_NO_ERRORS);
		}

		/// <summary>
		/// Checks in order that the camera exists, has PTZ and can be controlled, each with its own
		/// status, before moving it to preset positionNo. positionNo itself is not range-checked
		/// here.
		/// </summary>
		void client_Command_SetPTZPosition(string host, int camNo, int positionNo)
		{
			var h = Domination.Net.Host.TryParse(host) as NetAddress;
			if (h == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETPTZPOSITION, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var сервер = диспетчерСерверов.найти(h, СостоянияСерверов.Подключённый) as Сервер;
			if (сервер == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETPTZPOSITION, ErrorCodes.PKTEC_INVALID_VALUE); return; }
			var камера = сервер.Видеоустройства[camNo];
			if (камера == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETPTZPOSITION, ErrorCodes.PKTEC_CAMERA_NOT_AVAILABLE); return; }
			if (камера.PTZ == null) { SendReply((byte)commandTypes.SDK_COMMAND_SETPTZPOSITION, ErrorCodes.PKTEC_NOT_PTZ); return; }
			if (!камера.МожемУправлять) { SendReply((byte)commandTypes.SDK_COMMAND_SETPTZPOSITION, ErrorCodes.PKTEC_CANT_CONTROL); return; }
			камера.command_preset(positionNo, false);
			SendReply((byte)commandTypes.SDK_COMMAND_SETPTZPOSITION, ErrorCodes.PKTEC_NO_ERRORS);
		}
	}
}
