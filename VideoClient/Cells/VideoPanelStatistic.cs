/*
 * Collects error counts for a video panel's drawing surfaces and formats them as a report.
 * Thirteen private per-surface blit counters change only through the matching OnBlitError_
 * methods, and each call also raises the shared BlitErrors total. The other counters and the
 * restore flag are public fields that callers write directly. Reset returns everything to zero or
 * false, and ToString prints only the values that are not zero.
 */
using System.Text;

namespace Cells
{
    public class VideoPanelStatistic
    {
        /// <summary>
        /// Only the OnBlitError_ methods change these fields, so together they add up to BlitErrors
        /// between resets.
        /// </summary>
        private int blitErrorCounter_RecSurface;
        private int blitErrorCounter_NoSignalSurface;
        private int blitErrorCounter_CaptionYUVSurface;
        private int blitErrorCounter_CaptionRGBSurface;
        private int blitErrorCounter_TimeYUVSurface;
        private int blitErrorCounter_TimeRGBSurface;
        private int blitErrorCounter_DateYUVSurface;
        private int blitErrorCounter_DateRGBSurface;
        private int blitErrorCounter_SurfaceForMaskOverlay;
        private int blitErrorCounter_CellSurface;
        private int blitErrorCounter_SurfaceForHardwareStretch;
        private int blitErrorCounter_CellSurfaceOnVirtual;
        private int blitErrorCounter_EmptySurfaceOnVirtual;

        /// <summary>
        /// Callers increment these public fields directly, and they are not counted in BlitErrors.
        /// </summary>
        public int Cell_FreeSurfaceErrors;
        public int DisposeErrors;
        /// <summary>
        /// This is a flag rather than a count: once set it stays true until Reset clears it.
        /// </summary>
        public bool RestoreServiceSurfacesFailed;


        public int CreateMainCellSurfaceErrorCounter;
        public int CreatePrimarySurfaceErrorCounter;
        public int CreateDirectDrawErrorsCounter;
        public int CreateServiceSurfacesErrorCounter; 

        /// <summary>
        /// The setter is private, so the total grows only through the thirteen OnBlitError_ methods
        /// and drops only through Reset.
        /// </summary>
        public uint BlitErrors { get; private set; }

        /// <summary>
        /// Every OnBlitError_ method follows this pattern: it raises its own counter and the total
        /// together. For example, two RecSurface errors and one CellSurface error leave BlitErrors
        /// at 3, with counters of 2 and 1.
        /// </summary>
        public void OnBlitError_RecSurface()
        { blitErrorCounter_RecSurface++; BlitErrors++; }

        public void OnBlitError_NoSignalSurface()
        { blitErrorCounter_NoSignalSurface++; BlitErrors++; }

        public void OnBlitError_CaptionYUVSurface()
        { blitErrorCounter_CaptionYUVSurface++; BlitErrors++; }

        public void OnBlitError_CaptionRGBSurface()
        { blitErrorCounter_CaptionRGBSurface++; BlitErrors++; }

        public void OnBlitError_TimeYUVSurface()
        { blitErrorCounter_TimeYUVSurface++; BlitErrors++; }

        public void OnBlitError_TimeRGBSurface()
        { blitErrorCounter_TimeRGBSurface++; BlitErrors++; }

        public void OnBlitError_DateYUVSurface()
        { blitErrorCounter_DateYUVSurface++; BlitErrors++; }

        public void OnBlitError_DateRGBSurface()
        { blitErrorCounter_DateRGBSurface++; BlitErrors++; }

        public void OnBlitError_SurfaceForMaskOverlay()
        { blitErrorCounter_SurfaceForMaskOverlay++; BlitErrors++; }

        public void OnBlitError_CellSurface()
        { blitErrorCounter_CellSurface++; BlitErrors++; }

        public void OnBlitError_SurfaceForHardwareStretch()
        { blitErrorCounter_SurfaceForHardwareStretch++; BlitErrors++; }

        public void OnBlitError_CellSurfaceOnVirtual()
        { blitErrorCounter_CellSurfaceOnVirtual++; BlitErrors++; }

        public void OnBlitError_EmptySurfaceOnVirtual()
        { blitErrorCounter_EmptySurfaceOnVirtual++; BlitErrors++; }

        /// <summary>
        /// Clears every counter, both the private per-surface ones and the public ones. Any new
        /// counter must be added here and in ToString, or it will survive a reset or never be
        /// reported.
        /// </summary>
        public void Reset()
        {
            BlitErrors = 0;
            blitErrorCounter_RecSurface = 0;
            blitErrorCounter_NoSignalSurface = 0;
            blitErrorCounter_CaptionYUVSurface = 0;
            blitErrorCounter_CaptionRGBSurface = 0;
            blitErrorCounter_TimeYUVSurface = 0;
            blitErrorCounter_TimeRGBSurface = 0;
            blitErrorCounter_DateYUVSurface = 0;
            blitErrorCounter_DateRGBSurface = 0;
            blitErrorCounter_SurfaceForMaskOverlay = 0;
            blitErrorCounter_CellSurface = 0;
            blitErrorCounter_SurfaceForHardwareStretch = 0;
            blitErrorCounter_CellSurfaceOnVirtual = 0;
            blitErrorCounter_EmptySurfaceOnVirtual = 0;
            Cell_FreeSurfaceErrors = 0;
            DisposeErrors = 0;
            RestoreServiceSurfacesFailed = false;
            CreateMainCellSurfaceErrorCounter = 0;
            CreatePrimarySurfaceErrorCounter = 0;
            CreateDirectDrawErrorsCounter = 0;
            CreateServiceSurfacesErrorCounter = 0;

        }
        /// <summary>
        /// The output starts with a single summary line of "name = value" pairs separated by two
        /// spaces, followed by one line for each per-surface blit counter.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // The header is always written, so if no errors were recorded the result is just
            // "VideoPanel statistic:".
            builder.Append("VideoPanel statistic:");

            if(Cell_FreeSurfaceErrors!=0)
                builder.Append("  FreeSurfaceErrors = ").Append(Cell_FreeSurfaceErrors);

            if(DisposeErrors!=0)
                builder.Append("  DisposeErrors = ").Append(DisposeErrors);

            if(RestoreServiceSurfacesFailed)
                builder.Append("  RestoreServiceSurfacesFailed");

            if(CreateMainCellSurfaceErrorCounter!=0)
                builder.Append("  CreateMainCellSurfaceErrorCounter = ").Append(CreateMainCellSurfaceErrorCounter);

            if(CreatePrimarySurfaceErrorCounter!=0)
                builder.Append("  CreatePrimarySurfaceErrorCounter = ").Append(CreatePrimarySurfaceErrorCounter);


            if(CreateDirectDrawErrorsCounter!=0)
                builder.Append("  CreateDirectDrawErrorsCounter = ").Append(CreateDirectDrawErrorsCounter);



            if(CreateServiceSurfacesErrorCounter!=0)
                builder.Append("  CreateServiceSurfacesErrorCounter = ").Append(CreateServiceSurfacesErrorCounter);

            // The per-surface lines appear only when the total is not zero. Each per-surface
            // increment also raises the total, so a surface counter that is not zero is never
            // hidden here.
            if(BlitErrors!=0)
            {
                // AppendLine ends the summary line after the total. Example: "VideoPanel
                // statistic:  DisposeErrors = 1  BlitErrors = 2", then a new line "
                // blitErrorCounter_RecSurface = 2".
                builder.Append("  BlitErrors = ").Append(BlitErrors).AppendLine();

                if(blitErrorCounter_RecSurface!=0)
                    builder.Append(" blitErrorCounter_RecSurface = ").Append(blitErrorCounter_RecSurface).AppendLine();

                if(blitErrorCounter_NoSignalSurface!=0)
                    builder.Append(" blitErrorCounter_NoSignalSurface = ").Append(blitErrorCounter_NoSignalSurface).AppendLine();

                if(blitErrorCounter_CaptionYUVSurface!=0)
                    builder.Append(" blitErrorCounter_CaptionYUVSurface = ").Append(blitErrorCounter_CaptionYUVSurface).AppendLine();

                if(blitErrorCounter_CaptionRGBSurface!=0)
                    builder.Append(" blitErrorCounter_CaptionRGBSurface = ").Append(blitErrorCounter_CaptionRGBSurface).AppendLine();

                if(blitErrorCounter_TimeYUVSurface!=0)
                    builder.Append(" blitErrorCounter_TimeYUVSurface = ").Append(blitErrorCounter_TimeYUVSurface).AppendLine();


                if(blitErrorCounter_TimeRGBSurface!=0)
                    builder.Append(" blitErrorCounter_TimeRGBSurface = ").Append(blitErrorCounter_TimeRGBSurface).AppendLine();

                if(blitErrorCounter_DateYUVSurface!=0)
                    builder.Append(" blitErrorCounter_DateYUVSurface = ").Append(blitErrorCounter_DateYUVSurface).AppendLine();

                if(blitErrorCounter_DateRGBSurface!=0)
                    builder.Append(" blitErrorCounter_DateRGBSurface = ").Append(blitErrorCounter_DateRGBSurface).AppendLine();

                if(blitErrorCounter_SurfaceForMaskOverlay!=0)
                    builder.Append(" blitErrorCounter_SurfaceForMaskOverlay = ").Append(blitErrorCounter_SurfaceForMaskOverlay).AppendLine();

                if(blitErrorCounter_CellSurface!=0)
                    builder.Append(" blitErrorCounter_CellSurface = ").Append(blitErrorCounter_CellSurface).AppendLine();

                if(blitErrorCounter_SurfaceForHardwareStretch!=0)
                    builder.Append(" blitErrorCounter_SurfaceForHardwareStretch = ").Append(blitErrorCounter_SurfaceForHardwareStretch).AppendLine();

                if(blitErrorCounter_CellSurfaceOnVirtual!=0)
                    builder.Append(" blitErrorCounter_CellSurfaceOnVirtual = ").Append(blitErrorCounter_CellSurfaceOnVirtual).AppendLine();

                if(blitErrorCounter_EmptySurfaceOnVirtual!=0)
                    builder.Append(" blitErrorCounter_EmptySurfaceOnVirtual = ").Append(blitErrorCounter_EmptySurfaceOnVirtual).AppendLine();

            }




            return builder.ToString();
        }
    }
}
