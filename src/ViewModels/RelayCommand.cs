using System;
using System.Windows.Input;

namespace RenreLia.ViewModels
{
    /// <summary>
    /// Runs the action it is built with; it can always run.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
