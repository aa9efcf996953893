/*
 * Static checks that sort IPCamModelType values into vendor groups. IsCamWithSound accepts each
 * AXIS model from IsAXIS except AXIS_206, and also HikVision; IQ_eye_702 and Garnelio_Vision are
 * not accepted.
 */
namespace ВидеоКлиент.utils
{
	public class IPCamModelHelper
	{
		public static bool IsAXIS(IPCamModelType value)
		{
			return value == IPCamModelType.AXIS_207
				|| value == IPCamModelType.AXIS_223M
				|| value == IPCamModelType.AXIS_211M
				|| value == IPCamModelType.AXIS_Поворотная
				|| value == IPCamModelType.AXIS_206
				|| value == IPCamModelType.AXIS_207MW;
		}

		public static bool IsIQeye(IPCamModelType value)
		{
			return value == IPCamModelType.IQ_eye_702;
		}

		public static bool IsGarnelio(IPCamModelType value)
		{
			return value == IPCamModelType.Garnelio_Vision;
		}

		public static bool IsCamWithSound(IPCamModelType value)
		{
			return (IsAXIS(value) && value != IPCamModelType.AXIS_206)
				|| value == IPCamModelType.HikVision;
		}
	}
}
