/*
 * Loads camera model descriptions from ipcams.desc in a given directory. It first checks the
 * file's version attribute, then deserializes the XML and turns each camera of each brand into an
 * IPCamDescription. While doing so it resolves autonyms in two stages: file-level properties are
 * inherited before conversion, and IPCamDescription fields are inherited afterwards through the
 * aliases registered along the way. Finally it builds the table that maps old model indexes to new
 * ones. Errors are reported through the log callback, and the faulty camera or rule is skipped
 * instead of aborting the load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using commonUtils;
using Domination.AutoGen;

namespace vi
{
	public class IPCamDescriptionsReader
	{
        /// <summary>
        /// The version attribute in the file must equal this value exactly, or nothing is loaded.
        /// </summary>
        private const int Ver = 5;

		private const string FileName = "ipcams.desc";

		public static void Read(string path, Action<string> logError,
			out List<IPCamDescription> descList, out Dictionary<int, int> oldModelsTranslation)
		{
			// Both out values are always assigned. On a version or read failure the caller gets an
			// empty list and an empty table.
			oldModelsTranslation = new Dictionary<int, int>();

			path = Path.Combine(path, FileName);

			if(! CheckVersion(path, logError))
			{
				descList = new List<IPCamDescription>();
				return;
			}

			ipcams ipCams;
			try {
				var serializer = new XmlSerializer(typeof(ipcams));
				using(var reader = XmlReader.Create(path))
					ipCams = (ipcams)serializer.Deserialize(reader);
			} catch(Exception e) {
				logError("Ошибка чтения файла ipcams.desc: " + e.Message);
				descList = new List<IPCamDescription>();
				return;
			}

            // ToList forces every camera to be created, and with it every alias registered in
            // IPCamAliases, before ProcessAutonyms runs.
            descList = ipCams.models
                .SelectMany(brand =>
                    brand.cam.Select(camDesc => CreateIPCamDescription(ipCams, camDesc, brand.Название, logError)))
                .Where(item => item != null)
                .ToList();

            ProcessAutonyms(descList);

			foreach(ipcamsTranslation translation in ipCams.OldModels) {
				try {
					var oldIndex = Int32.Parse(translation.OldIndex);
					int newIndex;
					// Without a new index the rule points to the model found by brand and name,
					// which already includes the offset. An explicit new index is a file number,
					// so the offset is added here.
					if(String.IsNullOrEmpty(translation.NewIndex)) {
                        var mdl = descList.FirstOrDefault(desc => desc.Brand == translation.Brand && desc.Name == translation.Model);

                        if (mdl == null)
                        {
                            throw new Exception("Не могу найти описание модели \"" + translation.Brand + " " + translation.Model + "\"");
                        }

					    newIndex = mdl.Index;
					} else
						newIndex = Int32.Parse(translation.NewIndex) + IPCamDescriptionList.IPCamIndexOffset;
					// A repeated old index keeps the last rule.
					oldModelsTranslation[oldIndex] = newIndex;
				} catch(Exception e) {
					logError("Ошибка чтения правила трансляции старой модели №" + translation.OldIndex + " : "
						+ e.Message + ". Правило пропущено.");
					continue;
				}
			}
		}

        /// <summary>
        /// Relies on the aliases registered while the descriptions were created. An autonym without
        /// a loaded description leaves the alias unchanged.
        /// </summary>
        private static void ProcessAutonyms(List<IPCamDescription> descList)
        {
            foreach (var camDesc in descList)
            {
                var autonym = IPCamAliases.GetAutonym((IPCamModelType) camDesc.Index);
                if (!autonym.HasValue)
                    continue;
                int autonymIndex = (int) autonym.Value;
                var autonymDesc = descList.FirstOrDefault(item => item.Index == autonymIndex);
                if(autonymDesc != null)
                    camDesc.CopyFromAutonym(autonymDesc);
            }
        }

	    private static bool CheckVersion(string path, Action<string> logError) {
			string file_ver;
			int ver;
		    try
		    {
                using (var reader = new XmlTextReader(path))
                {
                    // With no resolver set, external resources referenced by the document are not
                    // fetched while the version is read.
                    reader.XmlResolver = null;
                    reader.ReadToFollowing("ipcams");
                    file_ver = reader.GetAttribute("ver");
                }

            }
            catch(Exception ex)
		    {
                logError("Ошибка чтения файла ipcams.desc " + ex.Message);
		        return false;
            }
			// A missing or non-numeric version attribute fails the same way as a wrong number.
			if(!Int32.TryParse(file_ver, out ver) || ver != Ver) {
				logError("Неверный номер версии файла ipcams.desc. Работа возможна только с версией " + Ver);
				return false;
			}
			return true;
		}

        /// <summary>
        /// Any exception inside becomes a logged message and a null result, which Read filters out.
        /// A bad number, autonym or version string therefore drops only this camera.
        /// </summary>
        private static IPCamDescription CreateIPCamDescription(ipcams ipCams, cam camDesc, string brand, Action<string> logError)
        {
            try
            {
                int? index = GetInt(camDesc.Номер);
                if (index == null) {
                    throw new Exception("Ошибка чтения номера у камеры " + brand + " " + camDesc.Название);
                }
                index += IPCamDescriptionList.IPCamIndexOffset;

                // Runs when the autonym name matches no type in the file. The name is then parsed
                // as a model type and registered as the autonym of this camera's index. A name
                // that does not parse drops the camera.
                Action<cam> onInvalidAutonym = arg =>
                {
                    IPCamModelType autonymType;
                    if (!Enum.TryParse(arg.Autonym, out autonymType))
                    {
                        throw new Exception("Для камеры Номер = " + arg.Номер + " указан несуществующий автоним.");
                    }
                    IPCamAliases.AddAlias((IPCamModelType)index.Value, autonymType);
                };
                // Must run before any field is read, so that properties inherited at file level
                // are already present.
                CopyPropertiesFromAutonym(ipCams.types, camDesc, onInvalidAutonym);

                var mediaType = GetMediaType(camDesc.MediaType, logError);

                // A missing version means any version. A given one becomes a lower bound with no
                // upper bound, and a malformed one throws.
                Func<string, VersionsRange> createVersionsRange = str =>
                    str != null ? new VersionsRange(Version.Parse(str), null) : VersionsRange.Any;

                var ipCamDesc = new IPCamDescription()
                {
                    Index = index.Value,
                    Brand = brand,
                    DetectorNotifycation = GetDetectorNotifycation(mediaType),
                    IPPTZ = GetMediaType(camDesc.IPPTZ, logError),
                    MediaType = mediaType,
                    MediaTypeMJPEG = GetMediaType(camDesc.MediaTypeMJPEG, logError),
                    Name = camDesc.Название,
                    PortHTTP = GetInt(camDesc.PortHTTP),
                    PortRTSP = GetInt(camDesc.PortRTSP),
                    ServerVersion16 = createVersionsRange(camDesc.ServerVersion16),
                    ServerVersion17 = createVersionsRange(camDesc.ServerVersion17),
                    ServerVersion18 = createVersionsRange(camDesc.ServerVersion18),
                    Sound = GetBool(camDesc.Звук),
                    PortOnVif = GetInt(camDesc.PortOnVif),
                    URL = camDesc.URL,
                    URL2 = camDesc.URL2,
                    UrlMJPEG = camDesc.URLMJPEG,
                    UrlFixed = GetBool(camDesc.URLFixed) ?? false,
                    MaxInPins = GetInt(camDesc.MaxInPins) ?? 0,
                    MaxOutPins = GetInt(camDesc.MaxOutPins) ?? 0,
                    IsAnalytic = GetBool(camDesc.IsAnalytic) ?? false,
                    AudioSender = camDesc.AudioSender,
                    OnvifEventsUrl = camDesc.OnvifEventsUrl
                };

                RTSPTransportType transport;
                if (Enum.TryParse(camDesc.RTSPTransport, true, out transport))
                    ipCamDesc.RTSPTransport = transport;

                // The possible URL lists can also supply URL and URL2 when the file leaves them
                // empty.
                ProcessPossibleUrls(camDesc.urls, ref ipCamDesc.PossibleUrls, ref ipCamDesc.URL);
                ProcessPossibleUrls(camDesc.urls2, ref ipCamDesc.PossibleUrls2, ref ipCamDesc.URL2);

                if (null != camDesc.PTZBehavior)
                {
                    ipCamDesc.PTZBehavior = GetPTZBehavior(camDesc.PTZBehavior);
                }
                return ipCamDesc;
            }
            catch (Exception e)
            {
                logError("Ошибка обработки описания камеры \"" + camDesc.Название + "\": " + e.Message + ". Камера пропущена.");
                return null;
            }
        }

        private static void ProcessPossibleUrls(IEnumerable<url> urls, ref List<IPCamURLDescription> possibleUrls,
            ref string url)
        {
            // Without a list, the existing list and URL are left untouched.
            if(urls == null)
                return;
            possibleUrls = urls.Select(item => new IPCamURLDescription(item.value, item.desc, GetBool(item.Звук)))
                .ToList();
            // An explicit URL wins. Otherwise the first listed URL becomes the default, and an
            // empty list leaves the URL as it was.
            if(! String.IsNullOrEmpty(url))
                return;
            var first = possibleUrls.FirstOrDefault();
            if(first != null)
                url = first.URL;
        }

        private static bool? GetBool(String s) {
		    return String.IsNullOrEmpty(s) ? null : (bool?) true;
		}

		private static int? GetInt(String s) {
			int res;
			return Int32.TryParse(s, out res) ? (int?)res : null;
		}

		private static PTZBehaviorSettings GetPTZBehavior(camPTZBehavior ptzBehavior) {
			return new PTZBehaviorSettings {
				ContinuesPTZ = Boolean.TryParse(ptzBehavior.ContinuesPTZ.value, out var boolValue) && boolValue,
				ZoomSpeeds = GetSpeeds(ptzBehavior.ZoomSpeeds), ZoomIncrementInterval = GetIncrementInterval(ptzBehavior.ZoomSpeeds),
				PanTiltSpeeds = GetSpeeds(ptzBehavior.PanTiltSpeeds), PanTiltIncrementInterval = GetIncrementInterval(ptzBehavior.PanTiltSpeeds),
				FocusSpeeds = GetSpeeds(ptzBehavior.FocusSpeeds), FocusIncrementInterval = GetIncrementInterval(ptzBehavior.FocusSpeeds)
			};
		}

        private static int? GetIncrementInterval(camPTZBehaviorSpeeds speeds)
        {
            if (null == speeds) {
                return null;
            }
            return GetInt(speeds.interval);
        }

		private static int[] GetSpeeds(camPTZBehaviorSpeeds speeds) {
			// Entries that are not integers are dropped, so "10;x;20" gives [10, 20]. A missing
			// speeds element gives an empty array, never null.
			return ((null == speeds) ? null : speeds.value.Split(';').Select(s => GetInt(s)).Where(item => item.HasValue)
				.Select(item => item.Value).ToArray()) ?? new int[0];
		}

		internal static DetectorNotifycation GetDetectorNotifycation(IPCamMediaType? mediaType)
		{
			if(mediaType == IPCamMediaType.RTSP_TCP_NOTIFICATION)
				return DetectorNotifycation.TCP;
			if(mediaType == IPCamMediaType.RTSP_UDP_NOTIFICATION)
				return DetectorNotifycation.UDP;
			return DetectorNotifycation.Выкл;
		}

		/// <summary>
		/// Accepts an enum name or a number. A number is cast even if the enum defines no such
		/// value, and the other helpers then treat that value specially.
		/// </summary>
		internal static IPCamMediaType? GetMediaType(string mediaTypeString, Action<string> logError)
		{
			if(string.IsNullOrEmpty(mediaTypeString))
				return null;
			IPCamMediaType mediaType;
			if(!Enum.TryParse(mediaTypeString, out mediaType)) {
				int intMediaType;
				if(!int.TryParse(mediaTypeString, out intMediaType)) {
					logError("Чтение ipcams.desc. Задано некорректное значение MediaType: \"" + mediaTypeString + "\"");
					return null;
				}
				mediaType = (IPCamMediaType) intMediaType;
			}
			return mediaType;
		}

		/// <summary>
		/// Resolves the chain of autonyms first, recursing, so a deeper autonym's values flow
		/// through each level. It then copies, by reflection, every property that is still null on
		/// this camera.
		/// </summary>
		private static void CopyPropertiesFromAutonym(cam[] types, cam camDesc, Action<cam> onInvalidAutonym)
		{
			if(String.IsNullOrEmpty(camDesc.Autonym))
				return;
			var autonymA = types.FirstOrDefault(c => c.Название == camDesc.Autonym);
			if(autonymA == null) {
				onInvalidAutonym(camDesc);
				return;
			}
			CopyPropertiesFromAutonym(types, autonymA, onInvalidAutonym);
			foreach(PropertyInfo propInfo in camDesc.GetType().GetProperties()) {
				var value = propInfo.GetValue(camDesc, null);
				if(value == null) {
					value = propInfo.GetValue(autonymA, null);
					propInfo.SetValue(camDesc, value, null);
				}
			}
		}
	}
}
