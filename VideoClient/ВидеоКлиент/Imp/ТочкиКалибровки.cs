using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Calibration points of a PTZ camera (zoom against the picture's angles), as saved in a
    /// calibration file of the user's "Калибровка камер" folder: point count (int), max zoom
    /// (double), then per point zoom, horizontal and vertical angle (doubles).
    /// </summary>
    public class ТочкиКалибровки : IEnumerable
    {
        public struct CalibrationPoint
        {
            public double zoom;
            public double angleWidth;
            public double angleHeight;
        }

        private readonly List<CalibrationPoint> точки = new List<CalibrationPoint>();

        public double MaxZoom { get; private set; }

        public int ЧислоТочек
        {
            get { return точки.Count; }
        }

        public static ТочкиКалибровки LoadFrom(BinaryReader reader)
        {
            var результат = new ТочкиКалибровки();
            int число = reader.ReadInt32();
            if (число < 0)
                throw new InvalidDataException("Неверное число точек калибровки: " + число);
            результат.MaxZoom = reader.ReadDouble();
            for (int i = 0; i < число; i++)
            {
                CalibrationPoint точка;
                точка.zoom = reader.ReadDouble();
                точка.angleWidth = reader.ReadDouble();
                точка.angleHeight = reader.ReadDouble();
                результат.точки.Add(точка);
            }
            return результат;
        }

        public IEnumerator GetEnumerator()
        {
            return точки.GetEnumerator();
        }
    }
}
