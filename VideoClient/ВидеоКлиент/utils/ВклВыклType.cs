namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Implicit values 0 off and 1 on; keep the order.
	/// </summary>
	public enum ВклВыклType
	{
		Выкл,
		Вкл,
		/// <summary>
		/// Neither: a mixed state of several objects, or nothing to switch.
		/// </summary>
		UNKNOW = -1
	}
}
