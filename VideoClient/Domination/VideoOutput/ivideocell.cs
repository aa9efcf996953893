/*
 * Contracts for on-screen video output; nothing here has an implementation. IVideoCell is one
 * video tile: its source, selection, titles, image capture and camera control, with a reference to
 * its owning IVideoPanel. IVideoOutputSystemFactory creates the panel manager and default panel
 * settings. IVideoCellDetector exposes a cell's detector masks and zone lookup.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using ptz;
using vi.VideoPanel;
using vi.VideoPanel.Titles;
using Domination.Drawing;

namespace Domination.VideoOutput
{
	/// <summary>
	/// Inherits IServiceContainer, so services can be added to and looked up on each cell by type.
	/// </summary>
	public interface IVideoCell : IServiceContainer
	{
		Domination.Net.Host Host { get; set; }

		int SourceNo { get; set; }
		bool Selected { get; set; }
		bool Expanded { get; set; }
		object Tag { get; set; }
		int CellNo { get; }
		bool IsEmpty { get; }
		bool ПолучаемКадрыПоЗапросу { get; set; }

		byte Detector { get; set; }
		uint DetTime { get; set; }

		string Caption { get; set; }

		ПоложениеТитровType TitlesDock { get; set; }

		ImageTransformationType ImageTransformation { get; set; }

		bool Recorded { get; set; }

		bool Zoomed { get; set; }

		Size FrameSize { get; }

		IVideoPanel Parent { get; }

		RectangleF SelectionRect { get; }

		TimeSpan TitleTime { get; set; }

		DateTime TitleDate { get; set; }

		TitlesIcons TitlesIcons { get; }

		/// <summary>
		/// Handlers receive the cell that raised the event along with a Size.
		/// </summary>
		event Action<IVideoCell, Size> SizeChanged;
		/// <summary>
		/// Handlers receive the cell, a Rectangle and the Graphics to draw with.
		/// </summary>
		event Action<IVideoCell, Rectangle, Graphics> DrawUserGlyphs;

		Rectangle GetCellBoundsInScreenCoords(bool includeTitles);
		void PanTilt(int direction, int speed);
		void Zoom(bool b, int скорость);
	  
    Rectangle RectangleToClient(Rectangle rectangle);
		/// <summary>
		/// The selection is built in two calls, first corner then opposite corner, and is read back
		/// through SelectionRect. ClearSelectionRect discards it.
		/// </summary>
		void SetSelectionFirstPoint(int left, int top);
		void SetSelectionSecondPoint(int right, int bottom);

		/// <summary>
		/// GetState and SetState exchange a CellState, so state can be saved from one cell and
		/// applied later.
		/// </summary>
		CellState GetState();
		void SetState(CellState cellState);

		Rectangle GetCurrentBounds();
		void ToolBar_Update();
		void ClearSelectionRect();
	  void GrabDecodedBuffers(Buffers.TDecodedBuffer outDecodedBuffer);
	  void Invalidate();
	  void InvalidateТочкиСоответствия();
	  void FreeImg();
	  void InvalidateImage();
		void Clear();
	  /// <summary>
	  /// zone is optional and defaults to null.
	  /// </summary>
	  void ПоказыватьЗонуВалидности(bool показывать, Rectangle? зона = null);
	  void updateToolBarBounds();
	  /// <summary>
	  /// The Bitmap arrives through the handler callback, not as a return value. The int is a
	  /// timeout.
	  /// </summary>
	  void PrintImage(Action<Bitmap> handler, int sceenshootTimeoutDefault);
	  string GetDebugID();
	  void GetImage(string path, int sceenshootTimeout_ms);
	  Bitmap GrabBitmap();
	  void CopyState(IVideoCell cell);
		vi.МаркерИсточника GetTitleObjectAt(AbsoluteCoords coords);
		Cells.ToolBarPanel ToolBar { get; }
	}

	public interface IVideoOutputSystemFactory
	{
		IVideoPanelsManager CreateVideoPanelsManager();
		IVideoPanelSettings CreateVideoPanelDefaultSettings();
	}

	public interface IVideoCellDetector
	{
		bool ShowMask { get; set; }
		int DetectorZonesX { get; set; }
		int DetectorZonesY { get; set; }
		byte ShowMaskZone { get; set; }
		byte[] DetectorMask { get; set; }
		bool[] AlarmMask { get; set; }
		bool[] MotionMask { get; set; }
		void SetDetectorMask(int[] область, bool p1);
		void GetDetectorMask(ref int[] mask1, bool p1);
		void InvalidateMask();
		void SetDetectorCircle(int поле, bool b, bool b1);
		/// <summary>
		/// bounds is optional and defaults to null.
		/// </summary>
		int GetDetectorZone(int x, int y, Rectangle? bounds = null);
	}

}
