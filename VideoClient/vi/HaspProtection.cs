/*
 * Keeps licensing flags in static state backed by one shared implementation object: a hardware key
 * implementation when a connected key is detected, otherwise the demo one. Tick re-detects the
 * device, queries four features, recomputes the flags and raises HaspChanged on any change. The
 * forwarding methods need Init or Tick to have set imp first.
 */
using System;
using System.Diagnostics;
using NLog;
using packetParser;

namespace vi
{
	public class HaspProtection : IHaspProtection
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private static IHaspProtectionImp imp;
		private static bool nvrBuffersAndStoragesFeaturesEnabled;
		private static bool nvrFeaturesEnabled;
		private static bool псевдосерверFeature;
		private static bool demoMode;
		public static event EventHandler HaspChanged;

		/// <summary>
		/// Replaces the implementation only when its kind changes, so Tick can spot a switch by
		/// reference; a failed connection check is logged and falls through to the demo
		/// implementation.
		/// </summary>
		internal static void DetectHaspDevice(Action<Exception, string> log)
		{
			try
			{
				if (HaspSRM.checkHaspIsConnectedSimple())
				{
					if (!(imp is HaspSRM))
						imp = new HaspSRM();
					return;
				}
			}
			catch (Exception ex)
			{
				log(ex, "Проверка подключения HaspSRM");
			}

			if (!(imp is HaspProtectionDemo))
				imp = new HaspProtectionDemo();
		}

		internal static void CheckHaspIsConnected()
		{
			imp.CheckHaspIsConnected();
		}

		public static void CheckFeatureIsAccessible(NVRFeatures feature)
		{
			imp.CheckFeatureIsAccessible(feature);
		}

		public static bool[] CheckFeaturesAccessible(params NVRFeatures[] features)
		{
			return imp.CheckFeaturesAccessible(features);
		}

		public static int СледующийДеньВСпискеДней(StorageItemRecordCollection списокДней, int день)
		{
			return imp.СледующийДеньВСпискеДней(списокДней, день);
		}

		public static bool DaysList_Contains(StorageItemRecordCollection DaysList, int день)
		{
			return imp.DaysList_Contains(DaysList, день);
		}

		public static TimeSpan Max(bool[] записываемыеКамеры, TimeSpan[] предзапись)
		{
			return imp.Max(записываемыеКамеры, предзапись);
		}

		bool IHaspProtection.NVRBuffersFeaturesEnabled
		{
			get { return NVRBuffersFeaturesEnabled; }
		}

		/// <summary>
		/// Buffers and storages share one flag, so both properties always agree.
		/// </summary>
		public static bool NVRBuffersFeaturesEnabled
		{
			get { return nvrBuffersAndStoragesFeaturesEnabled; }
		}

		public static bool NVRStoragesFeaturesEnabled
		{
			get { return nvrBuffersAndStoragesFeaturesEnabled; }
		}

		public static bool DemoMode
		{
			get { return demoMode; }
		}

		public static void Init(Action<Exception, string> log)
		{
			// Each demo-mode pass waits 200 ms, so the retries add about one second of waiting at
			// most; leaving demo mode ends the loop.
			for (var i = 0; i < 5; i++)
			{
				Tick(log);
				if(DemoMode) System.Threading.Thread.Sleep(200);
				else break;
			}
		}

		[Conditional("LOGHASP")]
		private static void logDebug(string message)
		{
			logger.Debug(message);
		}

		public enum NVRFeatures : uint
		{
			TestFeature = 0x8,
			NVRFeature = 10,
			ПсевдосерверFeature = 11,
			NVRBuffersAndStoragesFeature = 12
		}

		public static void Tick(Action<Exception, string> log)
		{
			// предыдущее состояние
			var _demoMode = demoMode;
			var _псевдосерверFeature = псевдосерверFeature;
			var _nvrFeaturesEnabled = nvrFeaturesEnabled;
			var _nvrBufferFeaturesEnabled = nvrBuffersAndStoragesFeaturesEnabled;

			var _imp = imp;

			// Stays all false if the feature query throws.
			var features = new bool[4];

			DetectHaspDevice(log);

			try
			{
				CheckHaspIsConnected();
			}
			catch (Exception)
			{
			}

			try
			{
				features = CheckFeaturesAccessible(NVRFeatures.NVRFeature,
					NVRFeatures.ПсевдосерверFeature,
					NVRFeatures.NVRBuffersAndStoragesFeature,
					NVRFeatures.TestFeature);
			}
			catch (Exception) // ЕСЛИ HASP не подключен: all flags in false
			{
			}

			// Decodes only when DetectHaspDevice installed a new implementation object.
			if (!ReferenceEquals(_imp, imp))
			{
				try
				{
					imp.DecodeProtectedConst();
				}
				catch (Exception)
				{
				}
			}

			// TestFeature forces demo mode and clears every other flag; buffers and storages also
			// need NVRFeature. E.g. features {true, false, true, false} enables NVR and buffers,
			// leaves псевдосервер off and takes demo mode from the implementation.
			var testFeature = features[3];
			demoMode = imp.DemoMode | testFeature;
			псевдосерверFeature = features[1] && !testFeature;
			nvrFeaturesEnabled = features[0] && !testFeature;
			nvrBuffersAndStoragesFeaturesEnabled = nvrFeaturesEnabled && features[2] && !testFeature;


			if (demoMode != _demoMode ||
			    псевдосерверFeature != _псевдосерверFeature ||
			    nvrFeaturesEnabled != _nvrFeaturesEnabled ||
			    nvrBuffersAndStoragesFeaturesEnabled != _nvrBufferFeaturesEnabled)
			{
				// Raised with a null sender.
				if (HaspChanged != null)
					HaspChanged(null, EventArgs.Empty);
			}
		}
	}
}
