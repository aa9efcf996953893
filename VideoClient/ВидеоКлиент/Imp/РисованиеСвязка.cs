namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The "Зоны" item of a work mode's detectors: binds the two detectors to the editing of their
    /// field in the camera's cell.
    /// </summary>
    public class РисованиеСвязка
    {
        private readonly ДваДетектора дваДетектора;

        public РисованиеСвязка(ДваДетектора дваДетектора)
        {
            this.дваДетектора = дваДетектора;
        }

        public ДваДетектора ДваДетектора
        {
            get { return дваДетектора; }
        }

        public override string ToString()
        {
            return "Тревога " + дваДетектора.Тревога.Чувствительность + "%, движение " + дваДетектора.Движение.Чувствительность + "%";
        }
    }
}
