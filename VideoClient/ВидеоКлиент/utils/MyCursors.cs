using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// The client's cursors: PTZ directions over a video panel, dragging a camera or a sound
	/// source, a forbidden drop. No cursor files ship with the client, so each is the system
	/// cursor of the same meaning.
	/// </summary>
	public static class MyCursors
	{
		public static Cursor CamDrag { get { return Cursors.Hand; } }
		public static Cursor SoundDrag { get { return Cursors.Hand; } }
		public static Cursor NoDrop { get { return Cursors.No; } }
		public static Cursor Cross { get { return Cursors.Cross; } }
		public static Cursor NoMove2D { get { return Cursors.NoMove2D; } }
		public static Cursor PanEast { get { return Cursors.PanEast; } }
		public static Cursor PanNE { get { return Cursors.PanNE; } }
		public static Cursor PanNorth { get { return Cursors.PanNorth; } }
		public static Cursor PanNW { get { return Cursors.PanNW; } }
		public static Cursor PanWest { get { return Cursors.PanWest; } }
		public static Cursor PanSW { get { return Cursors.PanSW; } }
		public static Cursor PanSouth { get { return Cursors.PanSouth; } }
		public static Cursor PanSE { get { return Cursors.PanSE; } }
	}
}
