namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// An output contact (relay) of an ADAM module.
	/// </summary>
	public interface IOutPin : IPin
	{
	}
}
