using vi;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Object identified by a source marker.
	/// </summary>
	public interface IОбъектСМаркером
	{
		///<summary>
		/// Маркер объекта.
		///</summary>
		МаркерИсточника Маркер { get; }
	}
}
