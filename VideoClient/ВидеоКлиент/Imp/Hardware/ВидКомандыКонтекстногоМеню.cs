namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// Places of the filter commands in the context menu of a group in the player.
	/// </summary>
	public enum ВидКомандыКонтекстногоМеню
	{
		КомандаВсё = 0,
		КомандаНичего = 1
	}
}
