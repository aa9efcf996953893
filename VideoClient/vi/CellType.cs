/*
 * Holds one view cell's settings: the source host and number, the frame interval, an optional
 * sound source, brightness, contrast and gamma adjustments, and flags for on-request frames and
 * the PTZ camera. Clone makes a copy of these values.
 */
using Domination.Net;

namespace vi {
	/// <summary>
	/// Cell
	/// </summary>
	public class CellType {
		public int cell_no;
		public Host host;
		public int source;
		public int timegap;
		public const int soundNoDefaultValue = -1;
		public int soundNo = -1;
		public Host soundHost = Host.Empty;
		public bool FullFrame = true;
		public const sbyte ЯркостьDefaultValue = 0;
		public sbyte Яркость;
		public const sbyte КонтрастDefaultValue = 0;
		public sbyte Контраст;
		public const sbyte ГаммаDefaultValue = 1;
		public double Гамма = 1;
		public bool ПолучатьКадрыПоЗапросу;
		public int ResolutionStrategy;
		public int ManyDeltaMode;
		public bool ИспользоватьУправляемуюPTZКамеру = true;
		
		public CellType(int cell_no, Host host, int source, int timegap, bool получатьКадрыПоЗапросу) {
			this.cell_no = cell_no;
			this.host = host;
			this.source = source;
			this.timegap = timegap;
			this.ПолучатьКадрыПоЗапросу = получатьКадрыПоЗапросу;
		}

		public CellType() {
		}

		/// <summary>
		/// MemberwiseClone copies each field as it is, so if Host is a class, the clone shares the
		/// host and soundHost instances with the original.
		/// </summary>
		public CellType Clone() {
			return (CellType) this.MemberwiseClone();
		}
	}
}
