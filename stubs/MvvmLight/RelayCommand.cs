// Stands in for MvvmLight's RelayCommand<T>: a command that hands its parameter to a method.
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(Cast(parameter));
            }
        }

        private static T Cast(object parameter)
        {
            // A parameter of another type throws InvalidCastException here, where MvvmLight's
            // CanExecute gives false for it.
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
