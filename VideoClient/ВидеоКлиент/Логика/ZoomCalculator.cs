/*
 * Converts the angular span a PTZ camera must cover into a zoom factor, using one angle-to-zoom
 * fit per axis held in native memory. Each axis is handled by a private ZoomResolver, which owns
 * an IntPtr coefficient block from MinSquareDLL and the interpolation algorithm code it belongs
 * to. A ZoomCalculator is built either from raw calibration points, where the native least-squares
 * fit also picks the algorithm code, or from a stored Калибровка whose 2×3 matrix seeds the
 * coefficients directly. получитьКоэффициентыПреобразования returns the same layout, so fitted
 * results can be saved and restored. Dispose releases both native blocks.
 */
using System;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Вычисляет значения zoom по заданным начальным данным.
    /// </summary>
    public class ZoomCalculator
    {
        #region ZoomResolver

        /// <summary>
        /// Wraps one native angle-to-zoom transform. coeffPreobr stays IntPtr.Zero until
        /// InicZoomParam or SetCoeff succeeds, and every native call passes algoritmNo so the
        /// library knows which algorithm the block belongs to.
        /// </summary>
        private class ZoomResolver
        {
            #region Открытые методы
            unsafe public void InicZoomParam(ZoomValues values)
            {
                // Fewer than three zoom samples are rejected before any native call. The angle
                // array has to be at least as long as the zoom array, because pointsCount is taken
                // from zoom.
                if (values.zoom.Length < 3)
                {
                    throw new Exception("Недостаточно точек для нахождения преобразования.");
                }
                MinSquareImport.ErrorCodes errorCode;
                // fixed pins both arrays, so the raw pointers placed in the struct stay valid
                // while FindZoomCoeff runs; they must not be kept after this block.
                fixed (double* angleFixed = values.angle, zoomFixed = values.zoom)
                {
                    MinSquareImport.ZoomValues_unsafe zoomValues;
                    
                    zoomValues.angle = angleFixed;
                    zoomValues.zoom = zoomFixed;
                    zoomValues.pointsCount = values.zoom.Length;

                    // On success the native fit writes both the coefficient handle and the
                    // algorithm code it chose, replacing the code passed to the constructor.
                    errorCode = MinSquareImport.FindZoomCoeff(zoomValues, out coeffPreobr, out algoritmNo);
                }
                if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
                {
                    throw new PtzCalcException("Не найдены коэффициенты преобразования ({0}).", errorCode);
                }
            }

            /// <summary>
            ///  Пересчитывает angle в zoom
            /// </summary>
            public void SolveZoom(double angle, out double zoom)
            {
                // The sign of the angle is dropped because the fit is built from absolute
                // calibration angles in вычислитьКоэффициентыПреобразования.
                MinSquareImport.ErrorCodes errorCode = MinSquareImport.GetNewZoom(ref coeffPreobr, Math.Abs(angle), out zoom, algoritmNo);
                if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
                {
                    throw new PtzCalcException("Ошибка вычисления увеличения: {0}. Проверьте калибровку камеры.", errorCode);
                }
            }

            public void Dispose()
            {
                // Frees only when a block was allocated, so disposing a resolver that was never
                // initialised does nothing.
                if (coeffPreobr != IntPtr.Zero)
                {
                    MinSquareImport.FreeMemoryZoomCalc(ref coeffPreobr, algoritmNo);
                }
            }

            public void SetCoeff(double a1, double a2, double a3)
            {
                // Releases any existing block first so that re-seeding does not leak the earlier
                // allocation; the new block uses the algorithm code given at construction.
                Dispose();
                MinSquareImport.ErrorCodes errorCode = MinSquareImport.InicializeCoeff(ref coeffPreobr, a1, a2, a3, algoritmNo);
                if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
                {
                    throw new PtzCalcException( errorCode );
                }
            }

            public void GetCoeff(ref double a1, ref double a2, ref double a3)
            {
                // Reads the three coefficients of the current block back into the caller's
                // variables; they are only meaningful after a successful fit or SetCoeff.
                MinSquareImport.GetCoeff(ref coeffPreobr, ref a1, ref a2, ref a3, algoritmNo);
            }
            #endregion
            #region Открытые свойства

            public int AlgoritmNo
            {
                get { return algoritmNo; }
            }

            #endregion

            #region Открытые типы
            /// <summary>
            /// Paired samples: angle[k] goes with zoom[k], since both arrays are passed to the fit
            /// with one shared point count.
            /// </summary>
            public struct ZoomValues
            {
                public double[] angle;
                public double[] zoom;
            }
            #endregion

            #region Закрытые методы
            /// <summary>
            /// Инициализирует расчетчик.
            /// </summary>
            /// <param name="algoritmNo">Код алгоритма интерполяции.</param>        
            public ZoomResolver(int algoritmNo) 
            {
                this.algoritmNo = algoritmNo;
            }
            #endregion
            #region Закрытые поля
            /// <summary>
            /// код алгоритма интерполяции
            /// </summary>
            private int algoritmNo;

            /// <summary>
            /// Преобразование
            /// </summary>
            private IntPtr coeffPreobr = IntPtr.Zero;
            #endregion
        }//End class ZoomResolver
        #endregion

        #region Открытые поля
        #region Класс Калибровка
        /// <summary>
        /// Класс для хранения параметров управляемой камеры (в терминах класса ZoomCalculator).
        /// </summary>
        public class Калибровка
        {
            #region Открытые поля
            /// <summary>
            /// Коэффициенты для интерполяции по углу.
            /// </summary>
            public double[,] коэффициенты;
            /// <summary>
            /// Upper bound applied to every computed zoom; ZoomCalculator.SolveZoom fixes the lower
            /// bound at 1.
            /// </summary>
            public double maxZoom;
            public int кодАлгоритмаИнтерполяцииПоВертикали;
            public int кодАлгоритмаИнтерполяцииПоГоризонтали;
            #endregion
            #region Открытые свойства
            public bool IsEmpty
            {
                // True only for a 0×0 matrix, as in Empty.
                get { return коэффициенты.Length == 0; }
            }
            #endregion
            #region Открытые поля
            /// <summary>
            /// Shared instance with a 0×0 matrix and maxZoom 1; the ZoomCalculator constructor
            /// rejects it with ArgumentException.
            /// </summary>
            public static readonly Калибровка Empty = new Калибровка();
            #endregion
            #region Открытые методы
            /// <summary>
            /// Value equality requires several matches. maxZoom and both algorithm codes must
            /// match, the matrices must have the same dimensions, and every element must be exactly
            /// equal as a double. Two fits that differ in the last bit therefore compare unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                Калибровка otherКалибровка = obj as Калибровка;
                if (otherКалибровка == null)
                {
                    return false;
                }
                if (maxZoom != otherКалибровка.maxZoom)
                {
                    return false;
                }
                if (кодАлгоритмаИнтерполяцииПоВертикали != otherКалибровка.кодАлгоритмаИнтерполяцииПоВертикали ||
                    кодАлгоритмаИнтерполяцииПоГоризонтали != otherКалибровка.кодАлгоритмаИнтерполяцииПоГоризонтали)
                {
                    return false;
                }
                int height = коэффициенты.GetLength(0);
                int width = коэффициенты.GetLength(1);
                if (otherКалибровка.коэффициенты.GetLength(0) != height ||
                    otherКалибровка.коэффициенты.GetLength(1) != width)
                {
                    return false;
                }
                for (int j = 0; j < height; ++j)
                {
                    for (int i = 0; i < width; ++i)
                    {
                        if (коэффициенты[j, i] != otherКалибровка.коэффициенты[j, i])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            public override int GetHashCode()
            {
                // Combines the scalar fields and every matrix element with XOR, so objects that
                // are equal under Equals always get the same hash; element order does not change
                // the result.
                int result = maxZoom.GetHashCode() ^ кодАлгоритмаИнтерполяцииПоВертикали.GetHashCode() ^ кодАлгоритмаИнтерполяцииПоГоризонтали.GetHashCode();
                int height = коэффициенты.GetLength(0);
                int width = коэффициенты.GetLength(1);
                for (int j = 0; j < height; ++j)
                {
                    for (int i = 0; i < width; ++i)
                    {
                        result ^= коэффициенты[j, i].GetHashCode();
                    }
                }
                return result;
            }
            #endregion
            #region Закрытые методы
            /// <summary>
            /// Used only for Empty; other instances get their matrix through the public
            /// constructor.
            /// </summary>
            private Калибровка()
            {
                коэффициенты = new double[0, 0];
                maxZoom = 1;
            }

            public Калибровка(double[,] коэффициенты, double maxZoom, int кодАлгоритмаИнтерполяцииПоВертикали, int кодАлгоритмаИнтерполяцииПоГоризонтали)
            {
                // The array is stored by reference, not copied, so later changes to the caller's
                // array change this calibration, its equality and its hash.
                this.коэффициенты = коэффициенты;
                this.maxZoom = maxZoom;
                this.кодАлгоритмаИнтерполяцииПоВертикали = кодАлгоритмаИнтерполяцииПоВертикали;
                this.кодАлгоритмаИнтерполяцииПоГоризонтали = кодАлгоритмаИнтерполяцииПоГоризонтали;
            }
            #endregion
        }//End class Калибровка
        #endregion
        #endregion

        #region Закрытые поля
        private double maxZoom;
        private ZoomResolver zoomResolverWidth;
        private ZoomResolver zoomResolverHeight;
        #endregion

        #region Открытые свойства
        public int КодАлгоритмаИнтерполяцииПоВертикали
        {
            get { return zoomResolverHeight.AlgoritmNo; }
        }

        public int КодАлгоритмаИнтерполяцииПоГоризонтали
        {
            get { return zoomResolverWidth.AlgoritmNo; }
        }
        #endregion
        #region Закрытые методы
        /// <summary>
        /// Creates both resolvers with the given algorithm codes but allocates no native memory;
        /// the public constructors then fit or seed the coefficients.
        /// </summary>
        protected ZoomCalculator( double maxZoom, int algoritmNoVert, int algoritmNoHoriz )
        {
            this.maxZoom = maxZoom;
            zoomResolverWidth = new ZoomResolver(algoritmNoVert);
            zoomResolverHeight = new ZoomResolver(algoritmNoHoriz);
        }
        #endregion
        #region Открытые методы
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="точкиКалибровки">Точки калибровки камеры.</param>
        public ZoomCalculator(ВидеоКлиент.Imp.ТочкиКалибровки точкиКалибровки)
            : this(точкиКалибровки.MaxZoom, 0, 0)
        {
            // Runs the native fit immediately, which overwrites the 0 algorithm codes passed
            // above; a fit failure throws out of the constructor.
            вычислитьКоэффициентыПреобразования(точкиКалибровки);
        }

        public ZoomCalculator(Калибровка калибровка)
            : this(калибровка.maxZoom, калибровка.кодАлгоритмаИнтерполяцииПоВертикали, калибровка.кодАлгоритмаИнтерполяцииПоГоризонтали)
        {
            // Empty calibrations are refused before any native allocation.
            if (калибровка.IsEmpty)
            {
                throw new ArgumentException("Не заданы параметры управляемой камеры.");
            }

            // Row 0 seeds the horizontal (width) resolver and row 1 the vertical (height)
            // resolver, so the matrix must be at least 2×3. A smaller matrix fails with
            // IndexOutOfRangeException, which the catch below reports as ArgumentException
            // carrying the original message.
            double[,] коэффициенты = калибровка.коэффициенты;
            try
            {
                zoomResolverWidth.SetCoeff(коэффициенты[0, 0], коэффициенты[0, 1], коэффициенты[0, 2]);
                zoomResolverHeight.SetCoeff(коэффициенты[1, 0], коэффициенты[1, 1], коэффициенты[1, 2]);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Параметры управляемой камеры некорректны: " + e.Message);
            }
        }

        public void Dispose()
        {
            // Frees the native coefficient block of each axis.
            zoomResolverWidth.Dispose();
            zoomResolverHeight.Dispose();
        }

        /// <summary>
        /// Рассчитывает новый zoom.
        /// </summary>
        /// <param name="уголПоГоризонталиВГрадусах">Угол в градусах, на который нужно повернуть камеру по горизонтали.</param>
        /// <param name="уголПоВертикалиВГрадусах">Угол в градусах, на который нужно повернуть камеру по вертикали.</param>
        /// <returns>Новый zoom (коэффициент увеличения).</returns>
        public double SolveZoom(double уголПоГоризонталиВГрадусах, double уголПоВертикалиВГрадусах)
        {
            double zoomWidth, zoomHeight;

            // Each axis is solved independently; a native error on either one throws
            // PtzCalcException before any result is returned.
            zoomResolverWidth.SolveZoom(уголПоГоризонталиВГрадусах, out zoomWidth);
            zoomResolverHeight.SolveZoom(уголПоВертикалиВГрадусах, out zoomHeight);
            // The smaller of the two zooms is kept, then clamped to the range 1..maxZoom. Example:
            // zoomWidth 6, zoomHeight 4 and maxZoom 20 give min 4, max(4,1)=4, min(4,20)=4. With
            // zoomWidth 0.5 and zoomHeight 0.7 the result is raised to 1.
            return Math.Min(Math.Max(Math.Min(zoomWidth, zoomHeight), 1), maxZoom);
        }

        public double[,] получитьКоэффициентыПреобразования()
        {
            // Uses the same 2×3 layout the Калибровка constructor reads: row 0 horizontal, row 1
            // vertical, three coefficients each.
            double[,] result = new double[2,3];
            zoomResolverWidth.GetCoeff(ref result[0, 0], ref result[0, 1], ref result[0, 2]);
            zoomResolverHeight.GetCoeff(ref result[1, 0], ref result[1, 1], ref result[1, 2]);
            return result;
        }
        #endregion
        #region Закрытые методы

        private void вычислитьКоэффициентыПреобразования(ВидеоКлиент.Imp.ТочкиКалибровки точкиКалибровки)
        {
            // The arrays are sized by ЧислоТочек and filled by position during enumeration, so the
            // enumeration must yield no more than that many points.
            int размер = точкиКалибровки.ЧислоТочек;
            double[] statZoom = new double[размер];
            double[] statAngleH = new double[размер];
            double[] statAngleV = new double[размер];

            int idx = 0;
            foreach (ВидеоКлиент.Imp.ТочкиКалибровки.CalibrationPoint calibrationPoint in (System.Collections.IEnumerable)точкиКалибровки)
            {
                statZoom[idx] = calibrationPoint.zoom;
                // Angles are stored as absolute values, so the fit works on magnitudes, matching
                // the Math.Abs in ZoomResolver.SolveZoom.
                statAngleH[idx] = Math.Abs(calibrationPoint.angleWidth);
                statAngleV[idx] = Math.Abs(calibrationPoint.angleHeight);
                ++idx;
            }
            // Both sample sets share the same zoom array and differ only in which angle,
            // horizontal or vertical, is paired with each zoom.
            ZoomResolver.ZoomValues нулевойНоль = new ZoomResolver.ZoomValues();
            нулевойНоль.angle = statAngleH;
            нулевойНоль.zoom = statZoom;
            ZoomResolver.ZoomValues единичный = new ZoomResolver.ZoomValues();
            единичный.angle = statAngleV;
            единичный.zoom = statZoom;

            zoomResolverWidth.InicZoomParam(нулевойНоль);
            zoomResolverHeight.InicZoomParam(единичный);
        }
        #endregion

    }
}
