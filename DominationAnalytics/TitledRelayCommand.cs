/*
 * A RelayCommand that also carries a settable title for display; both constructors pass their
 * delegates to the base unchanged.
 */
using System;

using WpfCustomControlLibrary;

namespace DominationAnalytics
{
    public class TitledRelayCommand : RelayCommand
    {
        public string CommandTitle { get; set; }

        public TitledRelayCommand(Action execute) : base(execute) { }

        public TitledRelayCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute) { }
    }
}
