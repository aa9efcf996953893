using System;
using System.Globalization;
using System.Linq;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The calibration of a PTZ camera (the zoom fit of ZoomCalculator), kept in the camera's
    /// settings as the server's dictionary names them: "ptz.control.maxzoom",
    /// "ptz.control.interpolation_vert", "ptz.control.interpolation_horiz" and the 2 x N
    /// coefficients in "ptz.control.calibration1" (';'-separated, invariant culture).
    /// </summary>
    public class ПараметрыПоворотнойКамеры
    {
        private const string КОЭФФИЦИЕНТЫ = "ptz.control.calibration1";
        private const string MAXZOOM = "ptz.control.maxzoom";
        private const string ВЕРТИКАЛЬ = "ptz.control.interpolation_vert";
        private const string ГОРИЗОНТАЛЬ = "ptz.control.interpolation_horiz";
        private readonly Видеовход камера;

        public ПараметрыПоворотнойКамеры(Видеовход камера)
        {
            this.камера = камера;
        }

        private static string строка(double x)
        {
            return x.ToString("R", CultureInfo.InvariantCulture);
        }

        private double число(string настройка)
        {
            double x;
            return double.TryParse(камера.получитьНастройку(настройка, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out x) ? x : double.NaN;
        }

        /// <summary>The stored calibration; Empty when none is stored or the record is cut.</summary>
        public ZoomCalculator.Калибровка Калибровка
        {
            get
            {
                string[] части = камера.получитьНастройку(КОЭФФИЦИЕНТЫ, "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                double maxZoom = число(MAXZOOM);
                if (части.Length < 2 || части.Length % 2 != 0 || double.IsNaN(maxZoom))
                    return ZoomCalculator.Калибровка.Empty;
                int ширина = части.Length / 2;
                var коэффициенты = new double[2, ширина];
                for (int i = 0; i < части.Length; i++)
                    if (!double.TryParse(части[i], NumberStyles.Float, CultureInfo.InvariantCulture, out коэффициенты[i / ширина, i % ширина]))
                        return ZoomCalculator.Калибровка.Empty;
                return new ZoomCalculator.Калибровка(коэффициенты, maxZoom,
                    камера.получитьНастройкуInt(ВЕРТИКАЛЬ), камера.получитьНастройкуInt(ГОРИЗОНТАЛЬ));
            }
        }

        /// <summary>Fits the zoom to the points and stores the result as the camera's calibration.</summary>
        public void записатьКалибровку(ТочкиКалибровки точки)
        {
            var calculator = new ZoomCalculator(точки);
            try
            {
                double[,] к = calculator.получитьКоэффициентыПреобразования();
                камера.изменитьНастройку(КОЭФФИЦИЕНТЫ, string.Join(";", к.Cast<double>().Select(строка)));
                камера.изменитьНастройку(MAXZOOM, строка(точки.MaxZoom));
                // ZoomCalculator(Калибровка) hands the "vertical" code to the width resolver, which
                // the calculator reports as the horizontal one: stored crosswise so it reads back the same.
                камера.изменитьНастройку(ВЕРТИКАЛЬ, calculator.КодАлгоритмаИнтерполяцииПоГоризонтали);
                камера.изменитьНастройку(ГОРИЗОНТАЛЬ, calculator.КодАлгоритмаИнтерполяцииПоВертикали);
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
