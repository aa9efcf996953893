namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// An input contact of an ADAM module.
	/// </summary>
	public interface IInPin : IPin
	{
	}
}
