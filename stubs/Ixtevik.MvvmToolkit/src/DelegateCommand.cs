// Stands in for the maker's MVVM toolkit (Ixtevik.MvvmToolkit): the command the view models bind.
using System;
using System.Windows.Input;

namespace Ixtevik.MvvmToolkit.Commands
{
    /// <summary>
    /// Runs an action when executed; can-execute comes from an optional function
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute();
        }

        public void Execute(object parameter)
        {
            m_execute();
        }

        /// <summary>
        /// Tells the bound controls to ask CanExecute again (on the UI thread, as they require)
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            DispatcherHelper.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }
    }
}
