using System;
using System.Globalization;
using System.Linq;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The calibration of a PTZ camera (the zoom fit of ZoomCalculator), kept in the camera's
    /// setting "ptz.calibration": max zoom, the two algorithm codes, then the 2x3 coefficients,
    /// separated by ';' in invariant culture.
    /// </summary>
    public class ПараметрыПоворотнойКамеры
    {
        private const string НАСТРОЙКА = "ptz.calibration";
        private readonly Видеовход камера;

        public ПараметрыПоворотнойКамеры(Видеовход камера)
        {
            this.камера = камера;
        }

        /// <summary>The stored calibration; Empty when none is stored or the record is cut.</summary>
        public ZoomCalculator.Калибровка Калибровка
        {
            get
            {
                string[] части = камера.получитьНастройку(НАСТРОЙКА, "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                double[] числа = new double[части.Length];
                for (int i = 0; i < части.Length; i++)
                    if (!double.TryParse(части[i], NumberStyles.Float, CultureInfo.InvariantCulture, out числа[i]))
                        return ZoomCalculator.Калибровка.Empty;
                if (числа.Length < 5 || (числа.Length - 3) % 2 != 0)
                    return ZoomCalculator.Калибровка.Empty;
                int ширина = (числа.Length - 3) / 2;
                var коэффициенты = new double[2, ширина];
                for (int j = 0; j < 2; j++)
                    for (int i = 0; i < ширина; i++)
                        коэффициенты[j, i] = числа[3 + j * ширина + i];
                return new ZoomCalculator.Калибровка(коэффициенты, числа[0], (int)числа[1], (int)числа[2]);
            }
        }

        /// <summary>Fits the zoom to the points and stores the result as the camera's calibration.</summary>
        public void записатьКалибровку(ТочкиКалибровки точки)
        {
            var calculator = new ZoomCalculator(точки);
            try
            {
                double[,] к = calculator.получитьКоэффициентыПреобразования();
                // ZoomCalculator(Калибровка) hands the "vertical" code to the width resolver, which
                // the calculator reports as the horizontal one: stored crosswise so it reads back the same.
                var числа = new double[] { точки.MaxZoom, calculator.КодАлгоритмаИнтерполяцииПоГоризонтали, calculator.КодАлгоритмаИнтерполяцииПоВертикали }
                    .Concat(к.Cast<double>());
                камера.изменитьНастройку(НАСТРОЙКА, string.Join(";", числа.Select(ч => ч.ToString("R", CultureInfo.InvariantCulture))));
            }
            finally
            {
                calculator.Dispose();
            }
        }

        public override string ToString()
        {
            return Калибровка.IsEmpty ? "<не задана>" : "Задана";
        }
    }
}
