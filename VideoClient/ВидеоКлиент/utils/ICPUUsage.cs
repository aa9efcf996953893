namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Отражает загруженность процессора
	/// </summary>
	public interface ICPUUsage
	{
		/// <summary>
		///  Возвращает значение загруженности процессора
		/// </summary>
		float Usage {get;}
	}
}
