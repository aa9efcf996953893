/*
 * Exposes two read-only calendars, НачалоДата and КонецДата, through getters.
 */
namespace ВидеоКлиент
{
	public interface IПанельЭкспорта
	{
        utils.IКалендарь НачалоДата { get; }
        utils.IКалендарь КонецДата { get; }
	}
}
