namespace ВидеоКлиент
{
	/// <summary>
	/// The value of a macro's PTZ command: the preset position, how long the camera stays locked
	/// there and the command's priority.
	/// </summary>
	public class АргументPTZ
	{
		public АргументPTZ(int позиция, int блокировка, int приоритет)
		{
			Позиция = позиция;
			Блокировка = блокировка;
			Приоритет = приоритет;
		}

		public int Позиция { get; private set; }

		public int Блокировка { get; private set; }

		public int Приоритет { get; private set; }
	}
}
