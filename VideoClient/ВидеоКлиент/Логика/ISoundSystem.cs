/*
 * Plays a sound named by a string, or the default sound.
 */
namespace ВидеоКлиент.Логика
{
    public interface ISoundSystem
    {
        void Play(string sound);
        void PlayDefault();
    }
}
