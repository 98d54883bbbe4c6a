using System;
using System.Windows.Input;

namespace FenvaRia.Core.WPF.Commands
{
    /// <summary>
    /// A command that relays Execute and CanExecute to the delegates it is made with.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> mExecute;
        private readonly Func<object, bool> mCanExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.mExecute = execute;
            this.mCanExecute = canExecute;
        }

        /// <summary>
        /// Follows CommandManager.RequerySuggested, so CanExecute is asked again on input and after
        /// CommandManager.InvalidateRequerySuggested().
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.mCanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this.mExecute(parameter);
        }
    }
}
