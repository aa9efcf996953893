namespace ptz
{
	public class PTZHelper
	{
		public PTZHelper()
		{
		}
		
		// время ожидания после отправки команды
		public const int waitingAfterCommandTime = 250000; // 0.25 sec
		// кол-во раз отправки команды
		public const int sendCoutCommand = 1;
		// кол-во успешных ответов камеры при подтверждении корректности собственно отправленной на камеру команды
		public const int repeatCountSuccessDefault = 2;
		// параметры для "научения" протоколов
		public const double multipierDefault = 1;
		
		// общие константы камер
		public const uint MAX_OPTICAL_ZOOM   = 18;
		public const uint MAX_OPT_Z_POSITION = 16384;
		public const int defaultZoom = 1;

		public static bool parse_command_preset2(IPTZ protocol, string value, ref int address, ref int preset_no) {
			if (protocol == null)
				return false;
			try
			{
				return protocol.parse_command_preset(value, ref address, ref preset_no);
			}
			catch
			{}
			return false;
		}


	}
}
