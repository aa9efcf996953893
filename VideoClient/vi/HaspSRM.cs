using System;
using System.Linq;
using packetParser;

namespace vi
{
	/// <summary>
	/// The licence features read from a HASP SRM key: a feature is accessible when the key lets
	/// one log in to it; the key's memory holds the protected constants.
	/// </summary>
	class HaspSRM : IHaspProtectionImp
	{
		/// <summary>
		/// The feature every key has, used to tell whether a key is there at all.
		/// </summary>
		private const uint DefaultFeature = 0;
		private const int ProtectedConstsOffset = 0;
		private const int ProtectedConstsSize = 16;

		public static bool checkHaspIsConnectedSimple()
		{
			return featureIsAccessible(DefaultFeature);
		}

		private static bool featureIsAccessible(uint feature)
		{
			int handle;
			if (HaspDevice.Login(feature, out handle) != HaspStatus.StatusOk)
				return false;
			HaspDevice.Logout(handle);
			return true;
		}

		public bool DemoMode => false;

		public void CheckHaspIsConnected()
		{
			if (!checkHaspIsConnectedSimple())
				throw new Exception("Устройство HASP не найдено.");
		}

		public void CheckFeatureIsAccessible(HaspProtection.NVRFeatures feature)
		{
			if (!featureIsAccessible((uint)feature))
				throw new Exception("Функция недоступна.");
		}

		public bool[] CheckFeaturesAccessible(HaspProtection.NVRFeatures[] features)
		{
			return features.Select(f => featureIsAccessible((uint)f)).ToArray();
		}

		/// <summary>
		/// Loads the protected constants from the key's memory.
		/// </summary>
		public void DecodeProtectedConst()
		{
			int handle;
			HaspStatus status = HaspDevice.Login(DefaultFeature, out handle);
			if (status != HaspStatus.StatusOk)
				throw new Exception("Устройство HASP не найдено.");
			try
			{
				var data = new byte[ProtectedConstsSize];
				status = HaspDevice.Read(handle, ProtectedConstsOffset, data);
				if (status != HaspStatus.StatusOk)
					throw new Exception("Ошибка чтения HASP: " + status);
				ProtectedConsts.Deserialize(data);
			}
			finally
			{
				HaspDevice.Logout(handle);
			}
		}

		/// <summary>
		/// The first day of the list after день, 0 when there is none.
		/// </summary>
		public int СледующийДеньВСпискеДней(StorageItemRecordCollection списокДней, int день)
		{
			int next = 0;
			foreach (StorageItemRecord record in списокДней)
				if (record.Index > день && (next == 0 || record.Index < next))
					next = record.Index;
			return next;
		}

		public bool DaysList_Contains(StorageItemRecordCollection DaysList, int день)
		{
			return DaysList.Any(record => record.Index == день);
		}

		public TimeSpan Max(bool[] записываемыеКамеры, TimeSpan[] предзапись)
		{
			TimeSpan max = TimeSpan.Zero;
			for (int i = 0; i < записываемыеКамеры.Length && i < предзапись.Length; i++)
				if (записываемыеКамеры[i] && предзапись[i] > max)
					max = предзапись[i];
			return max;
		}
	}
}
