/*
 * Holds the settings of one camera model as read from the descriptions file. It answers from them
 * which server versions support the model, which stream URL to use with or without sound, and
 * whether the camera has sound. An alias model is completed by CopyFromAutonym, which fills every
 * field the alias left unset from its autonym's description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commonUtils;

namespace vi
{
	public class IPCamDescription
	{
		public int Index;
		public string Brand;
		public string Name;
		public IPCamMediaType? IPPTZ;
		public IPCamMediaType? MediaType;
		public IPCamMediaType? MediaTypeMJPEG;
		public string URL;
		public string URL2;
		public int? PortHTTP;
		public VersionsRange ServerVersion16;
		public VersionsRange ServerVersion17;
		public VersionsRange ServerVersion18;
		public int? PortRTSP;
		public string UrlMJPEG;
		public PTZBehaviorSettings PTZBehavior;
		public bool UrlFixed;
		public int? PortOnVif;
		public int MaxInPins;
		public int MaxOutPins;
		public DetectorNotifycation DetectorNotifycation;
		public RTSPTransportType? RTSPTransport;
		public bool IsAnalytic;
		public string AudioSender;
		public string OnvifEventsUrl;
		public bool? Sound;
		public List<IPCamURLDescription> PossibleUrls;
		public List<IPCamURLDescription> PossibleUrls2;

        public bool IsRTSP_H264
        {
            get
            {
                return true;
            }
        }

        public bool IsCamWithSound
        {
            get
            {
                // An explicit Sound value wins. Otherwise the camera counts as having sound only
                // if some possible URL is marked with sound.
                return Sound ?? (PossibleUrls != null && PossibleUrls.Any(d => d.Sound == true));
            }
        }

		public bool Supported(ВерсияСервера version)
		{
			// Branch 18 is checked before branch 17, and any other version is checked against the
			// 16 range.
			if(version.Branch18)
				return version.InRange(ServerVersion18);
			if(version.Branch17)
				return version.InRange(ServerVersion17);
			return version.InRange(ServerVersion16);
		}

		public string GetURL(bool soundEnabled)
		{
			if(PossibleUrls != null)
			{
				// An entry whose Sound is null counts as silent. With soundEnabled false, such an
				// entry matches. If no entry matches, the single URL is used.
				var found = PossibleUrls.FirstOrDefault(urlDesc => (urlDesc.Sound ?? false) == soundEnabled);
				if(found != null)
					return found.URL;
			}
			return URL;
		}

		public string GetURL2(bool soundEnabled)
		{
			if(PossibleUrls2 != null)
			{
				var found = PossibleUrls2.FirstOrDefault(urlDesc => (urlDesc.Sound ?? false) == soundEnabled);
				if(found != null)
					return found.URL;
			}
			return URL2;
		}

		/// <summary>
		/// Copies only fields this description left null (or zero for pin counts). Values set on
		/// the alias win. Lists and the PTZ settings object are shared by reference with the
		/// autonym.
		/// </summary>
		public void CopyFromAutonym(IPCamDescription autonymDesc)
		{
			if(URL == null)
				URL = autonymDesc.URL;
			if(URL2 == null)
				URL2 = autonymDesc.URL2;
			if(PossibleUrls == null)
				PossibleUrls = autonymDesc.PossibleUrls;
			if(PossibleUrls2 == null)
				PossibleUrls2 = autonymDesc.PossibleUrls2;
			if(Sound == null)
				Sound = autonymDesc.Sound;
			if(IPPTZ == null)
				IPPTZ = autonymDesc.IPPTZ;
			if(MediaType == null)
			{
				MediaType = autonymDesc.MediaType;
				// The detector notification is recomputed only when the media type is inherited.
				// An own media type keeps the notification computed when it was read.
				DetectorNotifycation = IPCamDescriptionsReader.GetDetectorNotifycation(MediaType);
			}
			if(PortHTTP == null)
				PortHTTP = autonymDesc.PortHTTP;
			if(ServerVersion16 == null)
				ServerVersion16 = autonymDesc.ServerVersion16;
			if(ServerVersion17 == null)
				ServerVersion17 = autonymDesc.ServerVersion17;
			if(ServerVersion18 == null)
				ServerVersion18 = autonymDesc.ServerVersion18;
			if(PortRTSP == null)
				PortRTSP = autonymDesc.PortRTSP;
			if(UrlMJPEG == null)
				UrlMJPEG = autonymDesc.UrlMJPEG;
			if(PTZBehavior == null)
				PTZBehavior = autonymDesc.PTZBehavior;
			// Stays true only when both the alias and the autonym have it set.
			UrlFixed = UrlFixed && autonymDesc.UrlFixed;
			if(PortOnVif == null)
				PortOnVif = autonymDesc.PortOnVif;
			if(MediaTypeMJPEG == null)
				MediaTypeMJPEG = autonymDesc.MediaTypeMJPEG;
			// Zero is treated as unset, so an alias cannot declare zero pins while its autonym has
			// some.
			if(MaxInPins == 0)
				MaxInPins = autonymDesc.MaxInPins;
			if(MaxOutPins == 0)
				MaxOutPins = autonymDesc.MaxOutPins;
			if(RTSPTransport == null)
				RTSPTransport = autonymDesc.RTSPTransport;
			IsAnalytic = IsAnalytic && autonymDesc.IsAnalytic;
			if(AudioSender == null)
				AudioSender = autonymDesc.AudioSender;
			if(OnvifEventsUrl == null)
				OnvifEventsUrl = autonymDesc.OnvifEventsUrl;
		}
	}
}
