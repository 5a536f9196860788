/*
 * Always-enabled command whose Execute casts its parameter to a string, the enum name, and calls
 * removeEnum; a non-string parameter throws InvalidCastException.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
        public class RemoveEnumCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public RemoveEnumCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
             ViewModel.removeEnum((string)parameter);
        }
    }
}
