namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Object with an on/off state.
	/// </summary>
	public interface IОбъектССостоянием
	{
		///<summary>
		///Состояние работы вкл/выкл работа/останов
		///</summary>
        utils.ВклВыклType Состояние { get; }
    }
}
