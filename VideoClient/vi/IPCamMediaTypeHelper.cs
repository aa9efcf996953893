/*
 * Classifies camera media types into behaviour groups: detector, PTZ, RTSP stream, HTTP detection,
 * ONVIF and fixed HTTP port. The description-aware overloads first compare the value with the
 * camera's own MediaType and MediaTypeMJPEG, then fall back to fixed lists. Values the enum does
 * not define, such as numbers read from the descriptions file, count as RTSP with detection.
 */
using System;

namespace vi
{
	public static class IPCamMediaTypeHelper
	{
		public static bool IsOnvifPullPoint(this IPCamMediaType value)
		{
			return value == IPCamMediaType.OnvifPullPoint ||
				value == IPCamMediaType.OnvifRelaysOnly;
		}

		public static bool IsDetector(this IPCamMediaType value)
		{
			// Every value outside this exclusion list counts as a detector, including values the
			// enum does not define.
			return value != IPCamMediaType.NONE
				&& value != IPCamMediaType.MJpeg
				&& value != IPCamMediaType.RTSP_H264
				&& value != IPCamMediaType.SAMSUNG_MJPEG
				&& value != IPCamMediaType.SAMSUNG_RTSP_ANALITICS
				&& value != IPCamMediaType.AXIS_AUDIO
				&& !value.IsAdam();
		}

		public static bool IsPTZ_On(this IPCamMediaType value)
		{
			// The relays-only pull point is excluded because it carries no PTZ.
			return value != IPCamMediaType.NONE && value != IPCamMediaType.OnvifRelaysOnly;
		}

		public static bool IsPTZ_Explicit(this IPCamMediaType value)
		{
			// Relies on the numeric order of the enum: every member valued above MJpeg counts as
			// explicit PTZ.
			return value > IPCamMediaType.MJpeg;
		}

		public static bool IsRTSP_H264(this IPCamMediaType value, IPCamDescription desc)
		{
			// The checks run in order. ADAM is never RTSP, and with a description the intercom
			// type and the camera's main media type are RTSP, while its MJPEG media type is not.
			// Only after these does the fixed list apply.
			if(value.IsAdam())
				return false;
			if (desc != null)
			{
                if(value == IPCamMediaType.TVTIntercom)
			        return true;
                
				if(value == desc.MediaType)
					return true;
				if(value == desc.MediaTypeMJPEG)
					return false;
			}
			return value == IPCamMediaType.RTSP_UDP_NOTIFICATION
			       || value == IPCamMediaType.RTSP_TCP_NOTIFICATION
			       || value == IPCamMediaType.RTSP_H264
				|| value == IPCamMediaType.RTSP_H264_Dynacolor_DET
			       || value == IPCamMediaType.RTSP_H264_AXIS_DET
			       || value == IPCamMediaType.RTSP_HIK_VISION_MPX_DET
			       || value == IPCamMediaType.BewardN_H264_DET_AUDIO
			       || value == IPCamMediaType.MicroDigital_H264_DET_AUDIO
			       || value == IPCamMediaType.BrickCom_DET_AUDIO
			       || value == IPCamMediaType.Panas_WV_DET_AUDIO
			       || value == IPCamMediaType.ACTi_TCM_DET_AUDIO
			       || value == IPCamMediaType.HUNT_DET_AUDIO
			       || value == IPCamMediaType.HUNT_DET_AUDIO_GPIO
			       || value == IPCamMediaType.Sunell_DET_AUDIO
			       || value == IPCamMediaType.Etrovision_DET_AUDIO
			       || value == IPCamMediaType.Sony_DET_AUDIO
			       || value == IPCamMediaType.NEVIOHD_DET_AUDIO
			       || value == IPCamMediaType.SURVEON_DET_AUDIO
			       || value == IPCamMediaType.Dahua_DET_AUDIO
			       || value == IPCamMediaType.SAMSUNG_RTSP_DET_AUDIO
			       || value == IPCamMediaType.AVTECH_DET_AUDIO
			       || value == IPCamMediaType.NOVUS_DET_AUDIO
			       || value == IPCamMediaType.SMARTTEC_OPTi_DET_AUDIO
			       || value == IPCamMediaType.SAMSUNG_RTSP_ANALITICS
			       || value == IPCamMediaType.ONVIF
				|| value == IPCamMediaType.ZENRORIX_REGISTRATOR
				|| value == IPCamMediaType.Genetec_ANALITICS
				|| value == IPCamMediaType.BEWARD_Analytics
                || value == IPCamMediaType.TopView2_Analytics
                || IsOnvifPullPoint(value)
			       || !Enum.IsDefined(typeof(IPCamMediaType), value);
		}

		public static bool IsRTSP_H264_DET(IPCamMediaType value)
		{
			// Unlike IsRTSP_H264, this list leaves out the plain RTSP_H264 and ONVIF types, which
			// carry no detection, and adds the TVT types.
			return value == IPCamMediaType.RTSP_UDP_NOTIFICATION
			       || value == IPCamMediaType.RTSP_TCP_NOTIFICATION
			       || value == IPCamMediaType.RTSP_H264_Dynacolor_DET
			       || value == IPCamMediaType.RTSP_H264_AXIS_DET
			       || value == IPCamMediaType.RTSP_HIK_VISION_MPX_DET
			       || value == IPCamMediaType.BewardN_H264_DET_AUDIO
			       || value == IPCamMediaType.MicroDigital_H264_DET_AUDIO
			       || value == IPCamMediaType.BrickCom_DET_AUDIO
			       || value == IPCamMediaType.Panas_WV_DET_AUDIO
			       || value == IPCamMediaType.ACTi_TCM_DET_AUDIO
			       || value == IPCamMediaType.HUNT_DET_AUDIO
			       || value == IPCamMediaType.HUNT_DET_AUDIO_GPIO
			       || value == IPCamMediaType.Sunell_DET_AUDIO
			       || value == IPCamMediaType.Etrovision_DET_AUDIO
			       || value == IPCamMediaType.Sony_DET_AUDIO
			       || value == IPCamMediaType.NEVIOHD_DET_AUDIO
			       || value == IPCamMediaType.SURVEON_DET_AUDIO
			       || value == IPCamMediaType.Dahua_DET_AUDIO
			       || value == IPCamMediaType.SAMSUNG_RTSP_DET_AUDIO
			       || value == IPCamMediaType.AVTECH_DET_AUDIO
			       || value == IPCamMediaType.NOVUS_DET_AUDIO
			       || value == IPCamMediaType.SMARTTEC_OPTi_DET_AUDIO
			       || value == IPCamMediaType.SAMSUNG_RTSP_ANALITICS
			       || value == IPCamMediaType.ZENRORIX_REGISTRATOR
			       || value == IPCamMediaType.Genetec_ANALITICS
			       || value == IPCamMediaType.BEWARD_Analytics
			       || value == IPCamMediaType.TopView2_Analytics
			       || IsOnvifPullPoint(value)
				|| value == IPCamMediaType.TVT
                || value == IPCamMediaType.TVTIntercom
                || !Enum.IsDefined(typeof(IPCamMediaType), value);
		}

		public static bool IsHTTP_DET(this IPCamMediaType value, IPCamDescription desc)
		{
		    if(desc != null)
		    {
		        // The camera's main media type is never HTTP detection. Its MJPEG type counts as
		        // HTTP detection when it is undefined in the enum or appears in the fixed list.
		        if (value == desc.MediaType)
		            return false;
                if(value == desc.MediaTypeMJPEG)
                    return Enum.IsDefined(typeof(IPCamMediaType), value) ? value.IsHTTP_DET() : true;
            }
			return value.IsHTTP_DET();
		}

		private static bool IsHTTP_DET(this IPCamMediaType value)
		{
			return value == IPCamMediaType.BEVARD_N_MJPEG_DET
				   || value == IPCamMediaType.Dynacolor_mgpeg_DET
				   || value == IPCamMediaType.Etrovision_MJPEG_DET
				   || value == IPCamMediaType.D_Link_MJPEG_DET
				   || value == IPCamMediaType.DAHUA_MJPEG_DET;
		}

		public static bool IsPortHttpFixed80(IPCamMediaType mediaType)
	    {
	        // The listed types report that their HTTP port is fixed at 80.
	        switch(mediaType) {
	            case IPCamMediaType.MicroDigital_H264_DET_AUDIO:
	            case IPCamMediaType.Panas_WV_DET_AUDIO:
	            case IPCamMediaType.Etrovision_DET_AUDIO:
	                return true;
	        }
	        return false;
	    }

	    public static bool IsAdam(this IPCamMediaType mediaType)
	    {
	        return mediaType == IPCamMediaType.ADAM;
	    }

        public static bool IsKindOfOnvif(this IPCamMediaType mediaType)
        {
            // Covers plain ONVIF and both pull-point variants.
            return mediaType == IPCamMediaType.ONVIF || IsOnvifPullPoint(mediaType);
        }

        public static bool IsOnvifPTZ(this IPCamMediaType mediaType)
        {
            // Unlike IsKindOfOnvif, this leaves out the relays-only variant.
            return mediaType == IPCamMediaType.ONVIF || mediaType == IPCamMediaType.OnvifPullPoint;
        }
    }
}
