/*
 * Declares the native entry points of MinSquareDLL.dll used for least-squares fitting. One group
 * maps a view angle to a zoom value, and the other maps stationary-camera image points to the pan
 * and tilt of a slave PTZ camera. Each group returns an opaque coefficient block as an IntPtr that
 * the native side allocates. That block must later be passed back to the matching free function,
 * together with the same algorithm number or transformation degree.
 */
using System;
using System.Runtime.InteropServices;

namespace ВидеоКлиент.Логика
{
	public abstract class MinSquareImport
	{
		//Задание данных для поиска коэффициентов преобразования Zoomдлякамер
		[DllImport("MinSquareDLL.dll")]
		public static extern ErrorCodes FindZoomCoeff(ZoomValues_unsafe zoomVal, out IntPtr coefficients, out int algoritmNo);

		//Пересчет из угла в Zoom
		[DllImport("MinSquareDLL.dll")]
		public static extern ErrorCodes GetNewZoom(ref IntPtr coefficients, double angle, out double zoom, int algoritmNo);

		//Освобождение памяти, выделенной под коэффициенты
		[DllImport("MinSquareDLL.dll")]
		public static extern void FreeMemoryZoomCalc(ref IntPtr coefficients, int algoritmNo);

		//Ручная инициализация коэффициентов преобразования Zoom
		[DllImport("MinSquareDLL.dll")]
		public static extern ErrorCodes InicializeCoeff(ref IntPtr coefficients, double a1, double a2, double a3, int algoritmNo);

		//Чтение коэффициентов преобразования
		[DllImport("MinSquareDLL.dll")]
		public static extern void GetCoeff(ref IntPtr coefficients, ref double a1, ref double a2, ref double a3, int algoritmNo);

		////////////////////////////////////
		///Подчиненная поворотная камера////
		////////////////////////////////////

		[DllImport("MinSquareDLL.dll")]
		public static extern ErrorCodes FindCoeffPreobr(Coordinats_unsafe Crd, ref IntPtr coef, out uint stepenPreobrazovania);

		[DllImport("MinSquareDLL.dll")]
		public static extern ErrorCodes GetNewWheelTilt(ref IntPtr CoeffPreobr, double X, double Y, uint stepenPreobrazovania, out double Pan, out double Tilt);

		[DllImport("MinSquareDLL.dll")]
		public static extern void FreeMemory(ref IntPtr Coefficients, uint stepenPreobrazovania);


		/// <summary>
		/// OK_CODE is 1, so the remaining codes take 2 through 7 in declaration order; callers
		/// treat anything other than OK_CODE as failure.
		/// </summary>
		public enum ErrorCodes { 
            OK_CODE=1, 
            TOO_LITTLE_POINTS, 
            ALGORITM_NO_NOT_FOUND,
            TRANSFORMATION_NOT_FOUND,
            UNCORRECT_ALGORITM_NO,
            NULL_POINTER,
            OUT_OF_MEMORY
		}

		/// <summary>
		/// Sequential layout keeps the field order of the native struct. The four pointers must
		/// reference arrays that stay pinned for the whole call, each holding at least CoordCount
		/// elements.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Coordinats_unsafe
        {
            public unsafe double* XEtal;
            public unsafe double* YEtal;
            public unsafe double* Pan;
            public unsafe double* Tilt;
            public int CoordCount;
        }
        [StructLayout( LayoutKind.Sequential )]
        public struct ZoomValues_unsafe
        {
            public unsafe double* angle;
            public unsafe double* zoom;
        	public int pointsCount;
        }
    }
}
