namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Объект, зависимый от состава (камер и аудиовходов)
	/// </summary>
	public interface IКомпозитныйОбъект
	{
		/// <summary>
		/// The cameras and audio inputs this object is built from.
		/// </summary>
		object[] Объекты { get; }	
	}
}
