/*
 * Process-wide options object loaded from options.xmll through XMLProjectBase, exposing view,
 * common and debug sections built over the base class's document. The instance is created on first
 * use with double-checked locking on a volatile field. SaveInstanceIfExists writes it back only if
 * it was ever created, so saving never forces the file to load.
 */
using System;
using Alrelin.AppFramework.Core.XML;

namespace Alrelin.Auto.Core.Options
{
    public class ProjectOptions: XMLProjectBase 
    {
        public static readonly Version CurrentVersion = new Version(1, 0, 0);
        public const string OptionsFileName = "options.xmll";
        #region Singleton

        private static volatile ProjectOptions _s_instance;
        private static object _s_instSync = new object(); 

        public static ProjectOptions Instance
        {
            get
            {
                if (_s_instance == null)
                {
                    lock (_s_instSync)
                    {
                        if (_s_instance == null)
                        {
                            _s_instance = new ProjectOptions();
                        }
                    }
                }
                return _s_instance;
            }
        }

        public static void SaveInstanceIfExists()
        {
            if (_s_instance != null)
            {
                lock (_s_instSync)
                {
                    if (_s_instance != null)
                    {
                        _s_instance.Save();
                    }
                }
            }
        }
        #endregion Singleton

        private ViewOptions _view;
        public ViewOptions View
        {
            get { return _view; }
        }

        private CommonOptions _commonOptions;
        public CommonOptions Common
        {
            get { return _commonOptions; }
        }

        private DebugOptions _debugOptions;
        public DebugOptions Debug
        {
            get { return _debugOptions; }
        }
        
        private ProjectOptions()
            : base(CurrentVersion, OptionsFileName)
        {
            // A null parent works for Common because CommonOptions does not use the parent; View
            // and Debug are placed under RootNode.
            _commonOptions = new CommonOptions(Doc, null);
            _view = new ViewOptions(Doc, RootNode);
            _debugOptions = new DebugOptions(Doc, RootNode);
        }
    }
}
