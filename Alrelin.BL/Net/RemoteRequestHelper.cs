/*
 * Applies car registrations and car number edits that arrive from remote clients as service
 * packets. Failures are logged and not rethrown. For an edit, the stored event is updated first,
 * then ParkingHelper reacts, then AlertDispather raises the rename event.
 */
using Alrelin.AppFramework.Net;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using System;

namespace Alrelin.BL.Net
{
	public class RemoteRequestHelper
	{
		public static void ProcessRemoteCarReg(NetPacketBase packet)
		{
			// This cast sits outside the try, so a packet of another type throws to the caller and
			// is not logged.
			DANetServicePacket sp = (DANetServicePacket)packet;

			try
			{
				CarOwnersRequester.AddCar(sp.Owner, true);
			}
			catch (Exception ex)
			{
				Log.AddLog(ex, "Ошибка при удаленной регистрации автомобиля");
			}
		} 

		public static void ProcessRemoteCarEdit(NetPacketBase packet)
		{
			DANetServicePacket sp = (DANetServicePacket)packet;

			try
			{
				CarRemoteEditInfo info = sp.EditInfo;

				DriveEventsRequester.UpdateCarNoRemote(info.drivewayEventIndex, info.carNo, info.userId, info.carDirection);
				ParkingHelper.Instance.AfterCarRemoteRename_Silent (info.drivewayEventIndex);

				AlertDispather.Instance.RaiseCarRenameEvent(info.drivewayEventIndex, info.carNo, info.carDirection);
			}
			catch (Exception ex)
			{
				Log.AddLog(ex, "Ошибка при удаленной корректировке автомобиля");
			}
		}
	}
}
