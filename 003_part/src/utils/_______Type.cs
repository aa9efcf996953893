namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Implicit values 0 off and 1 on; keep the order.
	/// </summary>
	public enum ВклВыклType
	{
		Выкл,
		Вкл
	}
}
