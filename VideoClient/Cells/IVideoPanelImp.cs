/*
 * Declares what a video panel must provide: it can be enumerated as video cells, started, stopped,
 * processed and disposed, it exposes draw flags and a wait handle, and it finds cells by absolute
 * coordinates.
 */
using System;
using System.Collections.Generic;

using Domination.Drawing;
using Domination.VideoOutput;
using System.Threading;


namespace Cells
{
	public interface IVideoPanelImp : IEnumerable<Domination.VideoOutput.IVideoCell>, IDisposable
	{
        void Start();
        void Stop();

	    int Process();

		IVideoPanelDiagnosticInfo DiagnosticInfo { get; }

        bool DrawEnabled { get; set; }
        bool EnableWaiting { get; set; }
	    
		IVideoCell GetCellByCoords(AbsoluteCoords coords);

		IEnumerable<IVideoCell> Cells { get; }
	    /// <summary>
	    /// Callers can block on this handle until the implementation signals it.
	    /// </summary>
	    EventWaitHandle DrawEvent { get; }
	}

}
