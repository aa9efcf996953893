/*
 * Represents a video frame rate stored as a millisecond gap between frames. Conversions run in
 * both directions: speed → gap rounds to a multiple of 10 and subtracts 10, and gap → speed adds
 * 10 back. Gap -1 means zero frames and gap 1 means maximum speed. A raw field value of 0, as in
 * default(VideoStreamSpeed), reads as -1, so the default instance equals Zero. Comparison
 * operators order speeds by frame rate, not by gap.
 */
using System;
using System.Windows.Forms;
using commonUtils;
using Domination.Net;

namespace vi
{
	public struct VideoStreamSpeed
	{
		public static readonly VideoStreamSpeed Zero = new VideoStreamSpeed(0);
		public static readonly VideoStreamSpeed MinValue = new VideoStreamSpeed(1);
		public static readonly VideoStreamSpeed MaxValue = new VideoStreamSpeed(1000f);
		public const int MaxSpeedFPS = 1000; // кадр/с

		private int timeGap; // мс
		public const string К_С = "к/с";
		public int TimeGap
		{
			get
			{
				// A stored 0 is reported as -1, so default instances and Zero behave the same.
				return timeGap != 0 ? timeGap : -1;
			}
			private set
			{
				timeGap = value;
			}
		}
		public float Speed
		{
			get { return TimegapToSpeed(TimeGap); }
			set { TimeGap = SpeedToTimegap(value); }
		}
		public bool IsZero
		{
			get
			{
				return TimeGap == -1;
			}
		}
		public VideoStreamSpeed(float speed)
			: this(){
				TimeGap = SpeedToTimegap(speed);
		}

		public static VideoStreamSpeed FromTimegap(int timegap)
		{
			if (timegap == 0) 
				timegap = -1; // Особое значение "частота 0 кадров"
			return new VideoStreamSpeed(0) { TimeGap = timegap };
		}

		public static VideoStreamSpeed Min(VideoStreamSpeed value1, VideoStreamSpeed value2)
		{
			return value1 < value2 ? value1 : value2;
		}

		public static VideoStreamSpeed Max(VideoStreamSpeed value1, VideoStreamSpeed value2)
		{
			return value1 > value2 ? value1 : value2;
		}

		public static float TimegapToSpeed(int timegap)
		{
			if (timegap == -1) return 0; // Обработка 0 кадров
			if (timegap == 0 || timegap == 1) return MaxSpeedFPS; // обработка максимальной частоты
			// Adds back the 10 that SpeedToTimegap subtracted. Gap 90 gives 1000 / 100 = 10 frames
			// per second.
			return (float)1000 / (timegap + 10);
		}

		public static int SpeedToTimegap(float speed)
		{
			if (speed == 0) return -1; // Обработка 0 кадров
			// Example: speed 10 gives 100, which stays 100 and returns 90. Speed 15 gives 67,
			// which rounds down to 60 and returns 50. Speed 25 gives 40, which is not above 40, so
			// it returns 1 (maximum).
			var timegap = (int)Math.Round((double)1000 / speed);
			timegap -= timegap % 10;  // округляем до множителя от 10
			return timegap > 40 ? timegap - 10 : 1; // 40 вместо 50 для сглаживания вычислений
		}

		public string ToTimegapString()
		{
			return "timegap " + TimeGap + " ms";
		}

		public string ToSpeedString()
		{
			if (TimeGap == -1) return "0 " + К_С;
			if (TimeGap == 0 || TimeGap == 1) return "максимум";
			// Computes frames per minute. Below 60 it is shown per minute, otherwise in whole
			// frames per second. Gap 1990 gives "30 к/м", and gap 990 gives 60, shown as "1 к/c".
			var speed = 60 * 1000 / (TimeGap + 10);
			return speed < 60 ? speed + " к/м" : (speed / 60) + " к/c";
		}

		public override string ToString()
		{
			return TimeGap.ToString();
		}

		public static VideoStreamSpeed Parse(string s)
		{
			// int.Parse throws on non-numeric text. A saved 0 becomes the zero-frames value.
			var timegap = int.Parse(s);
			if (timegap == 0) 
				timegap = -1; // Особое значение "частота 0 кадров"
			return FromTimegap(timegap);
		}

		public static implicit operator VideoStreamSpeed(float speed)
		{
			return new VideoStreamSpeed(speed);
		}

		public override bool Equals(object obj)
		{
			return obj is VideoStreamSpeed && ((VideoStreamSpeed)obj).TimeGap.Equals(TimeGap);
		}

        public override int GetHashCode()
        {
            return TimeGap.GetHashCode();
        }

		public static bool operator ==(VideoStreamSpeed speed1, VideoStreamSpeed speed2)
		{
			return speed1.TimeGap == speed2.TimeGap;
		}

		public static bool operator !=(VideoStreamSpeed speed1, VideoStreamSpeed speed2)
		{
			return speed1.TimeGap != speed2.TimeGap;
		}

		public static bool operator >(VideoStreamSpeed speed1, VideoStreamSpeed speed2)
		{
			// A smaller gap means a faster stream, so > normally compares gaps in reverse. When
			// either side is zero (gap -1), gaps are compared directly, which makes zero slower
			// than every nonzero speed.
			return (speed1.IsZero || speed2.IsZero) ? speed1.TimeGap > speed2.TimeGap : speed1.TimeGap < speed2.TimeGap;
		}

		public static bool operator <(VideoStreamSpeed speed1, VideoStreamSpeed speed2)
		{
			return (speed1.IsZero || speed2.IsZero) ? speed1.TimeGap < speed2.TimeGap : speed1.TimeGap > speed2.TimeGap;
		}
	}
}
