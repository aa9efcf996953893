/*
 * Pairs a disc number with an export path; the one-argument constructor sets the path to
 * PathString.Empty.
 */
using Domination.Net;

namespace vi {
	public class DiscDevice {
		/// <summary>
		/// Id диска
		/// </summary>
		public uint Number;

		public PathString Export;

		public DiscDevice(uint Number) {
            this.Number = Number;
            Export = PathString.Empty;
		}
		public DiscDevice(uint Number, PathString Export) {
			this.Number = Number;
			this.Export = Export;
		}
	}

}
