/*
 * Declares four int-backed enums for camera media types, audio codecs, camera models and stream
 * types.
 */
namespace ВидеоКлиент.utils
{
	public enum IPCamMediaType : int
	{
		/// <summary>
		/// Members without explicit values count up from zero, so Jpeg is 0 and
		/// HIK_VISION_DET_AUDIO is 7; inserting or reordering members shifts later values.
		/// </summary>
		Jpeg,
		MJpeg,
		AXIS_DET,
		IQeye,
		Garnelio_Vision,
		AXIS_AUDIO,
		AXIS_DET_AUDIO,
        HIK_VISION_DET_AUDIO
    }

	public enum AxisAudioCodecType : int
	{
		G711_uLaw,
		G726_24kbps,
		G726_32kbps,
		G726_40kbps
	}


	public enum IPCamModelType : int
	{
		Неизвестная_Jpeg,
		Неизвестная_MJpeg,
		AXIS_207,
		AXIS_223M,
		IQ_eye_702,
		AXIS_211M,
		Garnelio_Vision,
		AXIS_Поворотная,
		AXIS_206,
		AXIS_207MW,
        HikVision
	}

	public enum IPCameraStreamType : int
	{
		MJPEG,
		H264
	}
}
