/*
 * Holds what one video cell displays and its detector settings as plain settable properties, with
 * no checks or logic of its own. The list and array properties keep whatever references are
 * assigned to them, and this class makes no copies.
 */
using System;
using System.Collections.Generic;
using Domination.Net;
using vi.VideoPanel.Titles;

namespace Domination.VideoOutput
{
    /// <summary>
    /// What a video cell shows, taken by IVideoCell.GetState and given back by SetState (e.g. when
    /// cells swap places).
    /// </summary>
    public class CellState
    {
        public string Caption { get; set; }
        /// <summary>
        /// Each entry pairs an IconKey with a string and an arbitrary object; nothing here creates
        /// the list, so it stays null until assigned.
        /// </summary>
        public List<Tuple<IconKey, string, object>> TitlesIcons { get; set; }
        public TimeSpan TitleTime { get; set; }
        public DateTime TitleDate { get; set; }
        public object Tag { get; set; }
        public bool Recorded { get; set; }
        public Host Host { get; set; }
        public byte Detector { get; set; }
        public int SourceNo { get; set; }
        public bool[] AlarmMask { get; set; }
        public uint DetTime { get; set; }
        public bool Zoomed { get; set; }
        public int DetectorZonesX { get; set; }
        public int DetectorZonesY { get; set; }
        public byte[] DetectorMask { get; set; }
        public bool[] MotionMask { get; set; }
        public byte ShowMaskZone { get; set; }
        public bool ShowMask { get; set; }
        public string DebugInfo { get; set; }
        public int DecoderTimeStamp { get; set; }
        public long TimeStampMs { get; set; }
        public int ВремяСинхронизации { get; set; }
        public ПоложениеТитровType TitlesDock { get; set; }
        public ImageTransformationType ImageRotation { get; set; }
        public bool получаемКадрыПоЗапросу { get; set; }
    }
}
