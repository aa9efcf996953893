using System;
using ВидеоКлиент.utils;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Holds the services the alarm detector of a Dahua encoder channel is edited with (the mask
    /// editing mechanism, video panels, command panel, inspector). Only the detector is passed to
    /// the constructor; the rest are set afterwards, as for XMAlarmDetectorWrapper.
    /// </summary>
    [Serializable]
    public class DahuaAlarmDetectorContainer
    {
        public DahuaAlarmDetectorContainer(Детектор детектор)
        {
            ДетекторРегистратора = детектор;
        }

        public IМеханизмРедактированияДетекторов МеханизмРедактированияДетекторов { get; set; }
        public Action<IМеханизмРедактированияДетекторов> SetMech;
        public Cells.VideoPanelsManager VideoPanelsManager { get; set; }
        public IObjectsInspector ObjectsInspector { get; set; }
        public ПанельКомманд ПанельКоманд { get; set; }
        public Детектор ДетекторРегистратора { get; set; }
    }
}
