/*
 * Command for removing an object instance: always executable, its Execute casts the parameter to
 * the instance name string and passes it to removeObjectInstance.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class RemoveObjectInstanceCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public RemoveObjectInstanceCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.removeObjectInstance((string)parameter);
        }
    }
}
