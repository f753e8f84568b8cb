/*
 * ICommand that runs a parameterless action and ignores the command parameter. With no predicate
 * it can always execute, and CanExecuteChanged is routed to CommandManager.RequerySuggested so WPF
 * queries CanExecute again on its own input events.
 */
using System;
using System.Windows.Input;

namespace InventoryPlus.Helpers
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _command;
        private readonly Func<bool> _canExecute;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public DelegateCommand(Action command, Func<bool> canExecute = null)
        {
            // A null action fails here at construction instead of later at Execute.
            if (command == null)
                throw new ArgumentNullException();

            _canExecute = canExecute;
            _command = command;
        }

        public void Execute(object parameter)
        {
            _command();
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }
    }
}
