namespace ВидеоКлиент.Imp
{
    /// <summary>The "Зоны" item of a Dahua board: the alarm detector's field only (its threshold is the grade).</summary>
    public class РисованиеСвязкаDahua : РисованиеСвязка
    {
        public РисованиеСвязкаDahua(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }

        public override string ToString()
        {
            return "Тревога " + ДваДетектора.Тревога.Чувствительность + "%";
        }
    }
}
