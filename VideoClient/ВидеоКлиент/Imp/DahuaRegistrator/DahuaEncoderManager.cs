/*
 * Handles linear Dahua encoders on a non-hybrid server. It reacts to camera model changes by
 * disconnecting the old Dahua group and connecting a new one, and it passes isServerHybrid as
 * false.
 */
using ВидеоКлиент.utils;
using vi;

namespace ВидеоКлиент.Imp.DahuaRegistrator
{
	/// <summary>
	/// Класс обертка для ультра линейных энкодеров
	/// </summary>
	public sealed class DahuaEncoderManager : DahuaEncoderBaseManager
	{
		public DahuaEncoderManager(
			ГруппаКамер channels,
			СистемныеОбъекты systemObjects,
			System.Func<int> getIpCamerasCount,
			System.Func<int> getAllVideoinputsCount,
			System.Action<int> changeIpCamerasCount)
			: base(channels, systemObjects, getIpCamerasCount, getAllVideoinputsCount, changeIpCamerasCount)
		{
		}

		/// <summary>
		/// Disconnect runs before connect, so moving between two Dahua registrator models tears
		/// down the old group first. The new description is looked up by the new model.
		/// </summary>
		public override void ModelChanging(IPКамера camera, IPCamModelType newModel, IPCamModelType oldModel, System.ComponentModel.CancelEventArgs args)
		{
			// Разрегистрация камеры
			if (IPCamModelHelper.IsDahuaReg(oldModel)
				|| IPCamModelHelper.IsDahuaChannel(oldModel))
			{
				DisconnectCamera(camera.ПорядковыйНомер);
			}
			// Подключение Dahua энкодера.
			if (IPCamModelHelper.IsDahuaReg(newModel))
			{
				// Получаем описание модели камеры.
				var desc = SystemObjects.IPCamDescriptions[newModel];
				// Устанавливаем настройки камеры.
				ConnectDahuaEncoder(camera.ПорядковыйНомер, desc, camera.IP.ToString(), camera.УчётнаяЗапись.Имя, camera.УчётнаяЗапись.Пароль, false);
			}
		}
	}
}
