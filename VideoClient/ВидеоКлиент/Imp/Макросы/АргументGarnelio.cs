namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// The value of a macro's command to a Garnelio camera: the camera command, the parameter it
	/// reads or sets and the parameter's value.
	/// </summary>
	public struct АргументGarnelio
	{
		public packetParser.AVCAM_CMD cmd;
		public GARNELIO_CAM_PARAMETER camParam;
		public ulong paramValue;

		public АргументGarnelio(packetParser.AVCAM_CMD cmd, GARNELIO_CAM_PARAMETER camParam, ulong paramValue)
		{
			this.cmd = cmd;
			this.camParam = camParam;
			this.paramValue = paramValue;
		}
	}
}
