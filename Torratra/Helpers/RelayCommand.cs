namespace Torratra.Helpers
{
   using System;
   using System.Windows.Input;

   /// <summary>
   /// A command that calls a view model's methods; WPF asks again whether it can run when the command manager says so.
   /// </summary>
   public class RelayCommand<T> : ICommand
   {
      private readonly Action<T> _execute;
      private readonly Func<T, bool> _canExecute;

      public RelayCommand(Action<T> execute) : this(execute, null)
      {
      }

      /// <summary>
      /// A null canExecute means the command can always run.
      /// </summary>
      public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
      {
         _execute = execute;
         _canExecute = canExecute;
      }

      /// <summary>
      /// Handlers go to CommandManager.RequerySuggested, so WPF asks again after its own input and
      /// focus changes. CommandManager.InvalidateRequerySuggested makes it ask every command, not
      /// just this one.
      /// </summary>
      public event EventHandler CanExecuteChanged
      {
         add { CommandManager.RequerySuggested += value; }
         remove { CommandManager.RequerySuggested -= value; }
      }

      public bool CanExecute(object parameter)
      {
         // The cast needs parameter to be a T; for a value type T a null parameter throws.
         return _canExecute == null || _canExecute((T)parameter);
      }

      public void Execute(object parameter)
      {
         _execute((T)parameter);
      }
   }
}
