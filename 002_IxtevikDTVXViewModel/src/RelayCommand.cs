/*
 * ICommand that passes each Execute parameter straight to the delegate given at construction;
 * CanExecute returns true for every parameter.
 */
using System;
using System.Windows.Input;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 渡された処理を実行するコマンド (常に実行可能)
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_execute;

        public RelayCommand(Action<object> execute)
        {
            m_execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }
}
