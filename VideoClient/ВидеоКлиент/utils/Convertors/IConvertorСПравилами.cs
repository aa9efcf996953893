/*
 * Converter contract exposing one parameterless method, ОтменитьПравила.
 */
namespace ВидеоКлиент.utils.Convertors
{
	public interface IConvertorСПравилами
	{
		void ОтменитьПравила();
	}
}
