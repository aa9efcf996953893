/*
 * Supplies pan/tilt, zoom and focus speeds and timing intervals for PTZ control of a video input.
 * CreateFor chooses the variant: an IP camera that is not forced to software control gets the
 * ONVIF variant when IsOnvifPTZ is set and the IP variant otherwise, and any other input gets the
 * base class. The base class maps a 0–1 deflection onto a fixed speed table and raises its zoom
 * speed on every read. The IP variant reads speed tables from the camera description, and the
 * ONVIF variant uses a linear 0–100 scale.
 */
using System;
using System.Linq;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	public class PTZBehavior
	{
		private readonly IВидеовход cam;

		public PTZBehavior(IВидеовход cam)
		{
			this.cam = cam;
		}

		public int ZoomTimeInterval { get { return cam.ZoomTimeInterval; } }
		private int zoomSpeed = 3;
		public virtual int ZoomSpeed 
		{
			get
			{
				// Each read adds 4 to the stored value before returning it, so successive reads
				// give 7, 11, 15 and so on, capped at 100 by Math.Min; the field itself keeps
				// growing past the cap.
				zoomSpeed += 4;
				return Math.Min(zoomSpeed, 100); 
			}
		}
		public virtual int FocusSpeed { get { return 1; } }
		public virtual int FocusTimeInterval { get { return cam.PanTiltTimeInterval; } }
		public int PanTiltInterval { get { return cam.PanTiltTimeInterval; } }

		public static PTZBehavior CreateFor(IВидеовход cam, bool использоватьПрограмный)
		{
			var ipCam = (cam as IPКамера);
			if (ipCam != null && !использоватьПрограмный)
			{
				if (ipCam.IsOnvifPTZ)
				{
					return new PTZBehaviorOnvifCam(ipCam);
				}

				return new PTZBehaviorIPCam(ipCam);
			}

			return new PTZBehavior(cam);
		}

		#region Calc speed
		/// <summary>
		/// Speed steps indexed by deflection; the last value repeats so that only a full deflection
		/// reaches the final index.
		/// </summary>
		private static readonly int[] таблицаСкоростейДляPTZ = new[] { 0, 1, 2, 3, 4, 5, 7, 9, 11, 13, 15, 15 };

		public virtual int CalcSpeed(float percent, bool minimumInsteadZero = false)
		{
			var speed = CalcSpeed(percent, таблицаСкоростейДляPTZ);
			if (minimumInsteadZero && speed == 0)
			{
				// A deflection too small to leave index 0 still moves the camera at the first
				// non-zero step, which is 1 here.
				return таблицаСкоростейДляPTZ.First(item => item != 0);
			}

			return speed;
		}
		protected static int CalcSpeed(float percent, int[] speedTable)
		{
			int lastIndex = speedTable.Length - 1;
			// The index is truncated, not rounded; for example, 0.5 × 11 = 5.5 gives index 5 and
			// speed 5, and any percent of 1 or more clamps to the last index.
			int index = Math.Min((int)(percent * lastIndex), lastIndex);

			return speedTable[index];
		}
		#endregion
	}

	public class PTZBehaviorOnvifCam : PTZBehaviorIPCam
	{
		#region PTZBehavior Members
		public PTZBehaviorOnvifCam(IPКамера cam):base(cam)
		{

		}

		public override int ZoomSpeed { get { return 100; } }

		public override int CalcSpeed(float percent, bool minimumInsteadZero = false)
		{
			// Percent is scaled to 0–100 and then reduced by 5, so 0.5 gives 45 and anything up to
			// 0.05 gives 0.
			int speed = (int)Math.Round(percent * 100.0f);
			speed = Math.Max(0, speed - 5);

			if (minimumInsteadZero && speed == 0)
				return 1;
			else
				return speed;
		}
		#endregion
	}

	public class PTZBehaviorIPCam : PTZBehavior
	{
		readonly PTZBehaviorSettings ptzSettings;
		int zoomSpeed = 0;
		int focusSpeed = 0;

		#region PTZBehavior Members
		public PTZBehaviorIPCam(IPКамера cam):base(cam)
		{
			ptzSettings = cam.Description?.PTZBehavior;
		}

		public override int ZoomSpeed
		{
			get
			{
				if (ptzSettings == null)
					return base.ZoomSpeed;

				var zoomSpeeds = ptzSettings.ZoomSpeeds;
				if (zoomSpeeds == null || zoomSpeeds.Length == 0)
					return base.ZoomSpeed;

				// The per-instance counter is clamped into the array and advanced after each read,
				// so successive reads of {10, 20, 30} give 10, 20, 30, 30 and so on.
				var speed = zoomSpeeds[Math.Min(zoomSpeeds.Length - 1, Math.Max(zoomSpeed, 0))];
				zoomSpeed++;

				return speed;
			}
		}

		public override int FocusSpeed
		{
			get
			{
				if (ptzSettings == null)
					return base.FocusSpeed;

				var focusSpeeds = ptzSettings.FocusSpeeds;
				if (focusSpeeds == null || focusSpeeds.Length == 0)
					return base.FocusSpeed;

				var speed = focusSpeeds[Math.Min(focusSpeeds.Length - 1, Math.Max(focusSpeed, 0))];
				focusSpeed++;

				return speed;
			}
		}
		public override int FocusTimeInterval
		{
			// Uses the description's focus interval when present; otherwise it falls back to the
			// camera's pan/tilt interval through the base class.
			get { return ptzSettings?.FocusIncrementInterval ?? base.FocusTimeInterval; }
		}
		public override int CalcSpeed(float percent, bool minimumInsteadZero = false)
		{
			if (ptzSettings == null)
				return base.CalcSpeed(percent, minimumInsteadZero) * 8;

			var panTiltSpeeds = ptzSettings.PanTiltSpeeds;
			if (panTiltSpeeds == null || panTiltSpeeds.Length == 0)
				return base.CalcSpeed(percent, minimumInsteadZero) * 8;

			var speed = CalcSpeed(percent, panTiltSpeeds);

			if (minimumInsteadZero && speed == 0)
			{
				return panTiltSpeeds.First(item => item != 0);
			}

			return speed;
		}
		#endregion
	}
}
