using System;
using System.Windows.Input;

namespace Plans.ViewModel.Common
{
    /// <summary>
    /// A command running an action; canExecute is fixed when the command is made (true when not
    /// given).
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action _action;
        private readonly bool _canExecute;

        public CommandHandler(Action action, bool canExecute = true)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            _action();
        }
    }

    /// <summary>
    /// A command whose action takes the command parameter converted to T.
    /// </summary>
    public class CommandWithOneParameterHandler<T> : ICommand
    {
        private readonly Action<T> _action;
        private readonly bool _canExecute;

        public CommandWithOneParameterHandler(Action<T> action, bool canExecute = true)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            _action(parameter is T ? (T)parameter : (T)Convert.ChangeType(parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
