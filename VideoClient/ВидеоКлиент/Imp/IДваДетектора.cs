/*
 * Declares a pair of detectors: one for motion and one for alarm.
 */
namespace ВидеоКлиент.Imp
{
    public interface IДваДетектора 
    {
        Детектор Движение { get; }
        Детектор Тревога { get; }
    }
}
