/*
 * Always-enabled command whose Execute casts its parameter to the point's name as a string and
 * calls removePointObject; a parameter of another type throws.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
        public class RemovePointCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public RemovePointCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
             ViewModel.removePointObject((string)parameter);
        }
    }
}
