/*
 * Declares an object's archive playback rights as a property that can be set.
 */
namespace ВидеоКлиент.Imp
{
	public interface IОбъектСПравамиНаАрхив
    {
        ПраваНаПросмотрАрхива Воспроизведение_Архива { get; set; }
	}
}
