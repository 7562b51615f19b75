// Stand-in for the maker's Zalvario.Common.WPF library (not served by any registry): a command built from two delegates.
using System;
using System.Windows.Input;

namespace Zalvario.Common.WPF.ViewModelBase.Classes
{
    /// <summary>
    /// A command that asks <c>canExecute</c> whether it may run and then runs <c>execute</c>.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;

        public RelayCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }
}
