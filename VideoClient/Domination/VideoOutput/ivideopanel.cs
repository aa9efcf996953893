/*
 * Contracts for panels, each showing a set of video cells on one screen, and for the manager that
 * owns all panels. IVideoPanel extends Cells.IVideoPanelControl with cell lookup, zoom rectangle
 * handling, a virtual drawing surface and display options. IVideoPanelsManager creates and removes
 * panels per Screen, tracks one selected and one expanded cell across panels, and raises events
 * when panels are added or removed and when the mouse enters or leaves a cell.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using vi.VideoPanel.Titles;
using System.Drawing;
using Domination.Drawing;
using vi.VideoPanel;

namespace Domination.VideoOutput
{
  public interface IVideoPanel : Cells.IVideoPanelControl
  {
		bool VirtualSurfaceExist { get; }
		void ResetVirtualSurfaceTime();
	  /// <summary>
	  /// Create and destroy come in pairs. VirtualSurfaceExist reports whether a surface is
	  /// current, and VirtualSurfaceInvalidated passes an IntPtr and an int to handlers.
	  /// </summary>
	  void createVirtualSurface(bool forServer, System.Drawing.Size resolution);
	  void destroyVirtualSurface();
    long VirtualSurfaceTime { get; }

    bool EnableWaiting { get; set; }

		bool UseSystemMemory { get; set; }

    int SelectedCellNo { get; set; }

    bool UseYUV { get; }

    int ExpandedCellNo { get; set; }

		IVideoPanelHardwareSettings HardwareSettings { get; }

    bool VirtualSurfaceCreatedForExport { get; }

		bool DrawEnabled { get; set; }

		event Action<IntPtr, int> VirtualSurfaceInvalidated;

		void ClearZoomRect();

		/// <summary>
		/// Zoom corners use ClientCoords, unlike a cell's selection, which takes plain ints.
		/// </summary>
		void SetZoomFirstPoint(ClientCoords point);

		void SetZoomSecondPoint(ClientCoords point);

		Cursor Cursor { get; set; }

		void SwapCells(IVideoCell icell1, IVideoCell icell2);

		ClientRectangle ZoomRect { get; }

    Rectangle ScreenBounds { get; }

    IEnumerable<IVideoCell> Cells { get; }

		void SetSettings(IVideoPanelSettings settings);

		PanelConfiguration Configuration { get; set; }

		/// <summary>
		/// This property is write-only; it has a setter and no getter.
		/// </summary>
		bool ПрореживатьОтрисовкуРамки { set; }

    bool FormMinimize { get; set; }

    bool DrawTrueImageSize { get; set; }

    bool SupportYV12 { get; }

		RectangleF SelectionRect { get; }


		float СкоростьТеченияВремени {get; set;}


    void CalculateBounds();

    IVideoCell GetCellByNo(int i);

    /// <summary>
    /// Looks up a cell by AbsoluteCoords, while GetCellByNo looks it up by number.
    /// </summary>
    IVideoCell GetCellByCoords(AbsoluteCoords coords);

    void ChangeScreenMode(bool fullMode);

    Point PointToScreen(Point arg);

		ITitlesSettings TitlesSettings { get; set; }

    ImageList IconList {get; set;}
    event Action<IVideoPanel, IVideoCell> MouseCellEnter;
    event Action<IVideoPanel, IVideoCell> MouseCellExit;
  }

	public interface IVideoPanelsManager
	{
		event Action<string> DebugMessages;
		event Action<IVideoPanel> PanelAdded;
		event Action<IVideoPanel> PanelRemoved;

		IEnumerable<IVideoPanelDiagnosticInfo> DiagnosticInfo { get; }
		IEnumerable<IVideoCell> Cells { get; }
		IEnumerable<IVideoPanel> VideoPanels { get; }

    bool Enabled { get; }
    bool DrawEnabled { get; set; }
		bool EnableWaiting { get; set; }

		Size MaxTextureSize { get; }

    /// <summary>
    /// Each panel is tied to one Screen and a SurfacesAllocation choice.
    /// </summary>
    IVideoPanel CreatePanel(Screen screen, SurfacesAllocation surfacesAllocation);
		void Start();
		/// <summary>
		/// Dispose is declared directly, not through IDisposable, so a using statement cannot be
		/// applied to this type.
		/// </summary>
		void Dispose();
		void SetCursor(Cursor cursor);

	  IVideoCell GetCellByCoords(AbsoluteCoords coords);

	  IVideoCell SelectedCell { get; set; }

	  IVideoCell ExpandedCell { get; set; }

    /// <summary>
    /// The lookup takes both a source number and a host.
    /// </summary>
    IVideoCell GetCellBySource(int source, Domination.Net.Host host);

		void UpdateCells(IEnumerable<PanelConfiguration> panelsConfigurations);

		void RemovePanel(IVideoPanel panel);

    event Action<IVideoPanel, IVideoCell> MouseCellEnter;
    event Action<IVideoPanel, IVideoCell> MouseCellExit;
	}
}
