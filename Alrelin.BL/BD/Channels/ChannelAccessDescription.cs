/*
 * Describes one channel's access rights, realtime viewing and archive viewing, as shown in a
 * property grid. Name and application key are fixed at construction. IsChanged starts false, turns
 * true on any assignment to either access flag and is reset only by ClearFlagsOfChanged. The
 * channel index can be reassigned without affecting the flag.
 */
using System;
using System.ComponentModel;
using DisplayNameAttribute = Alrelin.BL.BaseControls.ListViews.Editors.DisplayNameAttribute;
using System.Drawing.Design;
using Alrelin.BL.BaseControls.ListViews.Editors;
using Alrelin.BL.BaseControls.ListViews.Editors.Convertors;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BaseControls;

namespace Alrelin.BL.BD.Channels
{
    public class ChannelAccessDescription
    {
        private string _channelsName;
        private bool _realtimeEnabled, _archiveEnabled;
        private string _appKey;
        /// <summary>
        /// Dirty flag driven only by the two access-flag setters.
        /// </summary>
        private bool _isChanged;

        public ChannelAccessDescription(int channelsIndex, string channelName, bool realtimeEnabled, bool archiveEnabled, string appKey)
        {
            ChannelIndex = channelsIndex;
            _channelsName = channelName;
            _realtimeEnabled = realtimeEnabled;
            _archiveEnabled = archiveEnabled;
            _isChanged = false;
            _appKey = appKey;
        }

        public bool IsChanged { get { return _isChanged; } }

        #region PropertyGridStuff
        /// <summary>
        /// Reassigning the index does not set the change flag.
        /// </summary>
        [DisplayName("Номер канала")]
        [Description("Номер канала")]
        [Category("Настройки канала")]
        [TypeConverter(typeof(AccessChannelConverter))]
        public int ChannelIndex { get; set; }

        /// <summary>
        /// The name is effectively read-only: any assignment throws, whatever the value.
        /// </summary>
        [DisplayName("Название канала")]
        [Description("Текущее название канала с соответствующим номером")]
        [Category("Настройки канала")]
        public string ChannelName { get { return _channelsName; } set { throw new Exception("Недопустимя операция. set только для исправления вывода строки"); } }
        
        [DisplayName("Звуковой сигнал")]
        [Description("Доступен ли пользователю просмотр канала в реальном времени")]
        [Category("Настройки канала")]
        [Editor(typeof(CheckBoxPaintedEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyBooleanVoidConverter))]
        public bool RealtimeEnabled { get { return _realtimeEnabled; } set { _realtimeEnabled = value; _isChanged = true; } }

        [DisplayName("Звуковой сигнал")]
        [Description("Доступен ли пользователю просмотр архива канала")]
        [Category("Настройки канала")]
        [Editor(typeof(CheckBoxPaintedEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyBooleanVoidConverter))]
        public bool ArchiveEnabled { get { return _archiveEnabled; } set { _archiveEnabled = value; _isChanged = true; } }

        [DisplayName("Идентификатор приложения")]
        [Category("Настройки канала")]
        public string AppKey { get { return _appKey; } }
        #endregion

        /// <summary>
        /// The only way to reset the dirty flag, since IsChanged has no setter.
        /// </summary>
        public void ClearFlagsOfChanged()
        {
            _isChanged = false;
        }
    }
}
