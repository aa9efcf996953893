/*
 * Used by HaspProtection when no key is detected: it always reports demo mode, fails the
 * connection check, grants only ПсевдосерверFeature and returns 0, false or TimeSpan.Zero from the
 * storage helpers.
 */
using System;
using packetParser;

namespace vi
{
	class HaspProtectionDemo : IHaspProtectionImp
	{
		public bool DemoMode => true;
		public void CheckHaspIsConnected()
		{
			throw new Exception("Устройство HASP не найдено.");
		}

		public void CheckFeatureIsAccessible(HaspProtection.NVRFeatures feature)
		{
			if (!featureIsAccessible(feature))
				throw new Exception("Функция недоступна.");
		}

		private bool featureIsAccessible(HaspProtection.NVRFeatures feature)
		{
			return feature == HaspProtection.NVRFeatures.ПсевдосерверFeature;
		}

		public bool[] CheckFeaturesAccessible(HaspProtection.NVRFeatures[] features)
		{
			// Results follow the input order, so Tick's query gets only index 1 true and the
			// псевдосервер flag stays set in demo mode.
			var res = new bool[features.Length];

			var i = 0;
			foreach (var t in features)
				res[i++] = featureIsAccessible(t);

			return res;

		}

		void IHaspProtectionImp.DecodeProtectedConst()
		{
			return;
		}

		int IHaspProtectionImp.СледующийДеньВСпискеДней(StorageItemRecordCollection списокДней, int день)
		{
			return 0;
		}

		bool IHaspProtectionImp.DaysList_Contains(StorageItemRecordCollection DaysList, int день)
		{
			return false;
		}

		TimeSpan IHaspProtectionImp.Max(bool[] записываемыеКамеры, TimeSpan[] предзапись)
		{
			return TimeSpan.Zero;
		}
	}
}
