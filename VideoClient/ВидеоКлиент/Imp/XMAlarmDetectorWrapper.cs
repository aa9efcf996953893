/*
 * Serializable holder that pairs a registrator detector with the services needed to edit it:
 * editing mechanism, video panels manager, object inspector, log, command panel and SDK manager.
 * Everything except the detector is assigned after construction.
 */
using System;
using ВидеоКлиент.utils;
using ВидеоКлиент.Imp.ZenroRixRegistrator;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp
{
    [Serializable]
    public class XMAlarmDetectorWrapper
    {
        public XMAlarmDetectorWrapper(Детектор детектор)
        {
            ДетекторРегистратора = детектор;
        }

        public IМеханизмРедактированияДетекторов МеханизмРедактированияДетекторов { get; set; }
        /// <summary>
        /// A public delegate field rather than a property; callers assign it and invoke it.
        /// </summary>
        public Action<IМеханизмРедактированияДетекторов> SetMech;
        public Cells.VideoPanelsManager VideoPanelsManager { get; set; }
        public IObjectsInspector ObjectsInspector { get; set; }
        public vi.ILogSystem LogSystem { get; set; }
        public ПанельКомманд ПанельКоманд { get; set; }
        public XMSDKLibManager XMSDKManager { get; set; }
        public Детектор ДетекторРегистратора { get; set; }
    }
}
