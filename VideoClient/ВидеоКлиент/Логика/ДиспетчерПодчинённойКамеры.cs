/*
 * Maps a point or rectangle in the stationary camera's image to pan, tilt and optionally zoom for
 * a slave PTZ camera. The constructor takes the matching point pairs and fits a native transform
 * at once through FindCoeffPreobr. It keeps the resulting IntPtr block and its degree stepenPreob
 * for later GetNewWheelTilt calls and for FreeMemory in Dispose. While reading the points it also
 * records their bounding box as ЗонаВалидности. Zoom is delegated to a ZoomCalculator that is
 * created from the stored Калибровка on the first rectangle request and disposed along with the
 * native block.
 */
using System;
using System.Linq;
using ptz;
using ВидеоКлиент.Imp;
using System.Drawing;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Производит расчёт поворотной координаты управляемой камеры
    /// </summary>
    public class ДиспетчерПодчинённойКамеры
    {
        #region Открытые методы
        #region Конструкторы
        public ДиспетчерПодчинённойКамеры(ZoomCalculator.Калибровка калибровка, ВидеоКлиент.Imp.ТочкиСоответствия точкиСоответствия, PTZ.ProtocolType protocol)
        {
            coefficients = IntPtr.Zero;
            this.калибровка = калибровка;
            this.точкиСоответствия = точкиСоответствия;
            // Fewer than three pairs throw before any native memory is allocated, so nothing needs
            // freeing in that case.
            if (точкиСоответствия.Count < 3)
            {
                throw new ArgumentException("Задайте больше точек соответствия.");
            }
            this.protocol = protocol;

            SolveCoefficients();
        }
        #endregion

        public void Dispose()
        {
            // Frees the native transform and the zoom calculator; the calculator reference is
            // cleared, so a later zoom request builds a new one.
            if (coefficients != IntPtr.Zero)
            {
                MinSquareImport.FreeMemory(ref coefficients, stepenPreob);
            }
            if (zoomCalculator != null)
            {
                zoomCalculator.Dispose();
                zoomCalculator = null;
            }
        }

        public bool КалибровкаСовпадает(ZoomCalculator.Калибровка калибровка)
        {
            // Compares by value through Калибровка.Equals, covering maxZoom, the algorithm codes
            // and every coefficient, not by reference.
            return this.калибровка.Equals(калибровка);
        }

        public Rectangle ЗонаВалидности
        {
            get { return зонаВалидности; }
        }
        #region Закрытые поля
        /// <summary>
        /// Starts at the top of the 0..4095 relative coordinate range with zero size, so the
        /// Math.Min updates in SolveCoefficients can only lower X and Y.
        /// </summary>
        private Rectangle зонаВалидности = new Rectangle(4095, 4095, 0, 0);
        #endregion

        private unsafe void SolveCoefficients()
        { 
            // Reset on every solve. Example: stationary points (100,200), (900,300) and (500,1000)
            // give X=100, Y=200, Width=800 and Height=800.
            зонаВалидности = new Rectangle(4095, 4095, 0, 0);
            int maxX = 0;
            int maxY = 0;
			CalibreCoordinates crd=new CalibreCoordinates();
            System.Collections.ICollection statCoords = точкиСоответствия.получитьТочкиСтационарнойКамеры();

			crd.statX=new double[statCoords.Count];
			crd.statY=new double[statCoords.Count];
            int i = 0;
			// Image points and camera positions are paired by their position in each collection,
			// so both getters must return them in the same order.
			foreach(Point p in statCoords)
			{
                crd.statX[i] = p.X;
                crd.statY[i] = p.Y;
                ++i;
                зонаВалидности.X = Math.Min(зонаВалидности.X, p.X);
                зонаВалидности.Y = Math.Min(зонаВалидности.Y, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
			}
            зонаВалидности.Width = maxX - зонаВалидности.X;
            зонаВалидности.Height = maxY - зонаВалидности.Y;
            
            var controlCoords = точкиСоответствия.получитьПоложенияПоворотнойКамеры();
			crd.pan=new double[controlCoords.Count];
			crd.tilt=new double[controlCoords.Count];
			i=0;
			foreach(ВидеоКлиент.Imp.ПоложениеПоворотнойКамеры p in controlCoords)
			{
				crd.pan[i] = p.pan;
				crd.tilt[i] = p.tilt;
				++i;
			}

			MinSquareImport.Coordinats_unsafe input = new MinSquareImport.Coordinats_unsafe();
			fixed ( 
				 double* XEtal = crd.statX,
				        YEtal = crd.statY,
				        Pan = crd.pan,
				        Tilt = crd.tilt
				)
				{
			        input.XEtal = XEtal;
			        input.YEtal = YEtal;
			        input.Pan = Pan;
			        input.Tilt = Tilt;
			        // The count comes from the pan array, so the stationary arrays must be at
			        // least that long.
			        input.CoordCount = crd.pan.Length;
			        
                    // The pointers are valid only inside this fixed block, which is why the native
                    // call is made here; on success, coefficients and stepenPreob describe the
                    // fitted transform.
                    MinSquareImport.ErrorCodes errorCode = MinSquareImport.FindCoeffPreobr(input, ref coefficients, out stepenPreob);
			        if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
                    {
                        throw new PtzCalcException( "Не найдены коэффиециенты ({0}).", errorCode);
			        }
				}
            
        }

        public void SolvePanTilt(double x, double y, out double pan, out double tilt)
        {
            MinSquareImport.ErrorCodes errorCode = MinSquareImport.GetNewWheelTilt(ref coefficients, x, y, stepenPreob, out pan, out tilt);
            нормализироватьЗначения( ref pan, ref tilt );
            if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
            {
                throw new PtzCalcException("Не найдены новые координаты ({0}).", errorCode);
            }
        }

        private static void нормализироватьЗначения( ref double pan, ref double tilt )
        {
            // Pan is brought back into 0..360 with a single ±360 shift, so -30 becomes 330 and 370
            // becomes 10; tilt is clamped to 0..180, not wrapped.
            if (pan < 0)
            {
                pan += 360;
            }
            if (pan > 360)
            {
                pan -= 360;
            }
            if (tilt < 0)
            {
                tilt = 0;
            }
            if (tilt > 180)
            {
                tilt = 180;
            }
        }

        private static void нормализироватьЗначения(ref double pan, ref double tilt, ref double zoom, double maxZoom)
        {
            нормализироватьЗначения(ref pan, ref tilt);
            // Zoom is clamped to 1..maxZoom, the same bounds ZoomCalculator.SolveZoom applies.
            if (zoom < 1)
            {
                zoom = 1;
            }
            if (zoom > maxZoom)
            {
                zoom = maxZoom;
            }
        }

        public void SolvePanTiltZoom(double x1, double y1, double x2, double y2, out double pan, out double tilt, out double zoom)
        {
            //
            //                   (x2, y2)
            //
            //      +------------+
            //      |            |
            //      |            |
            //      |            |
            //      +------------+ Центр, соответсвующий введенному масштабу увеличения
            //      |            |
            //      |            |
            //      |            | 
            //      +------------+
            //
            // (x1, y1)
            //
            //

            double xCenter = (x1 + x2) / 2;
            double yCenter = (y1 + y2) / 2;
            // The centre of the rectangle sets where the camera points.
            MinSquareImport.ErrorCodes errorCode = MinSquareImport.GetNewWheelTilt(ref coefficients, xCenter, yCenter, stepenPreob, out pan, out tilt);

            if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
            {
                throw new PtzCalcException("Не найдены новые координаты ({0}).", errorCode);
            }

            double pan1, pan2, tilt1, tilt2;
            // Both corners are mapped as well, so the size of the rectangle can be measured in the
            // camera's own pan/tilt degrees; these corner values are not normalised.
            errorCode = MinSquareImport.GetNewWheelTilt(ref coefficients, x1, y1, stepenPreob, out pan1, out tilt1);
            if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
            {
                throw new PtzCalcException("Не найдены новые координаты ({0}).", errorCode);
            }
            errorCode = MinSquareImport.GetNewWheelTilt(ref coefficients, x2, y2, stepenPreob, out pan2, out tilt2);
            if (errorCode != Логика.MinSquareImport.ErrorCodes.OK_CODE)
            {
                throw new PtzCalcException("Не найдены новые координаты ({0}).", errorCode);
            }
            
            // Example: corners mapped to pan 40 and 55 and to tilt 10 and 18 give spans of 15 and
            // 8 degrees, which ZoomCalculator turns into one zoom.
            double deltaX = Math.Abs(pan2 - pan1);
            double deltaY = Math.Abs(tilt2 - tilt1);

            zoom = SolveZoom(deltaX, deltaY);

            нормализироватьЗначения(ref pan, ref tilt, ref zoom, калибровка.maxZoom);
        }

        /// <summary>
        /// Вычисляет новый zoom.
        /// </summary>
        /// <param name="уголПоГоризонталиВГрадусах">Угол в градусах, на который нужно повернуть камеру по горизонтали.</param>
        /// <param name="уголПоВертикалиВГрадусах">Угол в градусах, на который нужно повернуть камеру по вертикали.</param>
        /// <returns>Новый zoom (коэффициент увеличения).</returns>
        private double SolveZoom(double уголПоГоризонталиВГрадусах, double уголПоВертикалиВГрадусах)
        {
            // Created on first use, so the calibration is checked only when a zoom is actually
            // needed; an empty or malformed calibration throws ArgumentException here.
            if (zoomCalculator == null)
            {
                zoomCalculator = new ZoomCalculator(калибровка);
            }
            double result = zoomCalculator.SolveZoom(уголПоГоризонталиВГрадусах, уголПоВертикалиВГрадусах);
            return result;
        }
        #endregion
        #region Закрытые поля

        //Для подчиненных камер
        private uint stepenPreob;
        private IntPtr coefficients;
        private ZoomCalculator.Калибровка калибровка;
        private ВидеоКлиент.Imp.ТочкиСоответствия точкиСоответствия;
        private ZoomCalculator zoomCalculator;
        PTZ.ProtocolType protocol;
        #endregion

        #region Закрытые типы
        /// <summary>
        /// Managed copies of the point pairs, kept only so they can be pinned for FindCoeffPreobr.
        /// </summary>
        private struct CalibreCoordinates
		{
			public double[] statX;
			public double[] statY;
			public double[] pan;
			public double[] tilt;
		}
		#endregion

	}
}
