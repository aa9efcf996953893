/*
 * Reports network load as a float, and whether it is a stub.
 */
namespace ПсевдоСервер.Imp
{
	public interface IСтатистикаЗагрузкиСети
	{
		float Загрузка { get; }
		bool IsStub { get; }
	}
}
