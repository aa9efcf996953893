/*
 * Declares an object's control rights as a property that can be set.
 */
namespace ВидеоКлиент.Imp
{
	public interface IОбъектСПравамиНаУправление
    {
        ПраваНаУправление ДоступНаУправление { get; set; }
	}
}
