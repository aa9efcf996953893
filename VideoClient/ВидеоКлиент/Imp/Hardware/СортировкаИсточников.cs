namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// Image indices (Отображение) of the pin groups of an ADAM module in the tree.
	/// </summary>
	public enum СортировкаИсточников
	{
		Входы = 15,
		Выходы = 16
	}
}
