// The joystick (a DirectInput game controller named by its instance Guid): its stick and zoom lever
// are polled every Period ms and each change of position is raised as PanTilt or Zoom.
using System;
using System.Threading;

namespace ВидеоКлиент
{
	public class JoystickDevice : IDisposable
	{
		/// <summary>
		/// Stick deviation from the centre, each axis in -MaxDeviation..MaxDeviation
		/// (X to the right, Y up, Z = zoom lever, positive = zoom in).
		/// </summary>
		public struct PTZPosition
		{
			public readonly int X;
			public readonly int Y;
			public readonly int Z;
			public readonly int MaxDeviation;

			public PTZPosition(int x, int y, int z, int maxDeviation)
			{
				X = x;
				Y = y;
				Z = z;
				MaxDeviation = maxDeviation;
			}

			/// <summary>
			/// Direction as the numeric keypad codes of command_pantilt (6 right, 9 up-right, 8 up,
			/// 7, 4, 1, 2, 3 clockwise back) and a speed growing with the deviation up to maxSpeed;
			/// the centre gives (0, 0), the stop command.
			/// </summary>
			public Tuple<int, int> ToDirectionAndSpeed(int maxSpeed)
			{
				if ((X == 0 && Y == 0) || MaxDeviation <= 0)
					return Tuple.Create(0, 0);
				int[] направление = { 6, 9, 8, 7, 4, 1, 2, 3 };
				double angle = Math.Atan2(Y, X);
				int сектор = (int)Math.Round(angle / (Math.PI / 4));
				if (сектор < 0)
					сектор += 8;
				double deviation = Math.Min(1.0, Math.Max(Math.Abs(X), Math.Abs(Y)) / (double)MaxDeviation);
				int speed = Math.Max(1, (int)Math.Round(deviation * maxSpeed));
				return Tuple.Create(направление[сектор % 8], speed);
			}

			/// <summary>
			/// Zoom as command_zoom takes it: 1 = in, 0 = out, with a speed up to maxSpeed; the
			/// centre gives (0, 0), the stop command.
			/// </summary>
			public Tuple<int, int> ToZoomAndSpeed(int maxSpeed)
			{
				if (Z == 0 || MaxDeviation <= 0)
					return Tuple.Create(0, 0);
				double deviation = Math.Min(1.0, Math.Abs(Z) / (double)MaxDeviation);
				int speed = Math.Max(1, (int)Math.Round(deviation * maxSpeed));
				return Tuple.Create(Z > 0 ? 1 : 0, speed);
			}

			public override string ToString()
			{
				return string.Format("X = {0}, Y = {1}, Z = {2}", X, Y, Z);
			}
		}

		public delegate void PositionHandler(PTZPosition position);

		public event PositionHandler PanTilt;
		public event PositionHandler Zoom;

		/// <summary>Low-order bits of the raw position dropped (coarser steps).</summary>
		public int Precision { get; set; }

		/// <summary>The deviation at full stick.</summary>
		public int MaxDeviation { get; set; }

		/// <summary>Polling period of the stick, ms.</summary>
		public int Period
		{
			get { return period; }
			set
			{
				period = Math.Max(1, value);
				timer.Change(period, period);
			}
		}

		private readonly DirectInput.Joystick device;
		private readonly Timer timer;
		private int period = 100;
		private int x, y, z;

		public JoystickDevice(Guid id)
		{
			device = DirectInput.Joystick.Open(id);
			timer = new Timer(poll, null, period, period);
		}

		/// <summary>The deviation of a raw axis (0..65535) from its middle, the low Precision bits dropped.</summary>
		private int deviation(int raw)
		{
			var full = DirectInput.Joystick.Centre >> Precision;
			var d = ((raw >> Precision) - full) * MaxDeviation / full;
			return Math.Max(-MaxDeviation, Math.Min(MaxDeviation, d));
		}

		private void poll(object state)
		{
			if (!Monitor.TryEnter(timer))
				return;
			try
			{
				int nx = deviation(device.X), ny = -deviation(device.Y), nz = deviation(device.Z);
				var moved = nx != x || ny != y;
				var zoomed = nz != z;
				x = nx;
				y = ny;
				z = nz;
				if (moved)
					PanTilt?.Invoke(new PTZPosition(x, y, z, MaxDeviation));
				if (zoomed)
					Zoom?.Invoke(new PTZPosition(x, y, z, MaxDeviation));
			}
			finally
			{
				Monitor.Exit(timer);
			}
		}

		/// <summary>Waits for a poll under way, so no handler runs once it returns.</summary>
		public void Dispose()
		{
			lock (timer)
			{
				timer.Dispose();
				PanTilt = null;
				Zoom = null;
			}
		}
	}
}
