using System;
using System.Windows.Input;

namespace nDo.Data
{
    /// <summary>
    /// A command that hands its parameter to the given action; it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;

        public RelayCommand(Action<object> Execute)
        {
            m_Execute = Execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object Parameter)
        {
            return true;
        }

        public void Execute(object Parameter)
        {
            m_Execute(Parameter);
        }
    }
}
